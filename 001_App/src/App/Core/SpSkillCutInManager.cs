/*
 * Runs a special-skill cut-in: a UI cut-in, then optionally a 3D timeline with the player and the
 * buddy actor. A state machine drives it: _onUpdate polls the current State each frame and moves
 * on, and SetState stores the new state and runs that state's Trigger method. Initialize must be
 * called while the state is None; it loads the director object asynchronously and reaches
 * Initialized, which becomes Ready once the cut-in data table exists. Play is accepted only in
 * Ready and walks PlayGuiCutIn, PlayingGuiCutIn, PlaySetup, PlayingChangeSection, PlayingMain,
 * then Stopping (through Cancelling when cancelled), StoppedChangeSection and StoppedFadeIn, and
 * back to Ready. The two CharacterDataContainer fields each pair an actor load with a cut-in data
 * asset load, and PlaySetup binds both to the director.
 */
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

using CriWare;
using System;
using Cysharp.Threading.Tasks;
using UniRx;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Core;

using RealTimeCutIn;

using App;
using App.ActorCartridge;
using App.SpSkillCutIn;

namespace App.Core
{
	//=======================================================================

	public class SpSkillCutInManager : CartridgeBase<SpSkillCutInManager>
	{
		//-----------------------------------------------------------------------

		public enum State
		{
			None = 0,
			Initializing,
			Initialized,
			Ready,
			PlayGuiCutIn,
			PlayingGuiCutIn,
			PlaySetup,
			PlayingChangeSection,
			PlayingMain,
			Cancelling,
			Stopping,
			StoppedChangeSection,
			StoppedFadeIn,
			InitializeFailed,
		}

		/// <summary>
		/// Names given to the director instance and its camera actor in InitDirectorObject, so they
		/// can be found by name in the hierarchy.
		/// </summary>
		private const string CameraObjectName = "SpSkillCutIn_Camera";
		private const string DirectorObjectName = "SpSkillCutIn_Director";

		/// <summary>
		/// Length of the fade that clears the filler color when a 3D cut-in ends without
		/// delayFadeInOnFinish.
		/// </summary>
		[SerializeField]
        float finishFadeInSec = 0.2f;
        /// <summary>
        /// Upper limit on the white fade-out that starts when playback is cancelled; the timeline's
        /// remaining time can shorten it.
        /// </summary>
        [SerializeField]
        float cancelFadeOutSec = 0.2f;

		/// <summary>
		/// Current step of the cut-in flow. Only SetState writes it, and that call also runs the
		/// step's entry action.
		/// </summary>
		private State m_state = State.None;
        /// <summary>
        /// Parameters of the current Play call. It is a struct, so Init and the field writes in
        /// Play change this stored copy directly.
        /// </summary>
        private PlayRequestParam m_reqParam;

		/// <summary>
		/// Cut-in data and actor for the player character. It is kept across plays; only the actor
		/// is removed when a play ends.
		/// </summary>
		private CharacterDataContainer m_playerDataContainer = new CharacterDataContainer();
		/// <summary>
		/// Cut-in data and actor for the active buddy. PlaySetup requires its actor id to match the
		/// requested buddy.
		/// </summary>
		CharacterDataContainer m_buddyDataContainer = new CharacterDataContainer();

		// サブディレクター
		SpSkillCutInDirectorBinder m_binder;

		// サブシーンがゲームから外れているか？
		bool m_allowProcessing;

		/// <summary> ディレクターのオブジェクト </summary>
		GameObject m_directorObject;

		/// <summary> カットイン演出のルートとなるオブジェクト </summary>
		GameObject m_cutInRoot;
		/// <summary>カットイン演出のルートとなるオブジェクト</summary>
		public Transform CutInRoot
		{
			// Throws if m_cutInRoot is null, so use it only after InitDirectorObject has created
			// the root and before Release destroys it.
			get
			{
				return m_cutInRoot.transform;
			}
		}

		private bool IsChangingSection
		{
			// False when no MissionSystem instance exists, so the waits on section changes do not
			// block without one.
			get
			{
				if (!MissionSystem.isInstancing)
				{
					return false;
				}
				return MissionSystem.Instance.IsChangeSection;
			}
		}

		/// <summary>
		/// Registered playback locations. Empty slots are null and get reused by
		/// RegistRootLocation; the array starts with 10 slots.
		/// </summary>
		private SpSkillCutInRootLocation[] m_playbackLocations = new SpSkillCutInRootLocation[10];

        private GUICutInProcess guiCutInProcess = new GUICutInProcess();
        private CancelProcess cancelProcess = new CancelProcess();

        /// <summary>
        /// Length in seconds of the check timer that StoppedChangeSection restarts before the flow
        /// can move to StoppedFadeIn.
        /// </summary>
        private const float c_fChangeSectionCheckDuration = 0.1f;
		TimedTask m_changeSectionCheckTimer;

		/// <summary>
		/// Cameras moved out of the world root while the 3D cut-in plays, together with their
		/// original parents; the array is empty when nothing is moved.
		/// </summary>
		private EvacuationParentData[] m_evacuatedCameras = new EvacuationParentData[0];

		/// <summary>
		/// Callback from Play. TriggerStoppedFadeIn runs it and then clears it, so it runs at most
		/// once per Play.
		/// </summary>
		Action m_onFinish;

		/// <summary>
		/// Set through SetUIController. GUICutInProcess reads it through the singleton instance;
		/// without it the UI step never becomes ready.
		/// </summary>
		UXBLoyaltySkillCutInController m_uiController;

		//-----------------------------------------------------------------------

		GFCInput.ButtonType cancelButtonType
		{
			// The platform's OK button; a press counts as a cancel only while the cancel window of
			// CancelProcess is open.
			get
			{
				return PlatformSpecificGF.Instance.GenericManager.OKButton;
			}
		}

		//-----------------------------------------------------------------------

		public override void Entry(GameFrame gameFrame)
		{
			// Entry returns at once; the real setup runs later as a fire-and-forget task.
			InitializeTask(gameFrame).Forget();
		}

