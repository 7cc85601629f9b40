/*
 * Ballistic helpers driven by Physics.gravity.y, ignoring drag and always aiming horizontally
 * straight at the target. CalcFiringVelocity keeps the elevation of a given direction and solves
 * for the speed that lands on the target. CalcFiringDirection and CalcFiringDirectionForce keep a
 * given speed and solve for the elevation. When no solution exists, CalcFiringVelocity returns
 * Vector3.zero and the other two return a 45-degree launch at the given speed.
 */
using System;
using UnityEngine;

namespace App
{
	public static class Vector3Utils
	{
		/// <summary>三次元空間で、与えられた初速度ベクトルが与えられた重力加速度で unit 秒後に目標の位置ベクトルの座標系に入る発射ベクトルを計算. </summary>
		/// <returns>発射に必要なベクトル.</returns>
		/// <param name="startPosition">Start position.</param>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="launchDirection">Velocity.</param>
		public static Vector3 CalcFiringVelocity(Vector3 startPosition, Vector3 targetPosition, Vector3 launchDirection)
		{
			//---------------------------------------

			//	誘導XZ平面での目標角度計算
			Vector3	translation;
	        translation	= targetPosition - startPosition;
			Vector3 horVectorTW;
			// Only the horizontal part sets the heading. A target straight above or below, with
			// squared horizontal distance below Epsilon, returns zero because no heading exists.
			horVectorTW	= Vector3.ProjectOnPlane( translation, Vector3.up );

			float	trnHSqrMag;
			float	trnHMag;
			trnHSqrMag	= horVectorTW.sqrMagnitude;
			trnHMag		= Mathf.Sqrt( trnHSqrMag );
			if( trnHSqrMag < Mathf.Epsilon ){	return	Vector3.zero;	}

			//---------------------------------------

			//---------------------------------------
			//	XZ平面角度
			if( Mathf.Abs( launchDirection.y ) < 0.0001f ){	launchDirection.y	= (launchDirection.y < 0.0f ) ? -0.0001f : 0.0001f;	}
			// A near-zero y was nudged to ±0.0001 just above, so after normalizing the launch is
			// never exactly level.
			launchDirection.Normalize();

			// The horizontal part is replaced by the target heading, scaled to keep unit length,
			// so only the elevation of the given direction survives. Example: (0,1,1) normalizes
			// to y≈0.707, and the rebuilt vector points at the target 45 degrees up.
			Vector3	horVectorD	= horVectorTW.normalized * Mathf.Sqrt( 1.0f-launchDirection.y*launchDirection.y );
			launchDirection			= new Vector3( horVectorD.x, launchDirection.y, horVectorD.z );

			float	dirDistH;
			float	dirDist;
			float	dirH;

			// dirDistH is the squared horizontal length, i.e. the squared cosine of the elevation;
			// dirDist is the cosine and dirH the sine.
			dirDistH	= Vector3.ProjectOnPlane( launchDirection, Vector3.up ).sqrMagnitude;
			dirDist		= Mathf.Sqrt( dirDistH );
			dirH		= launchDirection.y;

			//---------------------------------------
			//	速度
			float	disY;
			float	gravity;
			float	power;
			float	dstSqrVer;

			disY	    = startPosition.y - targetPosition.y;
			gravity		= Physics.gravity.y;
			// From the trajectory equation, with drop d, horizontal distance D, cosine c and sine
			// s: speed² = g·D²/(2·(d·c² + D·s·c)). dstSqrVer is that bracket.
			dstSqrVer	= disY * dirDistH + trnHMag * dirH * dirDist;

			//---------------------------------------
			//	たまに起こる計算失敗
			if( dstSqrVer <= 0.0f ){	return	Vector3.zero;	};

			// Worked example: elevation 45°, D=10, d=0, g=9.81 gives dstSqrVer=5 and
			// power=√(0.5·100·9.81/5)≈9.9.
			power		= Mathf.Sqrt( 0.5f * trnHSqrMag * Mathf.Abs( gravity ) / ( dstSqrVer ) );

			//---------------------------------------
			//	誘導処理
			Vector3 retVelocity;

			retVelocity	= launchDirection * power;

			return	retVelocity;
		}

