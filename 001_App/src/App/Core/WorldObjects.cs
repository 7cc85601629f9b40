/*
 * Tracks the game's world actors, owns the scene root objects they hang under, and switches actors
 * on or off each frame. Entry subscribes Update to the frame's late update and builds the root and
 * aim-target objects. RegisterObject and RemoveObject keep per-category actor lists and the
 * player, buddy and camera slots in step. Those lists drive every later pass: horizontal-distance
 * far clipping each frame, bulk activation by inactive type or stage section, and a pause-driven
 * mode. That mode toggles hide meshes and hides an actor's secondary animation while the camera is
 * close to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using Rensaren.GameFrame;
using Rensaren.Core;

using Debug = UnityEngine.Debug;

using App.ActorCartridge;


namespace App.Core {

	/// <summary>
	/// WorldObject管理クラス
	/// </summary>
	public class WorldObjects : CartridgeBase<WorldObjects> {

		// Ａｃｔｏｒゲームオブジェクトルート名
		private const string WORLD_NODE_NAME = "WorldObjects";
		// Ａｃｔｏｒプールオブジェクトルート名
		private const string POOL_NODE_NAME = "PoolObjects";
		// 生成時用Ｔｒａｎｓｆｏｒｍルート名
		private const string CREATE_TEMPNODE_NAME = "CreateTempObjects";
		// エフェクトプールオブジェクルート名
		private const string EFFECTPOOL_NODE_NAME = "EffectPool";
                // カットイン用オブジェクト親作成
                private const string CUTIN_NODE_NAME = "CutinRoot";

                /// <summary>
                /// Names of the aim-target root and of its two managed children for the player and
                /// the buddy; only the children are exposed through properties.
                /// </summary>
                private const string AIMTARGET_NODE_NAME = "AimTarget";
                private const string AIMTARGET_PLAYER = "[managed]AimTargetPlayer";
                private const string AIMTARGET_BUDDY = "[managed]AimTargetBuddy";

		// 管理数
		private const int kStackCount = 512;

		// リンクワーク
		private PoolList<DataTableWorldObject.ID, Actor> activelList = new PoolList<DataTableWorldObject.ID, global::App.ActorCartridge.Actor>(kStackCount);
		/// <summary>
		/// Keys for the secondary actor lists that sit beside the per-category lists; EnemyTarget
		/// is the only key.
		/// </summary>
		private enum SubListType {

			EnemyTarget,
		}
		/// <summary>
		/// Secondary pool sized for 64 entries; RegisterObject and RemoveObject keep its
		/// EnemyTarget list in step with the main list.
		/// </summary>
		private PoolList<SubListType, Actor> subList = new PoolList<SubListType, Actor>(64);


		// オブジェクト管理ルート
		private GameObject m_worldObjectRoot;

		// オブジェクト管理ルート(読み込み時用)
		private GameObject m_effectPoolRoot;

                // カットイン用ルート
                private GameObject m_cutinRoot;

                // AimTarget用ルート
                private GameObject m_aimTargetRoot;
                // AimTargetの配置対象
                private GameObject m_aimTargetPlayer;
                private GameObject m_aimTargetBuddy;

		// 広域距離
		private readonly float CHECKLENGTH = 50.0f;
		private readonly float CHECKLENGTH_Large = 80.0f;

                // アンダーウェアケア
                private readonly DataTableActor.ID[] kUnderwearVisivilityList = new DataTableActor.ID[] {
                        DataTableActor.ID.PLAYER00,
                        DataTableActor.ID.BUDDY_A,
                        DataTableActor.ID.BUDDY_B,
                        DataTableActor.ID.BUDDY_C,
                        DataTableActor.ID.ENEMY_BOSS_0003_A_LV1,
                        DataTableActor.ID.ENEMY_BOSS_0004_A_LV1,
                };
                /// <summary>
                /// Per-actor record for the pause-time visibility loop; isFirstVisible holds the
                /// secondary animation's visibility when the loop started, so it can be restored on
                /// exit.
                /// </summary>
                struct VisivilityWork {
                        public Actor actor;
                        public bool isFirstVisible;
                }
                /// <summary>
                /// Filled at the start of each visibility loop and cleared by
                /// UnderwearCareVisivilityExit; actors registered after the loop starts are not in
                /// it.
                /// </summary>
                private List<VisivilityWork> m_visivilityActorList { get; set; } = new List<VisivilityWork>(16);
                /// <summary>
                /// Non-null only while a visibility loop has been started and not yet stopped by
                /// UnderwearCareEnable(false); its null check keeps a second loop from starting.
                /// </summary>
                private CancellationTokenSource m_cancellationTokenSource { get; set; }

                /// <summary>
                /// World-object categories scanned for hide meshes and visibility work;
                /// kUnderwearVisivilityList further filters these actors by actor ID.
                /// </summary>
                private readonly DataTableWorldObject.ID[] kUnderwearCareList = new DataTableWorldObject.ID[] {
                        DataTableWorldObject.ID.PLAYER,
                        DataTableWorldObject.ID.BUDDY_A,
                        DataTableWorldObject.ID.BUDDY_B,
                        DataTableWorldObject.ID.BUDDY_C,
                        DataTableWorldObject.ID.ENEMY,
                }; 
                /// <summary>
                /// Subscription to GameManager messages, created once on the first update where
                /// TimeKeeper and GameManager both exist, and disposed in Remove.
                /// </summary>
                private System.IDisposable m_underwearCare;

		//-------------------------------------------------
		// カートリッジ開始時処理
		//-------------------------------------------------
		public override void Entry(GameFrame gameFrame) {

			//　フレーム処理登録
			gameFrame.entryPoints.onLateUpdate.Subscribe(Update);

			// オブジェクトルート作成(プレビュー時から使用)
			this.GenerateRootObject(gameFrame);

			// AimTarget用ゲームオブジェクトの生成
                        this.GenerateAimObject(gameFrame);

                        // Called only after the LateUpdate hook and all root objects exist, so
                        // anything waiting on readiness can already use the root properties.
                        SetReady ();
		}

		//-------------------------------------------------
		//　カートリッジ終了時処理
		//-------------------------------------------------
		public override void Remove() {

			// AimTarget用ゲームオブジェクトの解除
			this.RemoveAimObjectObject();

			// ルート系解除
			this.RemoveRootObject();

			// The pause subscription is created lazily in UpdateCallbackUnderwearCare, so it may
			// not exist if that never got past its instance checks.
			if(m_underwearCare != null) {
			
				m_underwearCare.Dispose();
			}
		}

		//-------------------------------------------------
		//　ルートオブジェクト作成
		//-------------------------------------------------
		private void GenerateRootObject(GameFrame gameFrame) {

			// オブジェクト管理ルート
			m_worldObjectRoot = new GameObject(WORLD_NODE_NAME);

			// オブジェクト管理ルート(読み込み時用)
			m_effectPoolRoot = new GameObject(EFFECTPOOL_NODE_NAME);

                        // カットイン用ルート
                        m_cutinRoot = new GameObject(CUTIN_NODE_NAME);

                        // AimTarget用ルート
                        m_aimTargetRoot = new GameObject(AIMTARGET_NODE_NAME);


			// 生成オブジェクトの親を設定
			m_worldObjectRoot.transform.parent =  gameFrame.transform;
			// All four roots hang under the game frame's transform; GenerateAimObject relies on
			// m_aimTargetRoot existing here before it runs.
			m_effectPoolRoot.transform.parent =  gameFrame.transform;
                        m_cutinRoot.transform.parent = gameFrame.transform;
                        m_aimTargetRoot.transform.parent = gameFrame.transform;

                }

		//-------------------------------------------------
		//　ルートオブジェクト解放
		//-------------------------------------------------
		private void RemoveRootObject() {

			// Each root is checked on its own so this can run even if creation stopped part way
			// through.
			if (m_worldObjectRoot != null)
				GameObject.Destroy(m_worldObjectRoot);

			if (m_effectPoolRoot != null)
				GameObject.Destroy(m_effectPoolRoot);

                        if (m_cutinRoot != null)
                                GameObject.Destroy(m_cutinRoot);
                        

			// Fields are cleared so the property getters return null after removal.
			m_worldObjectRoot = null;
			m_effectPoolRoot = null;
                        m_cutinRoot = null;

                }

		//-------------------------------------------------
		//　AimTarget用ゲームオブジェクト作成
		//-------------------------------------------------
		private void GenerateAimObject(GameFrame gameFrame) {

                        // Both aim objects are parented to m_aimTargetRoot, so GenerateRootObject
                        // must have run first, as Entry does.
                        m_aimTargetPlayer = new GameObject(AIMTARGET_PLAYER);
                        m_aimTargetBuddy = new GameObject(AIMTARGET_BUDDY);

                        m_aimTargetPlayer.transform.parent = m_aimTargetRoot.transform;
			m_aimTargetBuddy.transform.parent = m_aimTargetRoot.transform;
                }

		//-------------------------------------------------
		//　AimTarget用ゲームオブジェクト解放
		//-------------------------------------------------
		private void RemoveAimObjectObject() {

                        // Destroying and nulling here runs before RemoveRootObject in Remove.
                        if (m_aimTargetPlayer != null)
                                GameObject.Destroy(m_aimTargetPlayer);

			if (m_aimTargetBuddy != null)
				GameObject.Destroy(m_aimTargetBuddy);
			m_aimTargetPlayer = null;
			m_aimTargetBuddy = null;
                }

		//-------------------------------------------------
		//　ルートオブジェクト取得
		//-------------------------------------------------
                public GameObject worldObjectRoot
                {
                        // Null before Entry and after Remove; RegisterObject reparents actors
                        // under this root.
                        get { return m_worldObjectRoot; }
                }
                public GameObject effectPoolRoot
                {
                        get { return m_effectPoolRoot; }
                }
                public GameObject cutinRoot
                {
                        get { return m_cutinRoot; }
                }
                public GameObject aimTargetPlayer
                {
                        // Scene objects created in GenerateAimObject; they exist from Entry until
                        // Remove.
                        get { return m_aimTargetPlayer; }
                }
                public GameObject aimTargetBuddy
                {
                        get { return m_aimTargetBuddy; }
                }

		//-------------------------------------------------
		//　プレイヤーオブジェクト取得
		//-------------------------------------------------
                public Actor player { get; set; }

                // Buddy
                public Actor buddyA { get; set; }
                /// <summary>
                /// Set by RegisterObject for BUDDY_B and BUDDY_C and cleared by RemoveObject only
                /// when the removed actor is still the one stored.
                /// </summary>
                public Actor buddyB { get; set; }
                public Actor buddyC { get; set; }


                // カメラオブジェクト
                public Actor camera { get; set; }

                //　ロックオン対象
                public Actor lockTarget { get; set; }

		//-------------------------------------------------
		//　プレイヤー用項目実体取得
		//-------------------------------------------------
                public LinkedList<Actor> playerSpawnList
                {
                        // Each category list comes straight from the active pool, so it is live
                        // and changes as actors are registered or removed.
                        get { return activelList.List(DataTableWorldObject.ID.PLAYER_SPAWN); }
                }
                public LinkedList<Actor> enemyList
                {
                        get { return activelList.List(DataTableWorldObject.ID.ENEMY); }
                }
                public LinkedList<Actor> gimmickList
                {
                        get { return activelList.List(DataTableWorldObject.ID.GIMMICK); }
                }
                public LinkedList<Actor> gimmickResidentList
                {
                        get { return activelList.List(DataTableWorldObject.ID.GIMMICK_RESIDENT); }
                }

                // エネミーターゲットリスト
                public LinkedList<Actor> enemyTargetList
                {
                        // Holds the registered player and any GIMMICK actor whose actor ID is
                        // GIMMICK_CHAR_041, as added in RegisterObject.
                        get { return subList.List(SubListType.EnemyTarget); }
                }
                
    		
		//-------------------------------------------------
		//　実パラメータ実体取得(Player)
		//-------------------------------------------------
		private ParameterCollectionPlayer m_collection;
		/// <summary>
		/// Resolved from the current player on first read and then kept; reassigning player later
		/// does not change the value returned. player must be non-null on that first read.
		/// </summary>
		public ParameterCollectionPlayer playerParameterCollection {

			get {
				if (m_collection == null) {
					ActorParameter actorParameter = player.GetComponent<ActorParameter>();
                                        m_collection = actorParameter.actorParameter as ParameterCollectionPlayer;
				}

				return m_collection;
			}
		}

		//-------------------------------------------------
		//　オブジェクト生成(きゃら用)
		//-------------------------------------------------
		public LinkedListNode<Actor> RegisterObject(DataTableWorldObject.ID objectType, Actor actor) {

			// 親変更
			actor.gameObject.transform.SetParent(worldObjectRoot.transform);

			// リストに登録
			LinkedListNode<Actor> node = activelList.Alloc(objectType,actor);

			// A registration of the same category replaces the named slot, so the most recently
			// registered PLAYER, BUDDY or CAMERA actor wins.
			if (objectType == DataTableWorldObject.ID.PLAYER) {
				player = actor;
                                // 索敵対象
                                this.RegisterObjectSubList(SubListType.EnemyTarget, actor);
			}else if (objectType == DataTableWorldObject.ID.BUDDY_A) {
                                buddyA = actor;
                        }                                
                        else if (objectType == DataTableWorldObject.ID.BUDDY_B)
			{
				buddyB = actor;
			}
			else if (objectType == DataTableWorldObject.ID.BUDDY_C)
			{
				buddyC = actor;
			}
			else if (objectType == DataTableWorldObject.ID.CAMERA) {
				camera = actor;
			} 
			else if (objectType == DataTableWorldObject.ID.GIMMICK && actor.actorID == DataTableActor.ID.GIMMICK_CHAR_041) {
                                this.RegisterObjectSubList(SubListType.EnemyTarget, actor);
                        }

                        // The caller keeps this node and must pass it back, with the same
                        // objectType, to RemoveObject.
                        return node;
		}

		//-------------------------------------------------
		//　所属中のWorldObject数を渡す
		//-------------------------------------------------
                public int restStackCount
                {
                        // Passes through the active pool's stackCount unchanged.
                        get { return activelList.stackCount; }
                }

		//-------------------------------------------------
		//　オブジェクト削除
		//-------------------------------------------------
		public void RemoveObject(DataTableWorldObject.ID objectType, LinkedListNode<Actor> node) {
                        // The actor is read from the node before it is released from the pool.
                        GameObject gameObject = node.Value.gameObject;
                        Actor actor = node.Value;

			// リストから開放
			activelList.Remove(objectType, node);

			// Mirrors RegisterObject: a removed player also leaves the EnemyTarget sublist.
			if (objectType == DataTableWorldObject.ID.PLAYER) {
                                // 索敵対象
                                this.RegmoveObjectSubList(SubListType.EnemyTarget, actor);
			}
			// Each slot is cleared only if it still points at this actor. Removing an older PLAYER
			// after a newer one registered leaves the newer player in place.
			if (objectType == DataTableWorldObject.ID.PLAYER && player == actor) {
				player = null;
			}
			if (objectType == DataTableWorldObject.ID.BUDDY_A && buddyA == actor) {
				buddyA = null;
			}
			if (objectType == DataTableWorldObject.ID.BUDDY_B && buddyB == actor) {
				buddyB = null;
			}
			if (objectType == DataTableWorldObject.ID.BUDDY_C && buddyC == actor) {
				buddyC = null;
			}
			if (objectType == DataTableWorldObject.ID.CAMERA && camera == actor) {
				camera = null;
			}
			// Same actor-ID test as in RegisterObject, so the gimmick added to EnemyTarget there
			// is taken out here.
			if (objectType == DataTableWorldObject.ID.GIMMICK && actor.actorID == DataTableActor.ID.GIMMICK_CHAR_041) {
                                this.RegmoveObjectSubList(SubListType.EnemyTarget, actor);
                        }
		}

                // オブジェクト登録リスト(サブ)
                private void RegisterObjectSubList(SubListType subListType, Actor actor)
                {
                        // リストに登録
                        LinkedListNode<Actor> node = this.subList.Alloc(subListType, actor);
                }

                // オブジェクト削除リスト(サブ)
                private void RegmoveObjectSubList(SubListType subListType, Actor actor)
                {
                        // リストから開放
                        LinkedListNode<Actor> node = subList.List(subListType).Find(actor);
                        // Find uses a linear scan of the sublist; an actor never added is a no-op.
                        if (node != null)
                                subList.Remove(subListType, node);
                }


                //-------------------------------------------------
                //　アクティブリスト管理(全部)
                //-------------------------------------------------
                public void AllActiveObjectApplyFunction(Action<Actor> onApply) {

			// Visits each actor in every category, in dictionaryKeys order. If onApply changes the
			// list being iterated, LinkedList enumeration throws.
			foreach(DataTableWorldObject.ID objectType in activelList.dictionaryKeys) {
				LinkedList<Actor> list = activelList.List(objectType);
				foreach(Actor node in list) {
					onApply(node);
				}
			}
		}

		//-------------------------------------------------
		//　更新
		//-------------------------------------------------
		private void Update(float dt) {
			// Runs on LateUpdate: far clipping first, then the one-time attempt to hook the pause
			// message.
			WorldObjectUpdate();
                        UpdateCallbackUnderwearCare();
		}

		//-------------------------------------------------
		//　WorldObject更新
		//-------------------------------------------------
		private void WorldObjectUpdate() {

			// Both the data table and a registered camera are required; without either, no actor's
			// FAR_CLIP flag changes this frame.
			if (!DataTable.isInstancing) {
				return;
			}

			DataTableActor tableActor = DataTable.Instance.GetTable<DataTableActor>();

			// カメラ位置を探す
			if(camera == null){
				return;
			}

			Vector3 cameraPos = camera.transform.position;

			// リストを上から調べる
			foreach(DataTableWorldObject.ID objectType in activelList.dictionaryKeys) {

				// エネミーリストは広域転生を行わない
				bool enemyType = false;
				// enemyType is true for every category except ENEMY. So ENEMY actors always reach
				// the distance test, while other categories reach it only if the table's
				// forceFarclip or the object's checkFarClip is set.
				if (objectType != DataTableWorldObject.ID.ENEMY) {
					enemyType = true;
				}

				LinkedList<Actor> list = activelList.List(objectType);
				foreach(Actor actor in list) {

					// Brain準備中はスキップ
					if (actor.brain != null && !actor.brain.isReady) {
						// Actors whose brain is still loading keep whatever FAR_CLIP state they
						// had.
						continue;
					}

					// アクティブ生成リクエスト中はスキップ 
					if (actor.isSafetyActiveRequest) {
						continue;
					}

					// worldObject is used without a null check below, so every actor in the active
					// lists that gets past the skips must carry one.
					WorldObject worldObject = actor.worldObject;

					DataTableActor.ID actorID = actor.actorID;

					// 指定されていなければ広域転生を発生させない
					if(!tableActor.Data(actor.actorID).forceFarclip && !worldObject.checkFarClip && enemyType){
						continue;
					}

					// 常駐用Actorは広域チェックから除外
					if (CheckAlwaysActiveActor(actor)) {
						// Always-active actors have FAR_CLIP cleared every frame, so a flag set
						// earlier cannot stick.
						worldObject.SetInactive( WorldObject.INACTIVE_TYPE.FAR_CLIP, false);
						continue;
					}

					// カメラまでの距離を取る
					float maxLength = CHECKLENGTH;
                                        Vector3 checkVector = worldObject.transform.position - cameraPos;
                                        // Height is removed, so only horizontal distance counts.
                                        // With the 50 limit, an offset of (30, 20, 40) flattens to
                                        // (30, 0, 40), whose squared length is 2500; 2500 - 2500 =
                                        // 0 is not > 0, so it stays active. An offset of (30, 5,
                                        // 41) gives 2581 and is clipped.
                                        checkVector = Vector3.ProjectOnPlane(checkVector, Vector3.up);
                                        if ( checkVector.sqrMagnitude - maxLength * maxLength> 0.0f) {
                                                // カットイン演出以外は非活性
                                                if (!actor.actPlayback || !actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead)) {
                                                        worldObject.SetInactive(WorldObject.INACTIVE_TYPE.FAR_CLIP, true);
                                                }

					} else {
						// Back inside the radius the FAR_CLIP flag is cleared again; other
						// inactive types are untouched.
						worldObject.SetInactive( WorldObject.INACTIVE_TYPE.FAR_CLIP, false);
					}
				}
			}
		}

		//-------------------------------------------------
		//　WorldObjectすべてのアクティブ状態を変更
		//-------------------------------------------------
		public void AllWorldObjectSetActive(WorldObject.INACTIVE_TYPE type, bool sw) {

			// TALK_EVENT toggles the whole world root GameObject rather than per-object flags, so
			// it also hides actors with no WorldObject and leaves their flags unchanged.
			if (type == WorldObject.INACTIVE_TYPE.TALK_EVENT) {
				// 全体操作
				worldObjectRoot.SetActive(sw);
				return;
			}

			foreach(DataTableWorldObject.ID objectType in activelList.dictionaryKeys) {
				LinkedList<Actor> list = activelList.List(objectType);
				foreach(Actor actor in list) {
					WorldObject worldObject = actor.worldObject;
					if(worldObject==null){
						continue;
					}
					// sw true clears the given inactive type and false sets it. Other inactive
					// types on the same object are left as they are.
					worldObject.SetInactive( type , !sw);
				}
			}
		}

		//-------------------------------------------------
		// 大きいオフセットを使用しているアクターがいるかチェック
		//-------------------------------------------------
		public static bool CheckFarclipLargeLenghtActor(Actor actor) {

			DataTableActor.ID actorID = actor.actorID;
			// Pure actor-ID test against a fixed list of six chief enemy IDs; it reads no table
			// data.
			if( actorID == DataTableActor.ID.ENEMY_CHIEF_0005_A_LV2
				|| actorID == DataTableActor.ID.ENEMY_CHIEF_0006_A_LV1
				|| actorID == DataTableActor.ID.ENEMY_CHIEF_0006_A_LV2
				|| actorID == DataTableActor.ID.ENEMY_CHIEF_0006_A_LV3
				|| actorID == DataTableActor.ID.ENEMY_CHIEF_0005_A_LV1
				|| actorID == DataTableActor.ID.ENEMY_CHIEF_0005_A_LV3 ) {

				return true;
			}

			return false;
		}

		//-------------------------------------------------
		// 小さなオフセットを使用しているアクターかチェック
		//-------------------------------------------------
		public static bool CheckFarclipShortLenghtActor(Actor actor) {

			DataTableActor.ID actorID = actor.actorID;
			// Pure actor-ID test against a fixed list of small enemy IDs; any ID not listed
			// returns false.
			if( actorID == DataTableActor.ID.ENEMY_ZAKO_0000_A_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0000_C_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0000_B_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_A_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_A_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_B_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_B_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_B_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_C_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_C_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0001_C_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_A_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_A_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_A_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_B_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_B_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_B_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_C_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_C_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0002_C_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_A_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_A_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_A_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_B_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_B_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_B_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_C_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_C_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_C_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_D_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_D_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0003_D_LV3
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0004_D_LV1
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0004_D_LV2
				|| actorID == DataTableActor.ID.ENEMY_ZAKO_0004_D_LV3 ) {

				return true;
			}

			return false;
		}

		//--------------------------------------------------
		// 常駐するActorかをチェック
		//--------------------------------------------------
		public static bool CheckAlwaysActiveActor(Actor actor) {

			// Reads the alwaysActive column for the actor's ID from the actor table; DataTable
			// must already exist, as there is no instance check here.
			DataTableActor tableActor = CartridgeBase<DataTable>.Instance.GetTable<DataTableActor>();
			if (tableActor.Data(actor.actorID).alwaysActive ) {
				return true;
			}
			return false;
		}

		//--------------------------------------------------
		// 距離による非活性処理を無視するActorかをチェック
		//--------------------------------------------------
		public static bool IgnoreClippingActor(Actor actor) {
			
			DataTableActor tableActor = CartridgeBase<DataTable>.Instance.GetTable<DataTableActor>();
			// Reads the skipFarclip column; AllWorldObjectCheckSelection uses it to leave the
			// actor's section flag untouched.
			if (tableActor.Data(actor.actorID).skipFarclip ) {
				return true;
			}
			return false;
		}
		

		//-------------------------------------------------
		//　WorldObjectすべてのアクティブ状態を変更
		//-------------------------------------------------
		public void AllWorldObjectCheckSelection(List<int> sectionNoList, bool active) {

			// プレイヤーのセクションリスト
			List<int> playerSectionNoList = new List<int>();
			// Only the first section number is taken as the player's section; an empty list leaves
			// this empty too.
			if( sectionNoList.Count > 0) {
				playerSectionNoList.Add(sectionNoList[0]);
			}

			foreach(DataTableWorldObject.ID objectType in activelList.dictionaryKeys) {

				// Spawn points are never section-checked, whatever their object type.
				if (objectType == DataTableWorldObject.ID.PLAYER_SPAWN)
				{
					// プレイヤースポーンポイントは処理を行わない
					continue;
				}

				LinkedList<Actor> list = activelList.List(objectType);
				foreach(Actor actor in list) {
					WorldObject worldObject = actor.worldObject;
					if(worldObject==null){
						continue;
					}

					WorldObject srcWorldObject = worldObject;

					// 常駐オブジェクトは常に表示する
					if (CheckAlwaysActiveActor(actor)) {
						// Always-active and skip-clipping actors are left as they are, so any
						// STAGE_SECTION flag they carry is not changed here.
						continue;
					}

					// 距離での非活性処理を無視するActor
					if (IgnoreClippingActor(actor)) {
						continue;
					}

					bool bAlwaysActive = false;
					bool bResult = false;
					// The category comes from the WorldObject's own objectType, not the list key,
					// and only GIMMICK, ENEMY and ITEM are section-checked.
					DataTableWorldObject.ID worldObjectid = srcWorldObject.objectType;
					if (worldObjectid == DataTableWorldObject.ID.GIMMICK || worldObjectid == DataTableWorldObject.ID.ENEMY || worldObjectid == DataTableWorldObject.ID.ITEM )
					{
						// If either the actor table or the object marks it samePlayerArea, it is
						// tested against the player's section alone instead of the full list.
						if (CartridgeBase<DataTable>.Instance.GetTable<DataTableActor>().Data(actor.actorID).samePlayerArea || srcWorldObject.samePlayerArea)
						{
							// 強制的にPlaerと同じエリアとして判定する
							bResult = worldObject.CheckSection(playerSectionNoList);
						}
						else
						{
							bResult = worldObject.CheckSection(sectionNoList);
						}

						// セクション管理が使えない状態
						// どこか未チェックの場合に表示状態にしておく
						if (srcWorldObject.sectionNo == -1)
						{
							// An object with no section number (-1) counts as in-section and
							// always gets STAGE_SECTION cleared, whatever the active argument.
							bResult = true;
							bAlwaysActive = true;
						}

						// 常にアクティブな状態を解除
						if(bAlwaysActive || active == bResult){
							// The flag changes only when the result matches the request. With
							// active=true, only objects found in a section are activated. With
							// active=false, only objects outside every section are deactivated; an
							// in-section object (bResult true) is left unchanged.
							worldObject.SetInactive( WorldObject.INACTIVE_TYPE.STAGE_SECTION , !bResult);
						}
					}
				}
			}
		}

                //--------------------------------------------------
                // 衣装維持判定コールバックを設定
                //--------------------------------------------------
                private void UpdateCallbackUnderwearCare() {

                        // Polled every late update until both singletons exist; the subscription
                        // then happens once and is kept until Remove.
                        if (!TimeKeeper.isInstancing) {
                                return;
                        }
                        if (!GameManager.isInstancing) {
                                return;
                        }

                        if (m_underwearCare == null) {

                                m_underwearCare = GameManager.Instance.Reciver().Subscribe(packet =>
                                {
                                        // Only System_Pause packets are handled; their argInt is
                                        // passed on as the pause state.
                                        if (packet.id == DataTableMessage.ID.System_Pause) {
                                                PauseCallbackUnderwearCare(packet.argInt);
                                        }
                                });
                        }
                }

                //--------------------------------------------------
                // 衣装維持更新
                //--------------------------------------------------
                private async UniTask UnderwearCareVisivility(CancellationToken ct) {

                        // Cancellation is checked before the list is rebuilt, so a token already
                        // cancelled leaves the current list untouched.
                        ct.ThrowIfCancellationRequested();

                        // 開始時に登録
                        m_visivilityActorList.Clear();
                        foreach (DataTableWorldObject.ID objectType in kUnderwearCareList) {

                                LinkedList<Actor> list = this.activelList.List(objectType);
                                foreach (Actor actor in list) {

                                        // Each matching actor ID adds one record, so only actors
                                        // both in a care category and in kUnderwearVisivilityList
                                        // are tracked.
                                        foreach (DataTableActor.ID id in this.kUnderwearVisivilityList) {

                                                if (actor.actorID == id) {

                                                        VisivilityWork w = new VisivilityWork();
                                                        w.actor = actor;
                                                        // Captured once at loop start; later visibility
                                                        // changes made elsewhere are not seen by this
                                                        // snapshot.
                                                        w.isFirstVisible = actor.secondaryAnimation.isVisible;

                                                        this.m_visivilityActorList.Add(w);
                                                }
                                        }
                                }
                        }

                        // 更新
                        while (true) {

                                // With no camera the loop ends normally; it does not restore
                                // visibility or clear the token source.
                                if (this.camera == null) {
                                        // 抜ける
                                        return;
                                }
                                Vector3 cameraPos = this.camera.transform.position;

                                foreach (VisivilityWork work in m_visivilityActorList) {

                                        if (work.actor == null) {
                                                continue;
                                        }
                                        if (work.actor.secondaryAnimation == null) {
                                                continue;
                                        }

                                        // Distance is measured to a point 1.5 units above the
                                        // actor's position. With kDist = 2, a camera 1 unit away
                                        // gives 1 < 4 and hides; one 3 units away gives 9 and
                                        // shows.
                                        Vector3 actorPos = work.actor.transform.position + Vector3.up * 1.5f;
                                        float kDist = Constants.kPhotoModeDistance;

                                        if ((cameraPos - actorPos).sqrMagnitude < kDist * kDist) {

                                                // Only actors that started visible are toggled, so
                                                // one hidden at loop start stays hidden.
                                                if (work.isFirstVisible) {
                                                        work.actor.secondaryAnimation.isVisible = false;
                                                }

                                        } else {

                                                if (work.isFirstVisible) {
                                                        work.actor.secondaryAnimation.isVisible = true;
                                                }
						
                                        }
                                }

                                // One pass per Update frame; cancelling the token ends the wait
                                // here with an OperationCanceledException.
                                await UniTask.Yield(PlayerLoopTiming.Update, ct);
                        }
                }

                //--------------------------------------------------
                // 衣装維持処理終了
                //--------------------------------------------------
                private void UnderwearCareVisivilityExit() {

                        // Every tracked actor still alive gets back the visibility captured at
                        // loop start, then the list is emptied.
                        foreach (VisivilityWork work in m_visivilityActorList) {

                                if (work.actor == null) {
                                        continue;
                                }
                                if (work.actor.secondaryAnimation == null) {
                                        continue;
                                }

                                work.actor.secondaryAnimation.isVisible = work.isFirstVisible;
                        }
                        m_visivilityActorList.Clear();
                }

                //--------------------------------------------------
                // 衣装維持
                //--------------------------------------------------
                private void UnderwearCareEnable(bool bEnable) {

                        // 影の表示を消す
                        foreach (DataTableWorldObject.ID objectType in kUnderwearCareList) {

                                // Every actor in the care categories with a MESH_HIDE bone has
                                // that bone's renderer set to bEnable, so it is shown while the
                                // pause mode is on and hidden when it is turned off.
                                LinkedList<Actor> list = this.activelList.List(objectType);
                                foreach (Actor actor in list) {

                                        // affect_hideのボーンコレクションがあるならば取得
                                        if (actor.boneCollection != null) {
                                                if (actor.boneCollection.TryGetBone(DataTableBoneCollection.ID.MESH_HIDE, out Transform boneTransform)) {
                                                        var renderer = boneTransform.GetComponent<Renderer>();
							if (renderer != null) {
							renderer.enabled = bEnable;
							}
                                                }
                                        }
                                }
                        }

                        // 表示管理
                        if (bEnable && m_cancellationTokenSource == null) {

                                // A new token source and loop start only when none is running, so
                                // repeated enable calls do not stack loops.
                                this.m_cancellationTokenSource = new CancellationTokenSource();
                                this.UnderwearCareVisivility(this.m_cancellationTokenSource.Token).Forget();
                        }

                        if (bEnable == false && m_cancellationTokenSource != null) {

                                // Cancel before Dispose stops the loop at its next Yield; the
                                // visibility restore runs after the token source is released.
                                this.m_cancellationTokenSource.Cancel();
                                this.m_cancellationTokenSource.Dispose();
                                this.m_cancellationTokenSource = null;

                                this.UnderwearCareVisivilityExit();
                        }
                }

                //-------------------------------------------------
                // 衣装維持停止
                //-------------------------------------------------
                private void PauseCallbackUnderwearCare(int pauseState) {

                        // Pause messages that arrive before TimeKeeper exists are ignored,
                        // changing neither meshes nor the loop.
                        if (!TimeKeeper.isInstancing) {
                                return;
                        }

                        // A pause state of 1 turns the mode on; any other value, including 0,
                        // turns it off.
                        if (pauseState == 1) {
                                UnderwearCareEnable(true);
                        } else {
                                UnderwearCareEnable(false);
                        }
                }
	}
}