		private async UniTaskVoid InitializeTask(GameFrame gameFrame)
		{
			// Waits for the minimal boot load before it subscribes to frame updates and game
			// packets.
			await UniTask.WaitUntil(() => PersistentUIControllerGF.IsBootMinimalLoadComplete);

			m_changeSectionCheckTimer = new TimedTask(c_fChangeSectionCheckDuration,true);

			// Every frame update is routed to _onUpdate, which advances the state machine.
			gameFrame.entryPoints.onUpdate
				.Subscribe(
					(dt) => { _onUpdate( dt ); }
					);

			GameManager.Instance.Reciver()
				.Subscribe(
					(packet) => {
						_onReceived(packet);
					}
					);

			SetReady();
		}

		//-----------------------------------------------------------------------

		public void Release()
		{
			// Turning processing off also removes the buddy-change listener, so no buddy preloads
			// start during teardown.
			AllowProcessing = false;

			// ロケーションを消去
			for( int i = 0; i < m_playbackLocations.Length; i++ )
            {
				m_playbackLocations[i] = null;
			}

			// アクターを開放
			m_playerDataContainer.Release();
			m_buddyDataContainer.Release();

			// ゲーム感のリソースを開放
			if( m_binder != null )
			{
				m_binder.Release();
				m_binder = null;
			}

			// Destroys the director instance, then detaches and destroys the cut-in root.
			// Returning to None lets a later Initialize rebuild everything.
			CutinUtils.Utils.ReleaseInstance( ref m_directorObject );
			if( m_cutInRoot != null )
			{
				m_cutInRoot.transform.SetParent( null );
				UnityEngine.Object.Destroy( m_cutInRoot );
				m_cutInRoot = null;
			}

			SetState( State.None );
		}

		//-----------------------------------------------------------------------

		public override void Remove()
		{
			// Release runs first and uses the timer-free parts; after that the timer is disposed
			// and the location array dropped, so registering locations afterwards is not possible.
			Release();
			if( m_changeSectionCheckTimer != null )
			{
				m_changeSectionCheckTimer.Dispose();
				m_changeSectionCheckTimer = null;
			}
			m_playbackLocations = null;
		}

		public void _onUpdate(float dt)
		{
			// Polls the current state. Each case only checks a completion condition and calls
			// SetState; the entry work is in the Trigger methods.
			switch( m_state )
			{
				case State.Initialized:
				{
					// 初期化終了確認
					if( DataTable.isInstancing &&
						DataTable.Instance.GetTable<DataTableSpSkillCutIn>() != null )
					{
						// Once the cut-in table exists, the player's cut-in data is preloaded and
						// the state becomes Ready, which may also preload the active buddy.
						SetupPlayer().Forget();
						SetState( State.Ready );
						break;
					}
				}
				break;
				case State.Ready:
				{
				} break;
				case State.PlayGuiCutIn:
				{
					// UI再生待ち
					if( guiCutInProcess.IsReady() )
					{
						SetState( State.PlayingGuiCutIn );
					}
				}
				break;
				case State.PlayingGuiCutIn:
				{
					// UI再生完了待ち
					if(!guiCutInProcess.IsProcessing() )
					{
						SetState( State.PlaySetup );
					}
				}
                break;
				case State.PlaySetup:
				{
					// 再生準備
					if( PlaySetup() )
					{
						SetState( State.PlayingChangeSection );
					}
					else if( m_playerDataContainer.IsProcessing || m_buddyDataContainer.IsProcessing )
					{
					}
					else if( !m_playerDataContainer.IsValid() || !m_buddyDataContainer.IsValid() )
					{
						SetState( State.StoppedChangeSection );
					}
				} break;
				case State.PlayingChangeSection:
				{
					if( !IsChangingSection )
					{
						SetState( State.PlayingMain );
					}
				}
				break;
				case State.PlayingMain:
				{
					// 動作中
					if( cancelProcess.UpdateCancelButtonTrigger(ref m_reqParam,dt,cancelButtonType) )
					{
						Stop();
					}
					else
					{
						// タイムラインの終了確認
						var animationTracker = m_binder.gameObject.GetComponent<SpSkillCutInAnimationTracker>();
						// A missing tracker is treated like a finished timeline and goes straight
						// to Stopping.
						if( animationTracker == null ||
							animationTracker.IsAnimationStopping ||
							animationTracker.IsAnimationStopped )
						{
							SetState( State.Stopping );
						}
					}
				}
				break;
				case State.Cancelling:
				{
					// フェードアウト待ち
					if( !Fader.Instance.IsFadeExec() )
					{
						SetState( State.Stopping );
					}
				} break;
				case State.Stopping:
				{
					// アニメ中断タスク待ち
					if( m_binder.gameObject.GetComponent<SpSkillCutInAnimationTracker>().IsAnimationStopped )
					{
						SetState( State.StoppedChangeSection );
					}
				} break;
				case State.StoppedChangeSection:
				{
					// チェックタイマー消費チェック
					if( !m_changeSectionCheckTimer.IsRunning && !IsChangingSection )
					{
						SetState( State.StoppedFadeIn );
					}
				} break;
				case State.StoppedFadeIn:
				{
					// フェードイン終了待ち
					if( !Fader.Instance.IsFadeExec() )
					{
						SetState( State.Ready );
					}
				} break;
			}
		}

		private void _onReceived( GameManagerMessage.Packet packet )
		{
			// A mission clear turns processing off, so later Play calls keep the state at Ready
			// and buddy changes no longer trigger preloads.
			var id = packet.id;
			if( id == DataTableMessage.ID.InGame_MissionClear ||
				id == DataTableMessage.ID.Mission_Clear )
			{
				AllowProcessing = false;
			}
		}

		// バディ変更のイベント
		private void _callbackBuddyChangeEvent( BuddyType type )
		{
			// Preloads the new buddy's cut-in data only when idle in Ready with slot data loaded;
			// if no buddy is active it does nothing.
			if( AllowProcessing )
			{
				if( GetState() == State.Ready )
				{
					if( GameManager.isInstancing && SaveDataOrganizer.isInstancing && SaveDataOrganizer.Instance.IsSlotDataLoaded )
					{
						BuddyType activeBuddy = GameManager.Instance.activeBuddy;
						if( activeBuddy != BuddyType.NONE )
						{
							SetupBuddy(activeBuddy).Forget();
						}
					}
				}
			}
		}

