using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rensaren.Core
{
	/// <summary>
	/// レイキャストのヘルパー
	/// </summary>
	public static class RayCast3D
	{
		/// <summary>
		/// All casts share one work array of this size, so a cast that touches more colliders than
		/// this reports at most this many hits and may miss the nearest one.
		/// </summary>
		private const int kBufferMax = 16;

		/// <summary>
		/// レイキャストのヒット格納構造体
		/// </summary>
		public struct HitInfo
		{
			/// <summary>
			/// Set only by setInfoWithHitState or by _nearHit; setInfo leaves it unchanged.
			/// </summary>
			public bool		isHit;
			public Vector3	normal;
			public Vector3	point;
			public float	distance;
			public Vector3	direction;

			public Transform	transform;
			public Collider		collider;
			public Rigidbody	rigidbody;

			public bool	isRigidbody
			{
				get => rigidbody != null;
			}

			/// <summary>
			/// raycastHit の情報をセットする.
			/// </summary>
			/// <param name="raycastHit"></param>
			/// <param name="castDirection">castの方向</param>
			public void	setInfo(in RaycastHit raycastHit, Vector3 castDirection)
			{
				// A default RaycastHit has a null collider, so passing an empty hit leaves every
				// field as it was.
				if (raycastHit.collider != null)
				{
					point			= raycastHit.point;
					normal			= raycastHit.normal;
					distance		= raycastHit.distance;
					direction		= castDirection;
					transform		= raycastHit.transform;
					collider		= raycastHit.collider;
					rigidbody		= raycastHit.rigidbody;
				}
			}

			/// <summary>
			/// raycastHit の情報をセットする. isHit を有効にします
			/// </summary>
			/// <param name="raycastHit"></param>
			/// <param name="castDirection">castの方向</param>
			public void	setInfoWithHitState(in RaycastHit raycastHit, Vector3 castDirection)
			{
				// Same as setInfo, but isHit also becomes true; on a null collider nothing
				// changes, including isHit.
				if (raycastHit.collider != null)
				{
					isHit			= true;
					point			= raycastHit.point;
					normal			= raycastHit.normal;
					distance		= raycastHit.distance;
					direction		= castDirection;
					transform		= raycastHit.transform;
					collider		= raycastHit.collider;
					rigidbody		= raycastHit.rigidbody;
				}
			}

		}

		public struct	CollisionInfo
		{
			public HitInfo	hitInfo;

			/// <summary>移動結果</summary>
			public bool		collision;

			/// <summary> 動く </summary>
			public Vector3	displacement;

			public float	contactSlopeAngle;
			

			/// <summary> 端っこにいるか </summary>
			public bool		isAnEdge;
			/// <summary> 段差があるか </summary>
			public bool		isAStep;

			/// <summary> 端っこの上の法線 </summary>
			public Vector3	edgeUpperNormal;
			/// <summary> 端っこの下の法線 </summary>
			public Vector3	edgeLowerNormal;

			/// <summary>　端っこの上の傾斜</summary>
			public float	edgeUpperSlopeAngle;
			/// <summary>　端っこの下の傾斜</summary>
			public float	edgeLowerSlopeAngle;

			/// <summary> 端角度 </summary>
			public float	edgeAngle;
		}

		/// <summary>
		/// Shared static buffer: not safe for concurrent casts, and the contents are overwritten by
		/// the next cast from any caller.
		/// </summary>
		private static RaycastHit[]	m_raycastWork = new RaycastHit[kBufferMax];

		/// <summary>
		/// 移動開始位置と変位で衝突テストを行う.
		/// 近い位置にある衝突相手を返す.
		/// 最小衝突距離を設けることができる.
		/// これは始点の隣にあるオブジェクトをすり抜ける
		/// ための手法
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="startPosition">開始位置</param>
		/// <param name="castDisplacement">変位</param>
		/// <param name="layerMask">マスク　衝突テストする層情報</param>
		/// <param name="minmumDistance">これ以下の衝突距離は無視します。ゼロは全てを考慮した衝突となる</param>
		/// <param name="ignoreTrigger">trueの場合はトリガーを無視し， falseの場合はトリガーを考慮する</param>
		/// <returns>衝突した数</returns>
		public static int		Raycast(	out HitInfo					hitInfo,
											Vector3						startPosition,
											Vector3						castDisplacement,
											LayerMask					layerMask,
											float						minmumDistance	= 0,
											bool						ignoreTrigger	= true)
		{
			// A zero displacement gives a zero direction and zero length, so nothing is hit.
			var ret = Raycast(
					out hitInfo,
					startPosition,
					castDisplacement.normalized,
					castDisplacement.magnitude,
					layerMask,
					minmumDistance,
					ignoreTrigger);
			return ret;
		}

		/// <summary>
		/// 移動開始位置と変位で衝突テストを行う.
		/// 近い位置にある衝突相手を返す.
		/// 最小衝突距離を設けることができる.
		/// これは始点の隣にあるオブジェクトをすり抜ける
		/// ための手法
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="startPosition">開始位置</param>
		/// <param name="castDirection">変位方向</param>
		/// <param name="castLength">変位距離</param>
		/// <param name="layerMask">マスク　衝突テストする層情報</param>
		/// <param name="minmumDistance">これ以下の衝突距離は無視します。ゼロは全てを考慮した衝突となる</param>
		/// <param name="ignoreTrigger">trueの場合はトリガーを無視し， falseの場合はトリガーを考慮する</param>
		/// <returns>衝突した数</returns>
		public static int		Raycast(	out HitInfo					hitInfo,
											Vector3						startPosition,
											Vector3						castDirection,
											float						castLength,
											LayerMask					layerMask,
											float						minmumDistance	= 0,
											bool						ignoreTrigger	= true)
		{
			// The returned count includes hits that _nearHit later rejects, so a nonzero count
			// does not imply hitInfo.isHit.
			var hitCount = Physics.RaycastNonAlloc(
										startPosition,
										castDirection,
										m_raycastWork,
										castLength,
										layerMask,
										ignoreTrigger ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide);
			// Only the first hitCount entries are valid; later slots still hold data from earlier
			// casts.
			_nearHit(out hitInfo, in castDirection, layerMask, minmumDistance, hitCount, m_raycastWork);

			return hitCount;
		}

		/// <summary>
		/// 移動開始位置と変位で衝突テストを行う.
		/// 近い位置にある衝突相手を返す.
		/// 最小衝突距離を設けることができる.
		/// これは始点の隣にあるオブジェクトをすり抜ける
		/// ための手法
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="startPosition">開始位置</param>
		/// <param name="radius">球の半径</param>
		/// <param name="castDisplacement">変位</param>
		/// <param name="layerMask">マスク　衝突テストする層情報</param>
		/// <param name="minmumDistance">これ以下の衝突距離は無視します。ゼロは全てを考慮した衝突となる</param>
		/// <param name="ignoreTrigger">trueの場合はトリガーを無視し， falseの場合はトリガーを考慮する</param>
		/// <returns>衝突した数</returns>
		public static int		SphereCast(	out HitInfo					hitInfo,
											Vector3						startPosition,
											float						radius,
											Vector3						castDisplacement,
											LayerMask					layerMask,
											float						minmumDistance	= 0,
											bool						ignoreTrigger	= true)
		{
			var ret = SphereCast(
					out hitInfo,
					startPosition,
					radius,
					castDisplacement.normalized,
					castDisplacement.magnitude,
					layerMask,
					minmumDistance,
					ignoreTrigger);
			return ret;
		}

		/// <summary>
		/// 移動開始位置と変位で衝突テストを行う.
		/// 近い位置にある衝突相手を返す.
		/// 最小衝突距離を設けることができる.
		/// これは始点の隣にあるオブジェクトをすり抜ける
		/// ための手法
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="startPosition">開始位置</param>
		/// <param name="radius">球の半径</param>
		/// <param name="castDirection">変位方向</param>
		/// <param name="castLength">変位距離</param>
		/// <param name="layerMask">マスク　衝突テストする層情報</param>
		/// <param name="minmumDistance">これ以下の衝突距離は無視します。ゼロは全てを考慮した衝突となる</param>
		/// <param name="ignoreTrigger">trueの場合はトリガーを無視し， falseの場合はトリガーを考慮する</param>
		/// <returns>衝突した数</returns>
		public static int		SphereCast(	out HitInfo					hitInfo,
											Vector3						startPosition,
											float						radius,
											Vector3						castDirection,
											float						castLength,
											LayerMask					layerMask,
											float						minmumDistance	= 0,
											bool						ignoreTrigger	= true)
		{
			// Sweep-based casts report distance 0 for colliders already overlapping the sphere at
			// the start; _nearHit drops those.
			var hitCount = Physics.SphereCastNonAlloc(
										startPosition,
										radius,
										castDirection,
										m_raycastWork,
										castLength,
										layerMask,
										ignoreTrigger ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide);
			_nearHit(out hitInfo, in castDirection, layerMask, minmumDistance, hitCount, m_raycastWork);

			return hitCount;
		}


		/// <summary>
		/// 移動開始位置と変位で衝突テストを行う.
		/// 近い位置にある衝突相手を返す.
		/// 最小衝突距離を設けることができる.
		/// これは始点の隣にあるオブジェクトをすり抜ける
		/// ための手法
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="startPos">開始位置</param>
		/// <param name="endPos">終了位置</param>
		/// <param name="radius">球の半径</param>
		/// <param name="displacement">変位</param>
		/// <param name="layerMask">マスク　衝突テストする層情報</param>
		/// <param name="minmumDistance">これ以下の衝突距離は無視します。ゼロは全てを考慮した衝突となる</param>
		/// <param name="ignoreTrigger">trueの場合はトリガーを無視し， falseの場合はトリガーを考慮する</param>
		/// <returns></returns>
		public static int		CapsuleCast(out HitInfo						hitInfo,
											Vector3							startPos,
											Vector3							endPos,
											float							radius,
											Vector3							displacement,
											LayerMask						layerMask,
											float							minmumDistance	= 0,
											bool							ignoreTrigger	= true)
		{
			return CapsuleCast(
					out hitInfo,
					startPos,
					endPos,
					radius,
					displacement.normalized,
					displacement.magnitude,
					layerMask,
					minmumDistance,
					ignoreTrigger);
		}

		/// <summary>
		/// 移動開始位置と変位で衝突テストを行う.
		/// 近い位置にある衝突相手を返す.
		/// 最小衝突距離を設けることができる.
		/// これは始点の隣にあるオブジェクトをすり抜ける
		/// ための手法
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="startPos">開始位置</param>
		/// <param name="endPos">終了位置</param>
		/// <param name="radius">球の半径</param>
		/// <param name="castDirection">変位方向</param>
		/// <param name="moveLength">変位距離</param>
		/// <param name="layerMask">マスク　衝突テストする層情報</param>
		/// <param name="minmumDistance">これ以下の衝突距離は無視します。ゼロは全てを考慮した衝突となる</param>
		/// <param name="ignoreTrigger">trueの場合はトリガーを無視し， falseの場合はトリガーを考慮する</param>
		/// <returns></returns>
		public static int		CapsuleCast(out HitInfo						hitInfo,
											Vector3							startPos,
											Vector3							endPos,
											float							radius,
											Vector3							castDirection,
											float							moveLength,
											LayerMask						layerMask,
											float							minmumDistance	= 0,
											bool							ignoreTrigger	= true)
		{
			// startPos and endPos are the centres of the two capsule caps, not the start and end
			// of the movement.
			var hitCount = Physics.CapsuleCastNonAlloc(
										startPos,
										endPos,
										radius,
										castDirection,
										m_raycastWork,
										moveLength,
										layerMask,
										ignoreTrigger ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide);
			_nearHit(out hitInfo, in castDirection, layerMask, minmumDistance, hitCount, m_raycastWork);

			return hitCount;
		}



		/// <summary>
		/// Cast系で近い当たり判定を探す.
		/// </summary>
		/// <param name="hitInfo"></param>
		/// <param name="castDirection"></param>
		/// <param name="layerMask"></param>
		/// <param name="minmumDistance"></param>
		/// <param name="hitCount"></param>
		/// <param name="hitArray"></param>
		private static void _nearHit(out HitInfo				hitInfo,
										in Vector3				castDirection,
										LayerMask				layerMask,
										float					minmumDistance,
										int						hitCount,
										RaycastHit[]			hitArray)
		{
			// -1 means no accepted hit; hitInfo then stays default with isHit false.
			int		nearHitIndex	= -1;
			hitInfo					= new HitInfo();
			hitInfo.isHit			= false;
			float	nearDistance	= float.PositiveInfinity;

			for (int idx = 0; idx < hitCount; idx++)
			{
				ref var hitData = ref hitArray[idx];

				// 距離ゼロのものは除外
				if (hitData.distance == 0)
				{
					continue;
				}

				// 最小距離より小さいものは当たらない
				if (hitData.distance < minmumDistance)
				{
					continue;
				}

				// distance により近いか判定
				if (hitData.distance < nearDistance)
				{
					nearHitIndex	= idx;
					nearDistance	= hitData.distance;
				}
			}

			if (nearHitIndex != -1)
			{
				hitInfo.isHit = true;
				hitInfo.setInfo(hitArray[nearHitIndex], castDirection);
			}
		}

		/// <summary>
		/// Returns the live shared buffer, so its contents change with every cast.
		/// </summary>
		public static RaycastHit[]	RaycastWorkArray()
		{
			return m_raycastWork;
		}
	}
}