		/// <summary>
		/// 初速度が完成されている際に、目標地点に着弾するベクトルを算出
		/// 
		/// 座標を合わせるのが目的なので、符号がついていないと正しく判定できないためおかしくなる
		/// </summary>
		public static Vector3 CalcFiringDirection( Vector3 startPosition, Vector3 targetPosition, float initialVelocity, float mulGravity=1.0f, bool bHighly=false )
		{
			// mulGravity scales gravity's strength; the absolute value makes the sign of
			// Physics.gravity.y irrelevant.
			float	g	= Mathf.Abs(Physics.gravity.y) * mulGravity;	//	gの入力値はマイナスGを減衰する事前提なので、単にセットでも計算上はよい

	        Vector3 translation;
			translation	= targetPosition - startPosition;
			Vector3 horVectorTW;
			horVectorTW	= Vector3.ProjectOnPlane( translation, Vector3.up );

			float	v	= initialVelocity;
			float	v2	= v*v;
			float	h	= targetPosition.y - startPosition.y;
			float	h2	= h*h;
			float	horDistanceSqr     = horVectorTW.sqrMagnitude;

			const	float	sqrt05	= 0.7071067811865475244008443621048f;

	        float   ox          = sqrt05;
	        float   oy          = sqrt05;

			float	gDST_H		= g * horDistanceSqr;
			float	SUM_SqrDist	= horDistanceSqr + h2;

	        // The elevation comes from a quadratic whose root param_07 is the squared cosine of
	        // the angle. param_02 and param_04 are its centre term and discriminant, scaled by the
	        // squared straight-line distance; a negative discriminant means the speed cannot reach
	        // the target, so the 45-degree default stays.
	        float   param_02    = v2 * horDistanceSqr - gDST_H * h;
	        param_02        = param_02 / SUM_SqrDist;

	        float   param_04 = param_02 * param_02 - (gDST_H * gDST_H) / SUM_SqrDist;
			if( 0.0f <= param_04 )
			{
				// bHighly takes the smaller squared cosine, i.e. the steeper arc; otherwise the
				// flatter arc is used.
				float	param_05    = (bHighly ) ? -Mathf.Sqrt(param_04) : Mathf.Sqrt(param_04);
				float	param_07    = (param_05 + param_02) / (2.0f*v2);
				// A squared cosine above 1 has no real angle, so the default remains.
				if( param_07 <= 1.0f )
				{
                    oy      = Mathf.Sqrt(1.0f-param_07);
                    ox      = Mathf.Sqrt( param_07 );

                    // g·D²/(2v²) is how far a level shot at speed v falls over distance D. When
                    // the flatter root is chosen and the target lies even lower, the launch must
                    // point downward, so oy is negated.
                    if( 0.0f < param_05 && -h > 0.5f*g*horDistanceSqr/(v2) ){ oy = -oy; }
				}
			}
	        Vector3 retVelocity;
			// The heading times the cosine, plus the sine as y, forms a unit direction that v
			// scales into a velocity. A target straight above or below gives a zero heading,
			// leaving only the vertical part.
			retVelocity	        = horVectorTW.normalized * ox;
			retVelocity.y		= oy;

			retVelocity	*= v;

			return	retVelocity;
		}

		/// <summary>
		/// 飛行中の力ベクトルを算出
		/// 
		/// 座標を合わせるのが目的なので、符号がついていないと正しく判定できないためおかしくなる
		/// </summary>
		public static Vector3 CalcFiringDirectionForce( Vector3 startPosition, Vector3 targetPosition, float initialVelocity, float mulGravity=1.0f, bool bHighly=false )
		{
			float	g	= Mathf.Abs(Physics.gravity.y) * mulGravity;	//	gの入力値はマイナスGを減衰する事前提なので、単にセットでも計算上はよい

	        Vector3 translation;
			translation	= targetPosition - startPosition;
			Vector3 horVectorTW;
			horVectorTW	= Vector3.ProjectOnPlane( translation, Vector3.up );

	        //------------------------
			float	v	= initialVelocity;
			float	v2	= v*v;
			float	h	= targetPosition.y - startPosition.y;
			float	h2	= h*h;
			float	horDistanceSqr     = horVectorTW.sqrMagnitude;

			const	float	sqrt05	= 0.7071067811865475244008443621048f;
	        //------------------------
	        float   ox          = sqrt05;
	        float   oy          = sqrt05;
	        //------------------------

			float	gDST_H		= g * horDistanceSqr;
			float	SUM_SqrDist	= horDistanceSqr + h2;

	        float   param_02    = v2 * horDistanceSqr - gDST_H * h;
	        param_02            = param_02 / SUM_SqrDist;

	        // Differs from CalcFiringDirection only in skipping the discriminant test. A negative
	        // param_04 makes Mathf.Sqrt return NaN, every comparison with NaN is false, and so the
	        // 45-degree default is kept here too.
	        float   param_04 = param_02 * param_02 - (gDST_H * gDST_H) / SUM_SqrDist;
			{
				float	param_05    = (bHighly ) ? -Mathf.Sqrt(param_04) : Mathf.Sqrt(param_04);
				float	param_07    = (param_05 + param_02) / (2.0f*v2);
				if( param_07 <= 1.0f )
				{
                    oy      = Mathf.Sqrt(1.0f-param_07);
                    ox      = Mathf.Sqrt( param_07 );

                    if( 0.0f < param_05 && -h > 0.5f*g*horDistanceSqr/(v2) ){ oy = -oy; }
				}
			}

			//	力方向の段階
	        Vector3 retVelocity;
			// For the same inputs, this yields the same vector as CalcFiringDirection.
			retVelocity	        = horVectorTW.normalized * ox;
			retVelocity.y		= oy;

			retVelocity	*= v;

			return	retVelocity;
		}
	}
}