		protected void SetState(State state)
		{
			// The state is stored before the trigger runs, so a trigger that calls SetState again,
			// as TriggerPlaySetup and TriggerPlayGuiCutIn can, leaves that later state in place.
			m_state = state;
			switch( m_state )
			{
				case State.Ready:
				{
					TriggerReady();
				} break;
                case State.PlayGuiCutIn:
                {
                    TriggerPlayGuiCutIn();
                } break;
				case State.PlayingGuiCutIn:
				{
					TriggerPlayingGuiCutIn();

				} break;
				case State.PlaySetup:
				{
					TriggerPlaySetup();
				} break;
				case State.PlayingChangeSection:
				{
					TriggerPlayingChangeSection();
				} break;
				case State.PlayingMain:
				{
					// 各演出のtrigger実行
					TriggerPlayingMain();
				}
				break;
				case State.Cancelling:
				{
					TriggerCanceling();
				} break;
				case State.Stopping:
				{
					TriggerStopping();
				} break;
				case State.StoppedChangeSection:
				{
					TriggerStoppedChangeSection();
				} break;
				case State.StoppedFadeIn:
				{
					TriggerStoppedFadeIn();
				} break;
			}
		}

        /// <summary>
        /// Processing is enabled on every call, but setup starts only from None; calling it again
        /// while initialized just re-enables processing.
        /// </summary>
        public void Initialize()
        {
            AllowProcessing = true;
			if( m_state == State.None )
            {
				SetState( State.Initializing );
				cancelProcess.Reset();
                guiCutInProcess.Reset();
				InitDirectorObject().Forget();
			}
        }

		/// <summary>
		/// On success it ends in Initialized with the director and camera deactivated under
		/// CutInRoot; a failed instantiate ends in InitializeFailed and leaves the old root as it
		/// was.
		/// </summary>
		private async UniTaskVoid InitDirectorObject()
		{
			// ノードの設定
			await UniTask.WaitUntil( () => WorldObjects.isInstancing );
			var cutinRoot = WorldObjects.Instance.cutinRoot;
			// The shared cut-in root stays hidden until TriggerPlayingChangeSection shows it for
			// playback.
			cutinRoot.SetActive(false);

			// カメラ/ディレクターの作成
			m_directorObject = await Addressables.InstantiateAsync("SPSKILLCUTIN_PRE_DIRECTOR");

			// 生成失敗チェック
			if( m_directorObject == null )
			{
				SetState( State.InitializeFailed );
				return;
			}

			// 生成成功時の優先入れ換え処理
			if( m_cutInRoot != null )
			{
				m_cutInRoot.SafeDestroy();
			}
			m_cutInRoot = new GameObject("SpSkillCutInRoot");
			m_cutInRoot.transform.SetParent( cutinRoot.transform );
			m_cutInRoot.transform.ResetCoordinateLocal();

			// ゲーム感のコンポーネントを用意
			m_binder = m_directorObject.GetComponent<SpSkillCutInDirectorBinder>();

			// 名前でわかるように変更
			m_directorObject.name = DirectorObjectName;
			m_binder.CameraActor.gameObject.name = CameraObjectName;

			// ２重で遅延させると、リリースに時間がかかるので遅延を軽減
			await UniTask.DelayFrame( 2 );

			// Directorルートを子に
			m_directorObject.transform.SetParent( CutInRoot );
			// The director and camera stay inactive until PlaySetup activates them for a play.
			m_directorObject.SetActive(false);

			// カメラを子に
			m_binder.CameraActor.gameObject.transform.SetParent( CutInRoot );
			m_binder.CameraActor.gameObject.SetActive(false);

			// 希少なケースなので、別で処理をする
			m_directorObject.transform.ResetCoordinateLocal();
			m_binder.CameraActor.transform.ResetCoordinateLocal();

			// 音声リスナーがバッティングするので、生成時に無効にしておく
			m_binder.CameraActor.gameObject.GetComponentInChildren<Camera>(true).gameObject.ExSafeAddComponent<CriAtomListener>().enabled = false;

			SetState( State.Initialized );
		}

		//-----------------------------------------------------------------------

		protected async UniTaskVoid SetupPlayer(DataTableActor.ID createTargetId = DataTableActor.ID.PLAYER00)
		{
			// Only the cut-in data is loaded here; the actor itself is created later by SetupActor
			// in TriggerPlayingGuiCutIn.
			if( m_binder == null )
			{
				return;
			}
			m_binder.ReleasePlayerActor();
			await m_playerDataContainer.SetupCutinData(createTargetId);
		}

		protected async UniTaskVoid SetupBuddy(BuddyType buddyType = BuddyType.NONE)
		{
            // Records the buddy on the UI process even when the binder is missing and the data
            // load is skipped.
            guiCutInProcess.Setup(buddyType);

			if( m_binder == null )
			{
				return;
			}

			m_binder.ReleaseBuddyActor();
			// The container's Setup returns early if this buddy's data is already loaded, so
			// repeated preloads of the same buddy cost nothing.
			var desiredId = buddyType.ToActorID();
			await m_buddyDataContainer.SetupCutinData(desiredId);
		}

		/// <summary>
		/// Returns false while it must wait or cannot play. Only when it returns true are the
		/// actors, the playable and the location applied, so calling it again after a false result
		/// is safe.
		/// </summary>
		private bool PlaySetup()
		{
			// フェード完了確認
			if( Fader.Instance.IsFadeExec() )
			{
				return false;
			}
			// データ処理中は待つ
			if( m_playerDataContainer.IsProcessing ||
				m_buddyDataContainer.IsProcessing )
			{
				return false;
			}
			// データ完了していなければ失敗
			if( !m_playerDataContainer.IsValid() ||
				!m_buddyDataContainer.IsValid() )
			{
				return false;
			}
			// アクターが外されていたら失敗
			// ・カット再生開始時と、データ取得完了時のバディの違い
			if( m_buddyDataContainer.ActorID != m_reqParam.buddyType.ToActorID() )
			{
				return false;
			}

			// アクターを割り当て
			m_binder.SetActors(m_playerDataContainer.actor,m_buddyDataContainer.actor);

			// プレイアブルを割り当て
			int levelindex = (int)m_reqParam.skillLevel;
			m_binder.SetPlayableAsset(m_buddyDataContainer.container.Timelines[levelindex].playableAsset);

			// 依存オブジェクトを起動
			m_binder.BuddyActor.gameObject.SetActive(true);
			m_binder.PlayerActor.gameObject.SetActive(true);
			m_binder.CameraActor.gameObject.SetActive(true);
			m_binder.gameObject.SetActive(true);

			// バインドしたらPlayするように設定変更
			m_binder.Bind();

			// ロケーションの最適化
			SetupPlaybackRootLocation();

			return true;
		}

