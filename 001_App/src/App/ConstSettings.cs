/*
 * Compile-time settings: an app name string, a 60 fps reference rate with its matching 1/60 s
 * fixed step, and the physics layer table. LayerNo gives each layer an index from 0 to 31, and
 * LayerBit turns most of those indices into single-bit masks with 1 << index, so editing a LayerNo
 * value moves its bit too. Being consts, these values are copied into calling code when it
 * compiles.
 */
using System;

namespace App
{
    public static class ConstSettings
    {
        //ゲーム名
        public const string AppName = "JKS";

        //フレームレート基準値
        public const float UnitFrameRate = 60.0f;

        //固定時間基準値
        public const float FixedTimeUnit = 1.0f / 60.0f;

        //UnityレイヤーIDの定義
        public enum LayerNo
        {
            /// <summary>
            /// After an explicit value, members count up by one, so each explicit value below
            /// restarts the sequence.
            /// </summary>
            Unity_Default                        = 0,
            Unity_TransparentFX,
            Unity_IgnoreRaycast,
            Unity_Reserve00,
            Unity_Water,
            Unity_UI,
            ViewerStartPoint,                                   //カメラレイ用移動可能地形

            PhysicsGimmickNoRide,                               // ギミック地形レイヤー[ 移動制限地形 ]

            /// <summary>
            /// Explicit 8 equals the implicit count after PhysicsGimmickNoRide's 7, so it pins the
            /// value without a gap.
            /// </summary>
            PhysicsCharacter	                 = 8,           //キャラクター側物理レイヤー
            PhysicsGimmick,                                     //ギミック側物理レイヤー

            Pushing,                                            //押し出し判定				
            AttackPlayer,                                       //自キャラ用攻撃判定
            AttackBuddy,                                        //バディ用攻撃判定
            AttackAll                            = 13,          //全キャラ攻撃判定
            AttackEnemy,                                        //敵攻撃判定
            AttackToEnemyPlayer,                                   //バディ攻撃防御判定
            /// <summary>
            /// Set out of sequence to 20; DamagePlayer's explicit 16 then restarts the count,
            /// without which DamagePlayer would become 21.
            /// </summary>
            AttackToPlayer                       = 20,
            
            DamagePlayer                         = 16,          //自キャラ自仲間攻撃防御判定
            DamageGimmick,                                      //ギミック攻撃防御判定				
            DamageEnemy,                                        //敵攻撃防御判定					
            MapWall,                                            //なわばり用壁				
            /// <summary>
            /// Explicit 21 skips 20, already taken by AttackToPlayer; without it this would become
            /// 20 and C# would accept the duplicate value silently.
            /// </summary>
            MapWallCharacter                     = 21,          //なわばり用壁[ キャラクター専用 ]

            Reserve22,                                          //予約済み
            Reserve23,                                          //予約済み
            Reserve24,                                          //予約済み
            Reserve25,                                          //予約済み
            Reserve26,                                          //予約済み

            /// <summary>
            /// This is 27, after Reserve22 to Reserve26; these, NavMeshBake and Reserve31 get no
            /// LayerBit member.
            /// </summary>
            NavMeshBake,                                        //ナビメッシュを生成するためのレイヤー。
            ZoneEvent,                                          //ゾーンイベント[ ゾーンイベント ]
            ZoneEventPlayer,                                          //ゾーンイベント[ プレイヤー専用 ]
            ActorEvent,                                         //アクターイベント[ アクターイベント ]
            /// <summary>
            /// 31 is the top index for a 32-bit mask, where 1 &lt;&lt; 31 would be int.MinValue.
            /// </summary>
            Reserve31,                                          //予約済み
        }

        //----------------------------------------------------------------------

        [Flags]
        public enum LayerBit
        {
            /// <summary>
            /// Each bit is 1 shifted by its LayerNo index, e.g. PhysicsCharacter is 1 &lt;&lt; 8 =
            /// 256.
            /// </summary>
            Unity_Default                       = 1 << (int)LayerNo.Unity_Default,                             //通常物体
            Unity_TransparentFX                 = 1 << (int)LayerNo.Unity_TransparentFX,
            Unity_IgnoreRaycast                 = 1 << (int)LayerNo.Unity_IgnoreRaycast,                       
            Unity_Reserve00                     = 1 << (int)LayerNo.Unity_Reserve00,                           
            Unity_Water                         = 1 << (int)LayerNo.Unity_Water,                               
            Unity_UI                            = 1 << (int)LayerNo.Unity_UI,                                  
            ViewerStartPoint                    = 1 << (int)LayerNo.ViewerStartPoint,                          
            PhysicsGimmickNoRide	    		= 1 << (int)LayerNo.PhysicsGimmickNoRide,						//[ 移動制限地形 ]
            PhysicsCharacter	    		    = 1 << (int)LayerNo.PhysicsCharacter,							//キャラクター側物理レイヤー
            PhysicsGimmick	                    = 1 << (int)LayerNo.PhysicsGimmick,                            //ギミック側物理レイヤー
            Pushing		    		            = 1 << (int)LayerNo.Pushing,										//押し出し判定				
            AttackPlayer	    		        = 1 << (int)LayerNo.AttackPlayer,								//自キャラ用攻撃判定
            AttackBuddy	    		            = 1 << (int)LayerNo.AttackBuddy,								    //バディ用攻撃判定
            /// <summary>
            /// Takes its bit from LayerNo.AttackAll, index 13, giving 8192.
            /// </summary>
            AttackGimmick	    		        = 1 << (int)LayerNo.AttackAll,               					//ギミック用攻撃判定
            AttackEnemy	                        = 1 << (int)LayerNo.AttackEnemy,								    //敵用攻撃判定
            AttackToEnemyPlayer	                = 1 << (int)LayerNo.AttackToEnemyPlayer,
            /// <summary>
            /// Its value is 1 &lt;&lt; 20 = 1048576; member order in the enum does not affect any
            /// bit.
            /// </summary>
            AttackToPlayer                      = 1 << (int)LayerNo.AttackToPlayer,
            DamagePlayer	    		        = 1 << (int)LayerNo.DamagePlayer,								//自キャラ用防御判定	
		    DamageGimmick						= 1 << (int)LayerNo.DamageGimmick,								//ギミック側防御判定
		    DamageEnemy							= 1 << (int)LayerNo.DamageEnemy,									//敵用防御判定
		    MapWall								= 1 << (int)LayerNo.MapWall,										//なわばり用壁
            MapWallCharacter                    = 1 << (int)LayerNo.MapWallCharacter,                            //なわばり用壁[ キャラクター専用 ]
            ZoneEvent							= 1 << (int)LayerNo.ZoneEvent,                                   //ゾーンイベント[ ゾーンイベント ]
            ZoneEventPlayer						= 1 << (int)LayerNo.ZoneEventPlayer,                                   //ゾーンイベント[ プレイヤー専用 ]
            /// <summary>
            /// Highest bit used here, 1 &lt;&lt; 30 = 1073741824, which still fits in a positive
            /// int.
            /// </summary>
            ActorEvent							= 1 << (int)LayerNo.ActorEvent,                                  //アクターイベント[ アクターイベント ]

            /// <summary>
            /// Default plus MapWall: 1 | 524288 = 524289, so a mask test matches either layer.
            /// </summary>
            Pack_CameraRaycast        = Unity_Default | MapWall,                       //カメラ計算で使い回されている計算
        }
	}
}