		/// <summary>
		/// Picks the active registered location nearest to the player (or to the origin when there
		/// is no player) and copies its world transform into CutInRoot's local transform. With no
		/// active location the root is reset.
		/// </summary>
		private void SetupPlaybackRootLocation()
		{
			SpSkillCutInRootLocation[] activelocs = Array.FindAll(
					m_playbackLocations,
					(loc) => { return loc != null ? loc.gameObject.activeSelf : false; }
					);

			// 近いものを探す
			SpSkillCutInRootLocation nearObj = null;
			Vector3 playerpos = WorldObjects.Instance.player ? WorldObjects.Instance.player.transform.position : Vector3.zero;
			float neardist = float.MaxValue;
			foreach( var loc in activelocs )
			{
				float dist = Vector3.SqrMagnitude( loc.gameObject.transform.position - playerpos );
				// Only strictly greater distances are skipped, so of two equally near locations
				// the later one in the array wins.
				if( dist > neardist )
				{
					continue;
				}
				nearObj = loc;
				neardist = dist;
			}
			// 移動
			if( nearObj != null )
			{
				CutInRoot.localRotation = nearObj.gameObject.transform.rotation;
				CutInRoot.localScale    = nearObj.gameObject.transform.localScale;
				CutInRoot.localPosition = nearObj.gameObject.transform.position;
			}
			else
			{
				RealTimeCutIn.Extensions.ResetCoordinateLocal( CutInRoot );
			}
		}

		/// <summary>ワールドオブジェクトを切り替える</summary>
		private void ActivateWorldObjectRoot()
		{
			// 戻す
			WorldObjects.Instance.worldObjectRoot.SetActive( true );
			// Puts each evacuated camera back under its saved parent, then shrinks the array to
			// zero so a second call does nothing.
			for (var i = 0; i < m_evacuatedCameras.Length; i++)
			{
				m_evacuatedCameras[i].Restore();
				m_evacuatedCameras[i] = null;
			}
			Array.Resize(ref m_evacuatedCameras, 0);
		}

		/// <summary> ワールドオブジェクトを切り替える </summary>
		private void InactivateWorldObjectRoot()
		{
            var ins = WorldObjects.Instance.worldObjectRoot;

			// 一番親のオブジェクトを切り替える
			var cameras = ins.GetComponentsInChildren<InGameCamera>();
			// 大きさを確保
			Array.Resize(ref m_evacuatedCameras, cameras.Length);
			// 非アクティブにしたり、親子付けを解除する
			for (var i = 0; i < cameras.Length; i++)
			{
				var camera = cameras[i];
				m_evacuatedCameras[i] = new EvacuationParentData( camera.gameObject, ins.transform.parent );
			}
			// The cameras are no longer children of the world root at this point, so deactivating
			// the root does not deactivate them.
			ins.SetActive(false);
		}

		//-----------------------------------------------------------------------

		private void TriggerReady()
		{
			// バディの読み込みが必要ならば行う
			if( AllowProcessing )
			{
				// Same conditions as the buddy-change callback: on each return to Ready the active
				// buddy's cut-in data is preloaded.
				if( GameManager.isInstancing && SaveDataOrganizer.isInstancing && SaveDataOrganizer.Instance.IsSlotDataLoaded )
				{
					BuddyType activeBuddy = GameManager.Instance.activeBuddy;
					if( activeBuddy != BuddyType.NONE )
					{
						SetupBuddy(activeBuddy).Forget();
					}
				}
			}
		}

        private void TriggerPlayGuiCutIn()
        {
            // Loads the player and buddy cut-in data now, so it is ready by the time the UI cut-in
            // ends.
            guiCutInProcess.Setup( m_reqParam.buddyType );


			// 再生に必要なアクターを即座に読み込んでしまう
			SetupPlayer().Forget();
            SetupBuddy(m_reqParam.buddyType).Forget();

			// 即座に準備完了になっていたら、次の処理へ
            if( guiCutInProcess.IsReady() )
            {
                SetState( State.PlayingGuiCutIn );
            }
        }

		private void TriggerPlayingGuiCutIn()
        {
            // Pauses the game sequence during the UI cut-in; TriggerPlayingChangeSection and
            // TriggerStoppedChangeSection release the pause.
            Rensaren.GameFrame.CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;

            // UI再生開始
            guiCutInProcess.StartCutIn(m_reqParam);

			// 3D演出も再生とわかれば、プレイヤーのリストマイズ反映を開始するように命令
			if( m_reqParam.play3DCutIn )
			{
				// Actor creation starts only when the 3D part will play, and it runs alongside the
				// UI animation.
				var buddyActorId = m_reqParam.buddyType.ToActorID();
				m_playerDataContainer.SetupActor( DataTableActor.ID.PLAYER00 ).Forget();
				m_buddyDataContainer.SetupActor( buddyActorId ).Forget();
			}
        }

		private void TriggerPlaySetup()
		{
			// UI再生打ち切り
			guiCutInProcess.StopCutIn();

			// 戦闘カットイン演出が再生不可であればUI演出のみで終了
			if( !m_reqParam.play3DCutIn )
			{
				// 終了時点の設定を済ませておく
				SetState( State.StoppedChangeSection );
				return;
			}

			// フェードチェック
			{
				Fader.Instance.FillerColor = Color.black;
			}
			// ワールドオブジェクトの切り替え
			{
				InactivateWorldObjectRoot();
			}
			// UI非表示
			{
				guiCutInProcess.SetMainUIVisible( false );
			}

			// 設定を適用
			if( PlaySetup() )
			{
				SetState( State.PlayingChangeSection );
			}
		}

		private void TriggerPlayingChangeSection()
		{
			// セクション変更の有効化
			PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;

			// 保存データに再生済のフラグを立てる
            SaveDataOrganizer.Instance.saveData.cutinPlayedFlags.SetPlayed(m_reqParam.buddyType,m_reqParam.skillLevel);

			TimeKeeper.Instance.isSequencePause = false;

			// カットインのオブジェクトはここで有効化する
			WorldObjects.Instance.cutinRoot.SetActive(true);

			cancelProcess.Reset();

			// カットイン演出の再生開始
			m_binder.GetComponent<SpSkillCutInScreenController>().Play();
		}

		private void TriggerPlayingMain()
		{
			// 再生開始
			m_binder.GetComponent<SpSkillCutInAnimationTracker>().Play();
		}

		private void TriggerCanceling()
		{
			// The fade never lasts longer than what is left of the timeline; for example, 0.1
			// seconds left with a 0.2-second limit gives a 0.1-second fade.
			float fadetime = Mathf.Min( (float)(m_binder.Director.duration - m_binder.Director.time), cancelFadeOutSec );
			Fader.Instance.FadeOutWhiteWithReset(fadetime);
		}

		private void TriggerStopping()
		{
			// 演出関係の停止
			m_binder?.GetComponent<SpSkillCutInAnimationTracker>()?.Stop();
			m_binder?.GetComponent<SpSkillCutInScreenController>()?.Stop();
			cancelProcess.Reset();

			// 3D演出のフェード制御
			if( m_reqParam.play3DCutIn )
			{
				var fader = Fader.Instance;

				var finishcolor = fader.FillerColor;
				// With delayFadeIn the current filler color is kept for one fixed step, and the
				// real fade-in happens later in TriggerStoppedFadeIn; otherwise the alpha fades to
				// zero over finishFadeInSec.
				if( m_reqParam.delayFadeInOnFinish )
				{
					// アプリ側のフェードイン指令と被せることで、フェード完了をずらす
					fader.FadeColor( Time.fixedDeltaTime, finishcolor );
				}
				else
				{
					finishcolor.a = 0.0f;
					fader.FadeColor( finishFadeInSec, finishcolor );
				}
			}
		}

		private void TriggerStoppedChangeSection()
		{
			// This step runs both after 3D playback and directly for UI-only requests, so each
			// undo step here must also work when nothing was set up.
			guiCutInProcess.StopCutIn();

			// チェックオブジェクトたちの停止
			m_binder?.gameObject?.SetActive(false);
			m_binder?.CameraActor?.gameObject.SetActive(false);
			m_binder?.PlayerActor?.gameObject.SetActive(false);
			m_binder?.BuddyActor?.gameObject.SetActive(false);

			// 保留解除
			if( TimeKeeper.Instance.isSequencePause )
			{
				TimeKeeper.Instance.isSequencePause = false;
			}
			// UI再起動
			guiCutInProcess.SetMainUIVisible(true);

			// ワールドオブジェクトを元に戻す
			ActivateWorldObjectRoot();

			// カットインのオブジェクトはここで無効化する
			WorldObjects.Instance.cutinRoot.SetActive(false);

			// カットインのルートの座標を戻す
			CutInRoot.ResetCoordinateLocal();

			// チェック時間を指定
			m_changeSectionCheckTimer.RestartExec();

			// フェードイン完了までプレイヤーの移動をロックする
			MissionSystem.Instance?.SetPlayerMovementLocked( true );
		}

		private void TriggerStoppedFadeIn()
		{
			// ビヘイビアツリーの拘束解除
			MissionSystem.Instance?.SetPlayerMovementLocked( false );
			// The callback runs before the actors are released and is then cleared so it cannot
			// run twice.
			if( m_onFinish != null )
			{
				m_onFinish();
			}
			m_onFinish = null;

			// プレイアブルを開放
			m_binder.ReleasePlayableAsset();

			// アクターを開放
			m_binder.ReleasePlayerActor();
			m_binder.ReleaseBuddyActor();

			// プレイアブルの読み込みを解除したので、アクターを開放
			m_playerDataContainer.RemoveActor();
			// プレイアブルの読み込みを解除したので、アクターを開放
			m_buddyDataContainer.RemoveActor();

			// フェードチェック
			// アプリケーション側のフェードをトリガーする場合は、この演出内でのフェードインは無し。
			if( m_reqParam.play3DCutIn &&
				m_reqParam.delayFadeInOnFinish )
			{
				var color = Fader.Instance.FillerColor;
				color.a = 0.0f;

				// アプリ側の指令の遅延を開けているので、演出側でカバーする
				float duration = Time.fixedDeltaTime * 10;
				Fader.Instance.FadeColor( duration, color );
			}

			// セクション切り替えの開放
			PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
		}

		//-----------------------------------------------------------------------

		private SpecialSkillLevel GetPlaySkillLevelByOption(BuddyType buddyType,SpecialSkillLevel reqSkillLevel)
		{
			// Without save data the default option leaves the requested level unchanged.
			OptionsData.BattleCutInToPlayForBuddy requested = OptionsData.BattleCutInToPlayForBuddy.FixedMaxLevel;
			if( SaveDataOrganizer.isInstancing )
			{
				requested = SaveDataOrganizer.Instance.saveData.optionsData.GetBattleCutInToPlayForBuddy( buddyType );
			}

			// オールランダムなら適当な値を返す
			if( requested == OptionsData.BattleCutInToPlayForBuddy.Random )
			{
				// The int overload of Random.Range excludes its maximum, so a requested level with
				// value 2 gives 0, 1 or 2, each equally likely.
				reqSkillLevel = (SpecialSkillLevel)UnityEngine.Random.Range( 0, (int)reqSkillLevel + 1 );
			}
			return reqSkillLevel;
		}

		//-----------------------------------------------------------------------

		// プレイフラグ取得
		private bool IsPlayedCutIn(BuddyType buddyType, SpecialSkillLevel level)
		{
			// Without save data every cut-in counts as unseen, which forces 3D playback in Play.
			if( !SaveDataOrganizer.isInstancing )
			{
				return false;
			}

			return SaveDataOrganizer.Instance.saveData.cutinPlayedFlags.IsPlayed(buddyType,level);
        }

		private bool IsPlay3DCutInByOption( bool reqPlay3DCutIn )
		{
			// オプションの反映を行う
			if( SaveDataOrganizer.isInstancing )
			{
				// When save data exists, the option setting is used and the argument is ignored.
				return SaveDataOrganizer.Instance.saveData.optionsData.IsPlayBattleCutInOn;
			}

			return reqPlay3DCutIn;
		}

		//-----------------------------------------------------------------------

		public void Play(BuddyType buddyType,SpecialSkillLevel skillLevel,Action _onFinish = null,bool play3DCutIn = true,bool delayFadeIn = true)
		{
			// Requests outside Ready are dropped, and their callback is never stored.
			if(m_state != State.Ready)
			{
				return;
			}
			bool specialFlag = IsPlayedCutIn(buddyType,skillLevel);

			m_reqParam.Init();
			m_reqParam.buddyType = buddyType;
			// A cut-in seen before may have its level changed by the options; an unseen one always
			// plays at the requested level with the 3D part forced on.
			m_reqParam.skillLevel = specialFlag ? GetPlaySkillLevelByOption(buddyType,skillLevel) : skillLevel;
			m_reqParam.play3DCutIn = IsPlay3DCutInByOption( play3DCutIn ) || !specialFlag;	// 特別カットインを見ていない場合はオプション無視
			m_onFinish = _onFinish;
			m_reqParam.delayFadeInOnFinish = delayFadeIn;

			// With processing disabled, the parameters and the callback are still stored, but the
			// state stays Ready and nothing plays.
			if( AllowProcessing )
			{
				SetState( State.PlayGuiCutIn );
			}
		}

        public void Stop()
		{
			// Only the running 3D timeline can be cancelled; calls in any other state are ignored.
			if (m_state == State.PlayingMain)
			{
				SetState(State.Cancelling);
			}
		}

		//-----------------------------------------------------------------------

		public State GetState()
		{
			return m_state;
		}

		public bool IsPlaying()
		{
			return GetState() == State.PlayingMain;
		}

		//-----------------------------------------------------------------------

		public bool AllowProcessing
		{
			get
			{
				return m_allowProcessing;
			}
			set
			{
				// The listener is added or removed only when the value actually changes, so
				// setting the same value twice never registers it twice.
				if( m_allowProcessing != value )
				{
					// バディ変更イベントへの登録
					if( GameManager.isInstancing )
					{
						if( value )
						{
							GameManager.Instance.ActiveBuddyChangedEvent.AddListener( _callbackBuddyChangeEvent );
						}
						else
						{
							GameManager.Instance.ActiveBuddyChangedEvent.RemoveListener( _callbackBuddyChangeEvent );
						}
					}
				}
				m_allowProcessing = value;
			}
		}

		//-----------------------------------------------------------------------

		public int RegistRootLocation(SpSkillCutInRootLocation location)
		{
			int findIndex = Array.FindIndex(
					m_playbackLocations,
					(v) => { return v == null; }
					);

			if( findIndex < 0 )
			{
				findIndex = m_playbackLocations.Length;
				int length = m_playbackLocations.Length + 10;
				Array.Resize( ref m_playbackLocations, length );
			}
			m_playbackLocations[findIndex] = location;

			return findIndex;
		}

		public void UnregisterRootLocation(SpSkillCutInRootLocation location)
		{
			int findIndex = Array.FindIndex(
					m_playbackLocations,
					(v) => { return v == location; }
					);

			if( findIndex < 0 )
			{
				return;
			}

			m_playbackLocations[findIndex] = null;
		}

		//-----------------------------------------------------------------------

		public void SetUIController( UXBLoyaltySkillCutInController _uiController )
        {
            // A null controller is logged and ignored, so the previous controller stays set; use
            // ClearUIController to unset it.
            if( null == _uiController )
            {
                Debug.LogError( "_uiController is null!" );
                return;
            }

            this.m_uiController = _uiController;
        }

        public void ClearUIController()
        {
            this.m_uiController = null;
        }

        //-----------------------------------------------------------------------

        private struct PlayRequestParam
		{
			/// <summary>
			/// Resets to the defaults: no buddy, level LV01, 3D playback on and delayed fade-in on.
			/// </summary>
			public void Init()
			{
				buddyType = BuddyType.NONE;
				skillLevel = SpecialSkillLevel.LV01;
				play3DCutIn = true;
				delayFadeInOnFinish = true;
			}

			public BuddyType buddyType;
			public SpecialSkillLevel skillLevel;
			public bool play3DCutIn;
			public bool delayFadeInOnFinish;
		}

        /// <summary>
        /// Wraps the UI controller stored on the manager instance. isPlaying is true from
        /// StartCutIn until the UI reports completion or the process is reset.
        /// </summary>
        private class GUICutInProcess
        {
            public BuddyType lastBuddyType { get; private set; } = BuddyType.NONE;

            private bool isPlaying = false;

            public void Reset()
            {
                lastBuddyType = BuddyType.NONE;
                isPlaying = false;
            }

            public void Setup( BuddyType buddyType )
            {
                // lastBuddyType ends up equal to the argument in every case.
                if( lastBuddyType != buddyType )
                {
	                lastBuddyType = buddyType;
				}
            }

            public bool IsReady()
            {
				// カットインUI準備済み（初期値で表示済み状態）
				var uiController = Rensaren.GameFrame.CartridgeBase<SpSkillCutInManager>.Instance.m_uiController;
				return null != uiController && uiController.IsCreated;
            }

            public void StartCutIn(PlayRequestParam requestParam)
            {
                isPlaying = true;
                lastBuddyType = requestParam.buddyType;

                // The completion callback clears isPlaying and moves the manager to PlaySetup
                // directly, without waiting for the next update.
                Rensaren.GameFrame.CartridgeBase<SpSkillCutInManager>.Instance.m_uiController.RequestPlay(
                    requestParam.buddyType,
                    requestParam.skillLevel,
                    requestParam.play3DCutIn,
                    () =>
                    {
                        // UI演出の再生完了

                        // 再生待機状態へ
                        isPlaying = false;
						Rensaren.GameFrame.CartridgeBase<SpSkillCutInManager>.Instance.SetState( State.PlaySetup );
                    }
                    );
                return;
            }

            public bool IsProcessing()
            {
                return isPlaying;
            }

            public void StopCutIn()
            {
                Reset();
            }

			public void SetMainUIVisible( bool b )
			{
                // Does nothing while no UI controller is set.
                if( Rensaren.GameFrame.CartridgeBase<SpSkillCutInManager>.Instance.m_uiController != null )
                {
                    Rensaren.GameFrame.CartridgeBase<SpSkillCutInManager>.Instance.m_uiController.IsMainUIVisible = b;
                }
			}
        }

        //---

        private class CancelProcess
        {
            private const float dispSec = 3.0f;
            private float timer = dispSec;

            private bool isAllowCancelButton = false;

            public void Reset()
            {
                TerminateDisplayGUI();
            }
            
			private void StartDisplayGUI()
            {
                isAllowCancelButton = true;

                timer = dispSec;
            }

            private void TerminateDisplayGUI()
            {
                isAllowCancelButton = false;

                timer = 0.0f;
            }

            public bool UpdateCancelButtonTrigger(ref PlayRequestParam param, float deltaTime,GFCInput.ButtonType cancelButton)
            {
                if( isAllowCancelButton )
                {
                    // The window closes once the remaining time reaches zero; the next press of
                    // any button opens it again.
                    timer -= deltaTime;
                    if(timer > 0.0f)
                    {
                        if( GFCInput.Instance.ButtonDown(cancelButton) )
                        {
                            TerminateDisplayGUI();
                            return true;
                        }
                    }
                    else
                    {
                        TerminateDisplayGUI();
                    }
                }
                else
                {
					// The press that opens the window does not itself cancel, even if it was the
					// cancel button.
					if( GFCInput.Instance.AnyButtonDown() )
                    {
						StartDisplayGUI();
                    }
                }
                return false;
            }
        }

		private class EvacuationParentData
		{
			/// <summary>
			/// Saves the object's current parent before moving it, so Restore can put it back.
			/// </summary>
			public EvacuationParentData(GameObject _o,Transform newparent)
			{
				o = _o;
				parent = _o.transform.parent;
				_o.transform.SetParent( newparent );
			}

			public void Restore()
			{
				o.transform.SetParent(parent);
			}

            public GameObject o;
            public Transform parent;
            
        }

		private enum SetupState
		{
			None,
			Processing,
			Ready,
		}

		/// <summary>
		/// Holds one character's cut-in data and actor. It counts as valid only when both loads are
		/// Ready for the same actor id.
		/// </summary>
		private class CharacterDataContainer
		{
			public CharacterDataContainer()
			{
				Init();
			}
			public void Init()
			{
				Release();
			}
			public void Release()
			{
				actorContainer.Init();
				cutInDataContainer.Init();
			}

			public async UniTask SetupCutinData(DataTableActor.ID actorId)
			{
				await cutInDataContainer.Setup(actorId);
			}
			/// <summary>
			/// The data load is started without being awaited so it runs while the actor is
			/// created; this method then polls for the data before applying its animators.
			/// </summary>
			public async UniTask SetupActor(DataTableActor.ID actorId)
			{
				// データの読み込み開始
				// データ取得に時間がかかっていることがあるので、非同期で実行する
				cutInDataContainer.Setup(actorId).Forget();


				await actorContainer.Setup(actorId);


				// コンテナデータを読み込んでないと、Playableが不足しているため、
				// その場合はデータ読み込みを待つように実行
				while( cutInDataContainer.IsProcessing )
				{
					await UniTask.DelayFrame(1);
				}
				// データ読み込み完了しているか
				if( !cutInDataContainer.IsValid )
				{
					return;
				}
				actorContainer.FinishingSetup( cutInDataContainer.container );
			}
			public void RemoveActor()
			{
				actorContainer.Init();
			}

			public bool IsProcessing
			{
				get
				{
					return cutInDataContainer.IsProcessing || actorContainer.IsProcessing;
				}
			}
			public DataTableActor.ID ActorID
			{
				get
				{
					// Returns NONE unless both parts are Ready and loaded for the same id;
					// PlaySetup uses this to detect a buddy change.
					if( !IsProcessing &&
						cutInDataContainer.IsValid &&
						actorContainer.IsValid &&
						cutInDataContainer.ActorID == actorContainer.ActorID )
					{
						return actorContainer.ActorID;
					}
					return DataTableActor.ID.NONE;
				}
			}

			public Actor actor
			{
				get
				{
					return actorContainer.actor;
				}
			}
			public SpSkillCutInDataContainer container
			{
				get
				{
					return cutInDataContainer.container;
				}
			}
			public bool IsValid()
			{
				return actorContainer.IsValid &&
					cutInDataContainer.IsValid &&
					actorContainer.ActorID == cutInDataContainer.ActorID;
			}

			private class CutInDataContainer : ContainerBase
			{
				public SpSkillCutInDataContainer container = null;

				AsyncOperationHandle<GameObject> handlePrefab;
				protected override void _releaseInternal()
				{
					container = null;
					if( handlePrefab.IsValid() )
					{
						Addressables.Release(handlePrefab);
					}
				}
				protected override async UniTask<bool> _setupInternal(DataTableActor.ID actorId)
				{
					DataTableSpSkillCutIn.ID desiredId;
					// Buddy A, B and C map to their own table entries; any other actor id,
					// including the player, uses the C entry.
					switch( actorId )
					{
						case DataTableActor.ID.BUDDY_A:
						{
							desiredId = DataTableSpSkillCutIn.ID.SPSKILLCUTIN_A;
						} break;
						case DataTableActor.ID.BUDDY_B:
						{
							desiredId = DataTableSpSkillCutIn.ID.SPSKILLCUTIN_B;
						} break;
						case DataTableActor.ID.BUDDY_C:
						{
							desiredId = DataTableSpSkillCutIn.ID.SPSKILLCUTIN_C;
						} break;
						default:
						{
							desiredId = DataTableSpSkillCutIn.ID.SPSKILLCUTIN_C;
						} break;
					}
					var dataPack = DataTable.Instance.GetTable<DataTableSpSkillCutIn>().Data(desiredId);

					// Loads the prefab from the table's address and waits for the handle. A failed
					// status makes Setup reset the container to None.
					handlePrefab = Addressables.LoadAssetAsync<GameObject>(dataPack.dataContainerAddress);
					await UniTask.WaitUntil( () => handlePrefab.IsDone );
					if (handlePrefab.Status == AsyncOperationStatus.Failed)
					{
						return false;
					}
					container = handlePrefab.Result.GetComponent<SpSkillCutInDataContainer>();
					return true;
				}
			}
			private class ActorContainer : ContainerBase
			{
				public Actor actor = null;

				protected override void _releaseInternal()
				{
					// Removes the lip-sync child before the actor is removed or destroyed.
					RemoveLipSyncController(actor);

					// アクターを消去
					if( actor != null )
					{
						actor.animator.runtimeAnimatorController = null;
						actor.animatorSub.runtimeAnimatorController = null;

						// Actors are removed through ActorManager when it exists; otherwise the
						// GameObject is destroyed.
						if( ActorManager.isInstancing )
						{
							ActorManager.Instance.RemoveActor(actor);
						}
						else
						{
							UnityEngine.Object.Destroy(actor.gameObject);
						}
					}
					actor = null;
				}
				protected override bool _isAlreadySetupInternal(DataTableActor.ID actorId)
				{
					// カットインテーブルが作り直されている前提なので、常にfalseを返して無効にしておく
					return false;
				}
				protected override async UniTask<bool> _setupInternal(DataTableActor.ID actorId)
				{
					Actor newactor = await ActorManager.Instance.CreateActor(actorId,true,true);
					actor = newactor;

					// Waits until the actor's playback has turned itself on, then switches it and
					// the object off again.
					await UniTask.WaitUntil( ()=>
					{
						return actor.actPlayback.enabled;
					});

					// プレイバックと表示を無効にしておく
					// フラグで制御しているので、遷移時に実行処理が走ってしまうため
					actor.actPlayback.enabled = false;
					actor.gameObject.SetActive(false);

					// リップシンク機構の追加
					await AddLipSyncController( actor );

					return true;
				}

				public void FinishingSetup(SpSkillCutInDataContainer container)
				{
					// Does nothing unless the actor finished setup, so a failed actor load leaves
					// nothing attached.
					if( !IsValid )
					{
						return;
					}
					actor.animator.runtimeAnimatorController = container.AnimatorController;
					actor.animatorSub.runtimeAnimatorController = container.AnimatorControllerSub;
					// The actor is placed under CutInRoot, so it moves with the playback location
					// chosen in SetupPlaybackRootLocation.
					actor.gameObject.transform.SetParent( SpSkillCutInManager.Instance.CutInRoot );
					actor.gameObject.transform.ResetCoordinateLocal();
				}

				private async UniTask AddLipSyncController( Actor actor )
				{
					if( actor != null )
					{
						var controllerObj = new GameObject("LipSyncController");
						var controller = controllerObj.AddComponent<LipSyncController>();
						controller.CharacterSecondaryAnimation = actor.secondaryAnimation as SecondaryAnimation_char;
						controller.Create();

						// Polls once per frame until the controller reports it is created, and
						// only then parents it under the actor.
						while( !controller.IsCreated )
						{
							await UniTask.DelayFrame(1);
						}
						controllerObj.transform.SetParent(actor.transform);
                   }
				}

                private void RemoveLipSyncController(Actor actor)
				{
					if( actor != null )
					{
						// Also searches inactive children, because the actor is kept inactive
						// after setup.
						var controller = actor.transform.GetComponentInChildren<LipSyncController>(true);
						controller.Dispose();
						ComponentExtensions.SafeDestroy(controller.gameObject);
					}
				}
			}

			private CutInDataContainer cutInDataContainer = new CutInDataContainer();
			private ActorContainer actorContainer = new ActorContainer();

			/// <summary>
			/// Tracks one load with a None, Processing and Ready state. Init always releases first,
			/// so a repeated or failed setup leaves nothing behind from the previous load.
			/// </summary>
			public class ContainerBase
			{
				public DataTableActor.ID ActorID
				{
					get
					{
						return m_actorId;
					}
				}
				public bool IsProcessing
				{
					get
					{
						return m_state == SetupState.Processing;
					}
				}
				public bool IsValid
				{
					get
					{
						return m_state == SetupState.Ready;
					}
				}

				public ContainerBase()
				{
					Init();
				}
				public virtual void Init()
				{
					_releaseInternal();
					m_state = SetupState.None;
				}
				protected void SetState(SetupState newstate)
				{
					m_state = newstate;
				}
				/// <summary>
				/// Returns at once if this id is already Ready. Otherwise it waits for any running
				/// load, checks again, releases, then loads; on failure it goes back to None.
				/// </summary>
				public async UniTask Setup( DataTableActor.ID actorId )
				{
					if( _isAlreadySetupInternal(actorId) )
					{
						return;
					}

					// 実施中なら落ち着くまで待つ
					while( IsProcessing )
					{
						await UniTask.DelayFrame(1);
					}

					// 全くの別キャラならやり直す
					if( _isAlreadySetupInternal(actorId) )
					{
						return;
					}
					Init();

					// 処理状態へ
					SetState( SetupState.Processing );
					if( await _setupInternal( actorId ) )
					{
						// The id is stored only on success, so after a failure ActorID keeps NONE
						// from the reset.
						m_actorId = actorId;
						SetState( SetupState.Ready );
					}
					else
					{
						Init();
					}
				}

				protected DataTableActor.ID m_actorId = DataTableActor.ID.NONE;
				protected SetupState m_state = SetupState.None;

				protected virtual void _releaseInternal() {}
				protected virtual bool _isAlreadySetupInternal(DataTableActor.ID actorId)
				{
					return IsValid && ActorID == actorId;
				}
				/// <summary>
				/// The base version reports failure, so a container that does not override it
				/// always ends in None.
				/// </summary>
				protected virtual async UniTask<bool> _setupInternal( DataTableActor.ID actorId )
				{
					await UniTask.WaitWhile( ()=> { return false; } );
					return false;
				}
			}
		}

		// カットイン実装でのみ利用する値
		public enum TargetActorType
		{
			CAMERA = 0,
			PLAYER = 1,
			BUDDY = 2,
			NONE = 3,
		}
	}
}
