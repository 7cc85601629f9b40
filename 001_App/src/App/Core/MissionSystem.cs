/*
 * Runs one mission from start to teardown. It loads the stage, section and layout scenes, spawns
 * the positioned actors, plays the opening, clear and game-over sequences, and removes everything
 * again. GotoMission or GotoMissionIndex fades to the in-game chapter scene; MissionInitialize
 * then builds the mission and starts the opening, after which Update ticks the mission script and
 * talk system each frame while isUpdate is set. Messages arriving in ent and in the section
 * receiver drive pause, falls, death, treasure, tutorials, audio snapshots and mission clear. Many
 * are also recorded in m_reloadInfo, so that a respawn, revive or retry can call _MissionReload,
 * which strips actors and layout data and runs MissionInitialize again with isReload set. The
 * async sequences share the state field and the isUpdate, isUpdateScript, isPause, isReloading and
 * isRealtimeCutin flags, and they switch the TimeKeeper pause flags and mission input bindings
 * around every blocking UI step.
 */
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using System;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UniRx;
using App;
using App.ActorCartridge;
using App.AIEnemy;

namespace App.Core
{
    /// <summary>
    /// Singleton cartridge reached through CartridgeBase&lt;MissionSystem&gt;.Instance; the static
    /// actor-removal callback at the bottom relies on that instance being this object, so only one
    /// mission system may exist.
    /// </summary>
    public class MissionSystem : CartridgeBase<MissionSystem>
    {
        /// <summary>
        /// Requested state set from outside. Update copies any value other than MISSION into state
        /// and resets the request to MISSION, so MISSION itself cannot be requested this way, and a
        /// request is applied only on a frame where the mission is updating and not paused.
        /// </summary>
        public MISSION_STATE state_req
        {
            get; set;
        }

        /// <summary>
        /// Phases of a mission. LOADING makes ent drop most messages, START covers the opening
        /// sequence, and WIN is turned into the clear sequence by Update. LOSE covers the game-over
        /// wait, and RESULT and RESULT_AFTER mark the result screen, during which death, treasure
        /// and tutorial messages are ignored.
        /// </summary>
        public enum MISSION_STATE
        {
            MISSION,
            LOADING,
            EVENT,
            START,
            WIN,
            LOSE,
            RESULT,
            RESULT_AFTER,
        }

        /// <summary>
        /// Target mission and difficulty written by GotoMission or GotoMissionIndex;
        /// MissionInitialize assigns it to missionInfo and reads the mission table row from its Id.
        /// </summary>
        private MissionRequest missionRequest = new MissionRequest();
        /// <summary>
        /// Holds the current mission table row, refreshed by MissionInitialize; every
        /// difficulty-dependent lookup in this class reads its per-difficulty fields.
        /// </summary>
        private MissionData missionData = new MissionData();
        private MissionRequest missionInfo;

        /// <summary>
        /// Current phase, written both by the async sequences and by Update when it applies
        /// state_req or reacts to WIN.
        /// </summary>
        private MISSION_STATE state;
        private float timer;

        /// <summary>
        /// Fetched lazily by Update on its first updating frame.
        /// </summary>
        private GFCInput input;
        /// <summary>
        /// Set when a game over plays and reset only by a fresh, non-reload initialization, so
        /// retries keep it; it selects the failure entry state when the player leaves for chapter
        /// home.
        /// </summary>
        private bool hasExperiencedGameOver;

        /// <summary>
        /// Every BattleStage created by a fresh initialization; a reload unloads the layout scene
        /// of each entry, and _RemoveActor clears the list.
        /// </summary>
        private List<BattleStage> stage = new List<BattleStage>();
        private Dictionary<string, GameObject> resourceActor = new Dictionary<string, GameObject>();
        /// <summary>
        /// Actors created through CreateActor. Entries leave through callbackFromActorManager when
        /// the actor manager removes them, and a reload prunes or clears the list to match the
        /// object types it removed. FindActor searches it by unique ID.
        /// </summary>
        List<Actor> instanceActor = new List<Actor>();

        /// <summary>
        /// Set by _MissionReload just before MissionInitialize, which copies it into a local and
        /// into isReloading and then clears it at once.
        /// </summary>
        private bool isReload = false;
        /// <summary>
        /// Cleared when a transition starts and set when MissionInitialize finishes.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Main gate for Update. While false, mission time stops and only the script and talk
        /// system may run, and only when isUpdateScript is set. Each blocking sequence clears it
        /// and sets it again when the player may act.
        /// </summary>
        private bool isUpdate = false;
        /// <summary>
        /// Lets Update keep ticking the mission script and talk system while isUpdate is false; the
        /// WIN branch of Update sets it, and the clear sequence and reload clear it.
        /// </summary>
        private bool isUpdateScript = false;
        /// <summary>
        /// Set by the pause message; Update returns before advancing time while it is true.
        /// </summary>
        private bool isPause = false;
        /// <summary>
        /// True while the section receiver is switching stage sections; initialization and reload
        /// steps wait until it clears.
        /// </summary>
        private bool isChangeSection = false;
        /// <summary>
        /// True from the start of a reload's MissionInitialize until near its end. Registration
        /// calls from layout content are ignored during that window, and it makes the
        /// initialization skip the opening sequence.
        /// </summary>
        private bool isReloading = false;
        
        /// <summary>
        /// Default mission BGM. NONE means nothing is started on load or by PlayDefaultBGM.
        /// </summary>
        private DataTableBGM.ID bgmId = DataTableBGM.ID.NONE;

        [NonSerialized]
        public bool UpdateAI = true;

        /// <summary>
        /// Collects sound-effect sheet IDs without duplicates, requests them in one batch, and
        /// unloads the ones reported as loaded when cleared. CreateInitSetActor adds sheets for
        /// boss actors, MissionInitialize adds fixed voice sheets and loads outside reloads, and
        /// MissionRemove clears.
        /// </summary>
        class SESheetsManagaer
        {
            /// <summary>
            /// Initial capacity of 16; the list grows past it as needed.
            /// </summary>
            List<DataTableSESheet.ID> sheetsList = new List<DataTableSESheet.ID>(16);

            public void Add( DataTableSESheet.ID id )
            {
                // The Contains check makes Add idempotent, so repeated calls across reloads keep
                // one entry per sheet.
                if(sheetsList.Contains(id) == false ) sheetsList.Add(id);
            }

            public void Load()
            {
                // Sends the whole list on every call, including sheets that were already requested
                // earlier.
                DataTableSESheet.ID[] ids = sheetsList.ToArray();
                SoundPlayerGF.Instance.RequestLoadSESheets( ids );
            }

            public void Clear()
            {
                foreach( var id in sheetsList )
                {
                    // Only sheets reported as loaded are unloaded; every ID is dropped from the
                    // list either way.
                    if( SoundPlayerGF.Instance.AreSESheetsLoaded( id ) )
                    {
                        SoundPlayerGF.Instance.RequestUnloadSESheets( id );
                    }
                }
                sheetsList.Clear();
            }
        }

            private MissionSystem.SESheetsManagaer  seSheets = new MissionSystem.SESheetsManagaer();

            /// <summary>
            /// Floor of the extra-life counter. The setter clamps to it and HasExtraLives compares
            /// against it.
            /// </summary>
            const int c_minExtraLifeCount = 0;
            /// <summary>
            /// Remaining revives before a death becomes a game over; read and written only through
            /// ExtraLifeCount.
            /// </summary>
            int m_extraLifeCount = 0;
            /// <summary>
            /// Reset to false on a fresh start; a full reload sets it to whether that reload is a
            /// revive, and respawns leave it unchanged.
            /// </summary>
            bool hasRevivedDuringMission = false;

            /// <summary>
            /// Talk system ticked by Update and force-ended on every reload and on removal.
            /// </summary>
            private MissionTalkSystem mts = new MissionTalkSystem();

            /// <summary>
            /// Raised by the MissionRestTime setter only when the whole-second value changes.
            /// </summary>
            CommonEvents.IntChangedEvent m_missionRestTimeSecondsChangedEvent
                = new CommonEvents.IntChangedEvent();

            // 初期値
            public const int InitialMissionRestTimeSecs = 0;
            /// <summary>
            /// Cap for the elapsed mission time: 5999 seconds is 99 minutes 59 seconds.
            /// </summary>
            public const int MaxMissionRestTimeSecs = 5999;

            /// <summary>
            /// Accumulated by Update from frame deltas. It is reset to 0 on a fresh start and on a
            /// full reload, and kept across a respawn.
            /// </summary>
            float missionRestTime;      // ミッションの経過時間

            /// <summary>
            /// Last whole-second value published, so the change event fires at most once per
            /// second.
            /// </summary>
            int missionRestTimeAsSeconds;       // UI表示用

            /// <summary>
            /// Current stage. It is null before the first initialization and after MissionRemove,
            /// and in that state ent, the section receiver and Update do nothing.
            /// </summary>
            private BattleStage curStage;
            /// <summary>
            /// Default audio snapshot set by SetDefaultSnapshot; it is restored when the player
            /// leaves every snapshot zone and applied on fresh starts and full retries.
            /// </summary>
            private StageDSPSnapshot dspSnapshot;
            /// <summary>
            /// Number of snapshot zones the player is inside; IN messages raise it and OUT messages
            /// lower it.
            /// </summary>
            private int dspSnapshotCounter;

            /// <summary>
            /// Persistent root marked DontDestroyOnLoad that takes ownership of the layout scene's
            /// root objects, so they outlive the layout scene's unload. A reload destroys its
            /// RawData children, and removal destroys the root itself.
            /// </summary>
            GameObject m_layoutSceneObject;
            /// <summary>
            /// Delayed mission-clear task; the clear handler starts a new one only when none is
            /// running.
            /// </summary>
            CancellableTask m_missionCompleteDelayTask;

            /// <summary>
            /// Snapshot of a received message's ID and integer argument that can be sent again
            /// later to rebuild stage state after a respawn or revive. Only argInt is kept, so
            /// vector and reference arguments are not replayed.
            /// </summary>
            private class MessageData
            {
                public MessageData() { }
                public MessageData(GameManagerMessage.Packet packet)
                {
                    messageID = packet.id;
                    guid = packet.argInt;
                }

                public void SendMessage()
                {
                    // Rebuilds a packet from the two stored values and sends it through the game
                    // manager, reaching every subscriber as a new message.
                    CartridgeBase<GameManager>.Instance.
                    Send(new GameManagerMessage.Packet(messageID, guid));
                }

                public override string ToString()
                {
                    return $"Message [{messageID}] GUID[{guid}]";
                }

                DataTableMessage.ID messageID = DataTableMessage.ID.NONE;
                int guid = 0;
            }

            /// <summary>
            /// Describes the next reload: whether it is a respawn or a recovery, where to place the
            /// player, which world-object types a respawn removes and recreates, and the messages
            /// to replay afterwards.
            /// </summary>
            private class ReloadInfo
            {
                public ReloadInfo() 
                {
                    // By default a respawn recreates player spawn points and gimmicks but leaves
                    // enemies and the player in place, because ENEMY and PLAYER are not in the
                    // list.
                    deleteWorldObjectID.Add(DataTableWorldObject.ID.PLAYER_SPAWN);
                    deleteWorldObjectID.Add(DataTableWorldObject.ID.GIMMICK);
                }
            
                /// <summary>
                /// Messages replayed on a respawn so recreated gimmicks, rooms and switches reach
                /// their recorded state; a full retry clears it.
                /// </summary>
                public List<MessageData> messageRespawn = new List<MessageData>();
                /// <summary>
                /// Messages replayed on a revive; each one replayed is also appended to
                /// messageRespawn so later respawns replay it too.
                /// </summary>
                public List<MessageData> messageRevive = new List<MessageData>();

                public List<DataTableWorldObject.ID> deleteWorldObjectID = new List<DataTableWorldObject.ID>();
                /// <summary>
                /// True for a fall respawn or a warp; the reload then removes and recreates only
                /// the listed object types.
                /// </summary>
                public bool isRespawn;
                /// <summary>
                /// True when the player is restored at a revive point; together with isRespawn it
                /// selects the reload path in MissionInitialize.
                /// </summary>
                public bool isRecovery;
                public Vector3 position;        // 配置情報
                public Quaternion rotation;     // 配置情報

                /// <summary>
                /// Holds state backed up at a continue point by BackupMissionReviveInfo and
                /// restored by pop on a revive.
                /// </summary>
                public StageReviveInfo m_reviveInfo = new StageReviveInfo();
                /// <summary>
                /// These four properties test the type list; each drives both actor removal in
                /// _MissionReload and recreation in CreateInitSetActor, so the two stay in step.
                /// </summary>
                public bool IsPlayerSpawn => deleteWorldObjectID.Contains(DataTableWorldObject.ID.PLAYER_SPAWN);
                public bool IsGimmickReload => deleteWorldObjectID.Contains(DataTableWorldObject.ID.GIMMICK);
                public bool IsEnemyReload => deleteWorldObjectID.Contains(DataTableWorldObject.ID.ENEMY);
                public bool IsPlayerReload => deleteWorldObjectID.Contains(DataTableWorldObject.ID.PLAYER);
            } ;
            [NonSerialized]
            private ReloadInfo m_reloadInfo = new ReloadInfo();

            // -------------------------------------------------

            public override void Entry(GameFrame gameFrame)
            {
                // Subscribes Update to the frame loop, marks the cartridge ready, publishes this
                // object as Mission.mission, and starts receiving game manager messages through
                // ent.
                gameFrame.entryPoints.onUpdate.Subscribe(dt => Update(dt));
                SetReady();

                Mission.mission = this;
                GameManager.Instance.Reciver().Subscribe(ent);     // 受信
            }

            public override void Remove()
            {
                // Removing the cartridge only stops a pending mission-clear delay.
                CancelMissionCompleteDelayTask();
            }

            private void CancelMissionCompleteDelayTask()
            {
                // Stops and disposes the pending task and nulls the field, so the clear handler
                // can start a new one.
                if (m_missionCompleteDelayTask != null)
                {
                    m_missionCompleteDelayTask.StopExec();
                    m_missionCompleteDelayTask.Dispose();
                    m_missionCompleteDelayTask = null;
                }
            }

            /// <summary>
            /// ミッションを中断してチャプターホームへ戻る
            /// </summary>
            private void BreakSceneProgressSequenceAndReturnToChapterHome()
            {
                // Leaves the mission: breaks the scene progress sequence, and inside the
                // loading-screen callback stops BGM, picks the chapter-home entry state and
                // requests the ChapterHome scene. The failure entry state is chosen when any game
                // over happened in this mission, retries included. isUpdate is cleared at once so
                // Update stops before the load finishes.
                GameManager.Instance.BreakSceneProgressSequence();

                PersistentUIControllerGF.ObjectInstance.StartEnterLoadingSequence
                (
                    () => {
                        PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;
                        SoundPlayerGF.Instance.StopAllBGM();
                        ChapterHome.EntryState = hasExperiencedGameOver
                            ? ChapterHome.EntryStateId.ReturnFromMissionFailure
                            : ChapterHome.EntryStateId.Default;
                        CartridgeBase<SceneOrganizer>.Instance.RequestChapterSceneFromName("ChapterHome");
                    }
                );
                isUpdate = false;
            }

            /// <summary>
            /// Main message handler. It does nothing before a stage exists and, while loading, lets
            /// only DSP snapshot messages through. It handles pause, falls, death, treasure boxes,
            /// tutorials, snapshots and mission clear itself; every other message may be recorded
            /// for replay and is then passed to the stage script.
            /// </summary>
            void ent(GameManagerMessage.Packet packet)  // 受信
            {
                // 処理なし
                if(curStage == null)
                {
                    return;
                }

                // ロード中処理できないやつ
                if (state == MISSION_STATE.LOADING)
                {
                    // During LOADING every message except the snapshot message is dropped here, so
                    // such messages are neither recorded for replay nor forwarded to the script.
                    bool bValid = false;

                    // DSPSnapshot更新はGimmickDataやTreasureBoxが動作に使うのでブロードキャスト
                    if (packet.id == DataTableMessage.ID.InGameEvent_DSPSnapshot)
                    {
                        bValid = true;
                    }

                    if (bValid == false)
                    {
                        return;
                    }
                }

                switch (packet.id)
                {
                    // Pause is ignored while the mission is not updating. An argInt of 0 clears
                    // isPause; any other value sets it, disables mission input, shows the screen
                    // border and opens the pause menu, whose callback resumes, retires to chapter
                    // home, or retries.
                    case DataTableMessage.ID.System_Pause:
                        if (isUpdate == false)
                        {
                            break;
                        }

                        if (packet.argInt == 0)
                        {
                            isPause = false;
                        }
                        else
                        {
                            isPause = true;
                            GameManager.Instance.UseInMissionInputBindings = false; // ミッションの入力制御を無効化
                            PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;

                            CartridgeBase<BattleUIManager>.Instance.battleController.PauseUIController.Show
                            (
                                eEndpointAction => {
                                    switch(eEndpointAction)
                                    {
                                        case UXBPauseMenuInternal.eEndpointAction.Nothing:
                                            {
                                                // Resume clears both the local pause and the
                                                // TimeKeeper pause and gives mission input back.
                                                isPause = false;
                                                CartridgeBase<TimeKeeper>.Instance.isPause = false;
                                                GameManager.Instance.UseInMissionInputBindings = true; // ミッションの入力制御を有効化

                                                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
                                            }
                                        break;
                                        case UXBPauseMenuInternal.eEndpointAction.Retire:
                                            {
                                                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
                                                BreakSceneProgressSequenceAndReturnToChapterHome();
                                            }
                                        break;
                                        case UXBPauseMenuInternal.eEndpointAction.Retry:
                                            {
                                                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
                                                // Retry reloads the whole mission through
                                                // RetryMission and _MissionReload.
                                                RetryMission();
                                            }
                                        break;
                                    }
                                    
                                }
                            );
                        }

                    break;
                    // プレイヤーが落下
                    case DataTableMessage.ID.InGame_PlayerFall:
                    // Falls and lava. When the mission is not updating, only the LOSE state
                    // reacts, and only by switching the camera. Otherwise damage comes from the
                    // table for the message kind, indexed 0, 1 and 2 for Normal, Hard and Demonic;
                    // any other difficulty uses index 0.
                    case DataTableMessage.ID.InGame_PlayerFallHard:
                    case DataTableMessage.ID.InGame_PlayerLava:
                        if (isUpdate == false)
                        {
                            if(state == MISSION_STATE.LOSE )
                            {
                                GameManager.Instance.Send(new GameManagerMessage.Packet(
                                    DataTableMessage.ID.InGame_SwitchCamera, 0, new Vector3(0.5F, 0, 0))
                                );
                            }
                        }
                        else
                        {
                            var player = CartridgeBase<WorldObjects>.Instance.player;

                            // Needs both a player and a spawn point; without either, the fall is
                            // ignored entirely.
                            if (player != null && GameManager.Instance.spawn != null)
                            {
                                bool isRespawn = true;
                                RatioParameter hp = player.parameter.actorParameter.hp;

                                // リスポーン 
                                float damage = 5;
                                var damageList = Constants.kFallDamageNormal;
                                if (packet.id == DataTableMessage.ID.InGame_PlayerFallHard)
                                {
                                    damageList = Constants.kFallDamageHard;
                                }
                                else if (packet.id == DataTableMessage.ID.InGame_PlayerLava)
                                {
                                    damageList = Constants.kFallDamageLava;
                                }

                                switch (missionInfo.difficult)
                                {
                                    default:
                                    case DataTableDifficulty.ID.Normal:
                                        damage = damageList[0];
                                        break;
                                    case DataTableDifficulty.ID.Hard:
                                        damage = damageList[1];
                                        break;
                                    case DataTableDifficulty.ID.Demonic:
                                        damage = damageList[2];
                                        break;
                                }

                                // A positive table value is a percentage of max HP: 20 with hp.max
                                // 500 gives 100 damage. Zero stays zero, and a negative table
                                // value means instant death.
                                if(damage > 0)
                                {
                                    // パーセンテージでダメージ計算 
                                    damage = damage / 100F * hp.max;
                                }
                               
                                // Negative damage marks death. Otherwise damage below current HP
                                // is subtracted (300 − 100 leaves 200), while damage that would
                                // empty HP leaves the player at 1 (hp.t 80 against 100 becomes 1),
                                // so a non-lethal fall never kills.
                                bool isDead = false;
                                if(damage < 0  )
                                {
                                    // ダメージでモーションハンドリングが変わるので認識用のフラグを追加
                                    isDead = true;
                                }
                                else if( hp.t > damage)
                                {
                                    hp.t -= damage;
                                }
                                else if( hp.t > 1 )
                                {
                                    hp.t = 1;
                                }
                                else
                                {
                                    hp.t = 1;
                                }

                                if(isDead)
                                {
                                    // Death path: HP is zeroed, the camera switch and PlayerDead
                                    // messages are sent, and isUpdate is cleared; the break skips
                                    // the respawn below.
                                    hp.t = 0;

                                    GameManager.Instance.Send(new GameManagerMessage.Packet(
                                        DataTableMessage.ID.InGame_SwitchCamera, 0, new Vector3(0.5F, 0, 0))
                                    );

                                    GameManager.Instance.Send(new GameManagerMessage.Packet(
                                        DataTableMessage.ID.InGame_PlayerDead, 0)
                                    );
                                    
                                    isUpdate = false;
                                    break;
                                }

                                // A surviving fall reloads around the current spawn transform
                                // through RespawnPlayer, which recreates spawn points and gimmicks
                                // and puts the player back at that spawn.
                                if (isRespawn)
                                {
                                    // 落下復帰なのでセーブポイント
                                    RespawnPlayer(GameManager.Instance.spawn.transform);
                                }
                            }
                        }
                        break;
                    // プレイヤーがゲームオーバー
                    case DataTableMessage.ID.InGame_PlayerDead:
                        // Death starts the game-over sequence unless the mission is already won or
                        // on the result screen.
                        if (
                            state != MISSION_STATE.WIN && 
                            state != MISSION_STATE.RESULT && state != MISSION_STATE.RESULT_AFTER
                            )
                        {
                            // プレイヤーの死を開始
                            _UpdateMissionGameOver().Forget();
                        }
                        break;
                    // プレイヤーが宝箱を取得
                    case DataTableMessage.ID.InGame_ItemGetTBOX:
                        {
                            // Treasure messages carry the box index in argInt, counted within this
                            // difficulty's treasure list; GetTBoxID turns it into a table ID, NONE
                            // when the index is out of range.
                            if (
                                state != MISSION_STATE.WIN && 
                                state != MISSION_STATE.RESULT && state != MISSION_STATE.RESULT_AFTER
                            )
                            {
                                int guid = packet.argInt;
                                DataTableTreasureBox.ID id = DataTableTreasureBox.ID.NONE;
                                id = GetTBoxID(guid);

                                _UpdateMissionItemGetTBox(id).Forget();
                            }
                        }
                        break;
                    // チュートリアル表示
                    case DataTableMessage.ID.InGame_Tutorial:
                        {
                            if (
                                state != MISSION_STATE.WIN && 
                                state != MISSION_STATE.RESULT && state != MISSION_STATE.RESULT_AFTER
                            )
                            {
                                // argInt is cast directly to a tutorial page ID; NONE is replaced
                                // with Movement inside the tutorial sequence.
                                var id = DataTableTutorialPage.ID.NONE;
                                id = (DataTableTutorialPage.ID)(packet.argInt);
                                
                                _UpdateMissionTutorial(id).Forget();
                            }
                        }
                        break;
                    // ミッション中スナップショット遷移
                    case DataTableMessage.ID.InGameEvent_DSPSnapshot:
                        {
                            // Snapshot changes are ignored during the START sequence, so zones
                            // entered then are not counted.
                            if(state == MISSION_STATE.START)
                            {
                                // ミッション開始中には切替えない
                                break;
                            }
                            
                            // 上書きする機能にしていたが管理できるか不明なのでやめる　 
                            if (packet.argInt == 0)
                            {
                                // IN
                                dspSnapshotCounter++;
                                // Counting keeps nested zones consistent: enter A (1), enter B
                                // (2), leave A (1, B stays applied), leave B (0, default
                                // restored).
                                Debug.Log($"dspSnapshotCounter++ [{dspSnapshotCounter}]");

                                // The zone's snapshot comes from argReference0; if that is not a
                                // StageDSPSnapshot the cast gives null and ChangeDstSnapshot falls
                                // back to the menu snapshot.
                                var snapshot = packet.argReference0 as StageDSPSnapshot;
                                ChangeDstSnapshot(snapshot);
                            }
                            else
                            {
                                // OUT
                                dspSnapshotCounter--;
                                Debug.Log($"dspSnapshotCounter-- [{dspSnapshotCounter}]");

                                // Leaving while still inside another zone changes nothing; the
                                // last entered zone's snapshot keeps playing.
                                if (dspSnapshotCounter == 0)
                                {
                                    // どこにも入ってない場合だけ遷移
                                    ChangeDstSnapshot(dspSnapshot);
                                }
                            }
                        }
                        break;

                    // ミッションクリアイベント受信
                    case DataTableMessage.ID.InGame_MissionClear:
                    // Both message kinds start the same delayed clear. A new task starts only when
                    // none exists or the previous one has finished, so repeated clear messages
                    // during the delay are dropped.
                    case DataTableMessage.ID.Mission_Clear:
                        {
                            if (m_missionCompleteDelayTask == null || m_missionCompleteDelayTask.IsRunning == false)
                            {
                                CancelMissionCompleteDelayTask();
                                m_missionCompleteDelayTask = new CancellableTask(async _ctoken => {
                                    // Waits kMissionCompleteDelayDuration seconds converted to
                                    // ticks, so 2.5 s would be 25,000,000 ticks, in scaled time on
                                    // the Update loop and cancellable through the task token.
                                    await UniTask.Delay(
                                        new TimeSpan((long)(TimeSpan.TicksPerSecond * Constants.kMissionCompleteDelayDuration)),
                                        false,
                                        PlayerLoopTiming.Update,
                                        cancellationToken: _ctoken
                                    );

                                    var statementDisplayPane = CartridgeBase<BattleUIManager>.Instance?.statementDisplayPane;

                                    // 画面下のステートメント表示中なら遅延処理継続。表示終了まで待つ
                                    if (null != statementDisplayPane)
                                    {
                                        // A statement pane still in use at the bottom of the
                                        // screen keeps delaying the clear until it is released.
                                        await UniTask.WaitUntil(() => !statementDisplayPane.IsInUse, cancellationToken: _ctoken);
                                    }

                                    if (_ctoken.IsCancellationRequested)
                                    {
                                        return;
                                    }


                                    // Only a running mission becomes WIN; Update then starts the
                                    // clear sequence on its next updating frame. The packet
                                    // reaches the script whatever the state.
                                    if (state == MISSION_STATE.MISSION)
                                    {
                                        state = MISSION_STATE.WIN;
                                    }

                                    curStage?.script?.OnRecvMessage(packet);
                                });
                                m_missionCompleteDelayTask.RestartExec();
                            }
                        }
                        break;
                    // Every other message goes here. Battle starts, enemy deaths, respawn points,
                    // record switches, room events and gimmick use are recorded for replay on
                    // respawn, and revive messages go to both lists. Every message in this branch,
                    // recorded or not, is then passed to the stage script.
                    default:
                        {
                            switch (packet.id)
                            {
                                case DataTableMessage.ID.Mission_BattleSart00:
                                case DataTableMessage.ID.Mission_BattleSart01:
                                case DataTableMessage.ID.Mission_BattleSart02:
                                case DataTableMessage.ID.Mission_BattleSart03:
                                case DataTableMessage.ID.Mission_BattleSart04:
                                case DataTableMessage.ID.Mission_BattleSart05:
                                case DataTableMessage.ID.Mission_BattleSart06:
                                case DataTableMessage.ID.Mission_BattleSart07:
                                case DataTableMessage.ID.Mission_BattleSart08:
                                case DataTableMessage.ID.Mission_BattleSart09:
                                case DataTableMessage.ID.Mission_BattleSart10:
                                case DataTableMessage.ID.Mission_BattleSart11:
                                case DataTableMessage.ID.Mission_BattleSart12:
                                case DataTableMessage.ID.Mission_BattleSart13:

                                case DataTableMessage.ID.Mission_EnemyDead:
                                case DataTableMessage.ID.Mission_EnemyDead01:
                                case DataTableMessage.ID.Mission_EnemyDead02:
                                case DataTableMessage.ID.Mission_EnemyDead03:
                                case DataTableMessage.ID.Mission_EnemyDead04:
                                case DataTableMessage.ID.Mission_EnemyDead05:
                                case DataTableMessage.ID.Mission_EnemyDead06:
                                case DataTableMessage.ID.Mission_EnemyDead07:

                                case DataTableMessage.ID.Mission_PlayerRespawn00:
                                case DataTableMessage.ID.Mission_PlayerRespawn01:
                                case DataTableMessage.ID.Mission_PlayerRespawn02:
                                case DataTableMessage.ID.Mission_PlayerRespawn03:
                                case DataTableMessage.ID.Mission_PlayerRespawn04:
                                case DataTableMessage.ID.Mission_PlayerRespawn05:
                                case DataTableMessage.ID.Mission_PlayerRespawn06:
                                case DataTableMessage.ID.Mission_PlayerRespawn07:
                                case DataTableMessage.ID.Mission_PlayerRespawn08:
                                case DataTableMessage.ID.Mission_PlayerRespawn09:
                                case DataTableMessage.ID.Mission_PlayerRespawn10:
                                case DataTableMessage.ID.Mission_PlayerRespawn11:
                                case DataTableMessage.ID.Mission_PlayerRespawn12:
                                case DataTableMessage.ID.Mission_PlayerRespawn13:
                                case DataTableMessage.ID.Mission_PlayerRespawn14:
                                case DataTableMessage.ID.Mission_PlayerRespawn15:

                                case DataTableMessage.ID.Mission_RecSwitch00:
                                case DataTableMessage.ID.Mission_RecSwitch01:
                                case DataTableMessage.ID.Mission_RecSwitch02:
                                case DataTableMessage.ID.Mission_RecSwitch03:
                                case DataTableMessage.ID.Mission_RecSwitch04:
                                case DataTableMessage.ID.Mission_RecSwitch05:
                                case DataTableMessage.ID.Mission_RecSwitch06:
                                case DataTableMessage.ID.Mission_RecSwitch07:
                                case DataTableMessage.ID.Mission_RecSwitch08:
                                case DataTableMessage.ID.Mission_RecSwitch09:
                                case DataTableMessage.ID.Mission_RecSwitch10:
                                case DataTableMessage.ID.Mission_RecSwitch11:
                                case DataTableMessage.ID.Mission_RecSwitch12:
                                case DataTableMessage.ID.Mission_RecSwitch13:
                                case DataTableMessage.ID.Mission_RecSwitch14:
                                case DataTableMessage.ID.Mission_RecSwitch15:

                                case DataTableMessage.ID.Room_00_Start:
                                case DataTableMessage.ID.Room_01_Start:
                                case DataTableMessage.ID.Room_02_Start:
                                case DataTableMessage.ID.Room_03_Start:
                                case DataTableMessage.ID.Room_04_Start:
                                case DataTableMessage.ID.Room_05_Start:
                                case DataTableMessage.ID.Room_06_Start:
                                case DataTableMessage.ID.Room_07_Start:
                                case DataTableMessage.ID.Room_08_Start:

                                case DataTableMessage.ID.Room_00_Close:
                                case DataTableMessage.ID.Room_01_Close:
                                case DataTableMessage.ID.Room_02_Close:
                                case DataTableMessage.ID.Room_03_Close:
                                case DataTableMessage.ID.Room_04_Close:
                                case DataTableMessage.ID.Room_05_Close:
                                case DataTableMessage.ID.Room_06_Close:
                                case DataTableMessage.ID.Room_07_Close:
                                case DataTableMessage.ID.Room_08_Close:

                                case DataTableMessage.ID.Room_00_End:
                                case DataTableMessage.ID.Room_01_End:
                                case DataTableMessage.ID.Room_02_End:
                                case DataTableMessage.ID.Room_03_End:
                                case DataTableMessage.ID.Room_04_End:
                                case DataTableMessage.ID.Room_05_End:
                                case DataTableMessage.ID.Room_06_End:
                                case DataTableMessage.ID.Room_07_End:
                                case DataTableMessage.ID.Room_08_End:
                                    m_reloadInfo.messageRespawn.Add(new MessageData(packet));
                                    break;
                                case DataTableMessage.ID.Mission_Rivive01:
                                case DataTableMessage.ID.Mission_Rivive02:
                                case DataTableMessage.ID.Mission_Rivive03:
                                case DataTableMessage.ID.Mission_Rivive04:
                                case DataTableMessage.ID.Mission_Rivive05:

                                    m_reloadInfo.messageRespawn.Add(new MessageData(packet));
                                    m_reloadInfo.messageRevive.Add(new MessageData(packet));
                                    break;

                                case DataTableMessage.ID.Mission_GimmickUsed:
                                    m_reloadInfo.messageRespawn.Add(new MessageData(packet));
                                    break;
                            }

                            curStage?.script?.OnRecvMessage(packet);
                        }
                        break;
                }
            }

            public bool IsChangeSection => isChangeSection;

            /// <summary>
            /// The setter clamps to c_minExtraLifeCount, so decrementing at 0 stays at 0, and it
            /// clears the game manager's revive point whenever the count lands on the floor.
            /// </summary>
            int ExtraLifeCount
            {
                get { return m_extraLifeCount; }
                set
                {
                    m_extraLifeCount = Mathf.Max(c_minExtraLifeCount, value);
                    if(m_extraLifeCount == c_minExtraLifeCount)
                    {
                        if(GameManager.isInstancing)
                        {
                            GameManager.Instance.revivePoint = null;
                        }
                    }
                    Debug.Log($"ExtraLifeCount: {m_extraLifeCount}");
                }
            }

            /// <summary>
            /// Resets lives to the floor and, when the game manager exists, also resets its revive
            /// values.
            /// </summary>
            void InitExtraLifeCount()
            {
                ExtraLifeCount = c_minExtraLifeCount;
                if(GameManager.isInstancing == false)
                {
                    return;
                }

                GameManager.Instance.InitReviveValue();
            }

            /// <summary>
            /// Sets, rather than adds to, the life count from the difficulty row's
            /// continuePointExtraLifeCount. It returns early without the game manager, the data
            /// table, or a difficulty other than NONE.
            /// </summary>
            void GainExtraLivesFromContinuePoint()
            {
                if(GameManager.isInstancing == false)
                {
                    return;
                }

                if(DataTable.isInstancing == false)
                {
                    return;
                }

                DataTableDifficulty.ID difficulty = GameManager.Instance.MissionDifficult;
                if(DataTableDifficulty.ID.NONE == difficulty)
                {
                    return;
                }

                var difficultyTable = DataTable.Instance.GetTable<DataTableDifficulty>();
                ExtraLifeCount = difficultyTable.Data(difficulty).continuePointExtraLifeCount;
            }

            /// <summary>
            /// Uses the clamping setter, so the count never goes below 0.
            /// </summary>
            void LoseExtraLife()
            {
                ExtraLifeCount--;
            }

            /// <summary>
            /// True while at least one extra life remains; a death with none left becomes a game
            /// over instead of a revive.
            /// </summary>
            bool HasExtraLives
            {
                get { return ExtraLifeCount > c_minExtraLifeCount; }
            }

            public bool HasRevivedDuringMission
            {
                get
                {
                    return hasRevivedDuringMission;
                }
                set
                {
                    hasRevivedDuringMission = value;
                }
            }

            /// <summary>
            /// Called at a continue point: snapshots revive state, refills lives from the
            /// difficulty table, and shows the continue icon count.
            /// </summary>
            public void BackupMissionReviveInfo()
            {
                m_reloadInfo.m_reviveInfo.backup();
                GainExtraLivesFromContinuePoint();
                CartridgeBase<BattleUIManager>.Instance.battleController.InGameUIController.RequestShowContinueIconCount(ExtraLifeCount, true);
            }

            // ミッション下帰価値取得
            public int baseLevel
            {
                // Base level per difficulty from the mission row; unrecognized difficulties use
                // the Normal value.
                get
                {
                    if (missionData == null)
                    {
                        return GameManager.kMissionBaseLevelMin;
                    }

                    switch (missionInfo.difficult)
                    {
                        default:
                        case DataTableDifficulty.ID.Normal:
                            return missionData.missionData.baseLevelNormal;
                        case DataTableDifficulty.ID.Hard:
                            return missionData.missionData.baseLevelHard;
                        case DataTableDifficulty.ID.Demonic:
                            return missionData.missionData.baseLevelVHard;
                    }
                }
            }

            public CommonEvents.IntChangedEvent MissionRestTimeSecondsChangedEvent
            {
                get
                {
                    return m_missionRestTimeSecondsChangedEvent;
                }
            }

            /// <summary>
            /// Setting the time clamps it and notifies listeners only when the truncated second
            /// changes.
            /// </summary>
            public float MissionRestTime
            {
                get
                {
                    return missionRestTime;
                }

                set
                {
                    missionRestTime = value;

                    // Values above 5999 are clamped, so the clock stops advancing at the cap.
                    if (missionRestTime > MaxMissionRestTimeSecs)
                    {
                        // 5999カンストで固定
                        missionRestTime = MaxMissionRestTimeSecs;
                    }

                    // Casting to int truncates toward zero: 3.4 and 3.9 both give 3, so the event
                    // fires once when 4.1 arrives, with the value 4.
                    int missionTimeInSeconds = (int)missionRestTime;
                    if (missionTimeInSeconds == missionRestTimeAsSeconds)
                    {
                        // 変化なし
                        return;
                    }

                    // 1秒で変わった時だけ通知する
                    missionRestTimeAsSeconds = missionTimeInSeconds;

                    m_missionRestTimeSecondsChangedEvent.Invoke(missionRestTimeAsSeconds);
                }
            }

            /// <summary>
            /// ミッショントーク情報取得
            /// </summary>
            public MissionTalkSystem missionTalkSystem
            {
                get {
                    return mts;
                }
                private set
                {
                    mts = value;
                }
            }

            /// <summary>
            /// Platform-specific confirm button, polled to skip the stage title.
            /// </summary>
            public static GFCInput.ButtonType skipButtonType
            {
                get
                {
                    return CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.OKButton;
                }
            }

            /// <summary>
            /// Created on a fresh initialization and disposed by MissionRemove.
            /// </summary>
            public MissionAttackTicketManager MissionAttackTicketManager
            {
                get
                {
                    return m_missionAttackTicketManager;
                }
            }

            /// <summary>
            /// ミッションを開始した際のやりとり
            /// </summary>
            /// <returns></returns>
            private async UniTask _UpdateMissionStart()
            {
                // Opening sequence for a fresh load: the loading screen exits, the stage title
                // plays (it can be skipped), then the mission-start cut-in and the start telop.
                // During it the player cannot drop below 1 HP and stays hidden, input and pausing
                // are off, and the mission switches to MISSION with isUpdate set once the telop
                // begins. Pausing and death come back only in the telop callback.
                SetPlayerCanDie(false);                 // プレイヤーを死ねなくする

                BattleUIManager bui = CartridgeBase<BattleUIManager>.Instance;

                bool isWait = false;
                bool isSkip = false;
                isUpdate = false;
                // Marks a cut-in as active, so the section receiver ignores section changes during
                // the opening.
                isRealtimeCutin = true;

                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                state = MISSION_STATE.START;

                // ループ再生リソース対策
                await UniTask.DelayFrame(0);

                bui.battleController.InGameUIController.RequestSetVisible(false);
                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;

                // スタートムービーカメラ
                if (StageStartCamera2.Instance != null)
                {
                    // Switches from the in-game camera to the stage-start camera; without that
                    // camera only an error is logged and the normal camera stays in use.
                    StageStartCamera2.Instance.SetActive(true);
                    CartridgeBase<WorldObjects>.Instance.camera.SetActive(false);
                }
                else
                {
                    Debug.LogError("StageStartCamera2が設定されていません");
                }

                // プレイヤー無効化（予期せぬ入力対策）
                var player = CartridgeBase<WorldObjects>.Instance.player;
                // ローディングの時間を稼ぐため、プレイヤー描画は常に無効にする
                var pos = player.unityRigidbody.position;
                // The position is read before deactivation and written back after it, so disabling
                // the player does not lose its rigidbody position.
                player.SetActive(false);
                player.unityRigidbody.position = pos;

                // Buddyも
                var buddyA = CartridgeBase<WorldObjects>.Instance.buddyA;
                // Buddies are hidden too; only the one matching activeBuddy is shown again at the
                // end.
                var buddyB = CartridgeBase<WorldObjects>.Instance.buddyB;
                var buddyC = CartridgeBase<WorldObjects>.Instance.buddyC;
                buddyA?.SetActive(false);
                buddyB?.SetActive(false);
                buddyC?.SetActive(false);

                isWait = true;

                // The camera is placed behind the player before the loading screen lifts; the wait
                // below ends in the exit callback.
                ResetInGameCamera();
                PersistentUIControllerGF.ObjectInstance.StartExitLoadingSequence
                (
                    () => {
                    isWait = false;
                    }, true
                );
                await UniTask.WaitUntil(() => isWait == false);

                // ミッション開始ムービー================================
                isWait = true;
                CartridgeBase<BattleUIManager>.Instance.battleController.PlayStageTitle(() =>
                {
                    isWait = false;
                });

                // Polls every 3 FixedUpdate frames. Pressing the confirm button skips the title
                // and sets isSkip, which also skips the mission-start cut-in.
                while (isWait)
                {
                    if (CartridgeBase<GFCInput>.Instance.ButtonDown(skipButtonType))
                    {
                        CartridgeBase<BattleUIManager>.Instance.battleController.SkipPlayingStageTitle();
                        isWait = false;
                        // タイトルを飛ばしたら開始のカットインも飛ばす
                        isSkip = true;
                        break;
                    }
                    // ループ再生リソース対策
                    await UniTask.DelayFrame(3, PlayerLoopTiming.FixedUpdate);
                }

                // Fades to black over 0.25 s and waits until the fader is idle before swapping the
                // cameras back.
                CartridgeBase<Fader>.Instance.FadeOutBlackWithReset(0.25F);
                await UniTask.WaitUntil(() => CartridgeBase<Fader>.Instance.IsFadeExec() == false);

                // ロードの時間があるからここに配置
                if (StageStartCamera2.Instance != null)
                {
                    StageStartCamera2.Instance.SetActive(false);
                    CartridgeBase<WorldObjects>.Instance.camera.SetActive(true);
                }

                // Skipping the stage title also skips the mission-start cut-in.
                if (isSkip == false)
                {
                    // The cut-in for this mission ID plays to its finish callback, polled every 3
                    // frames.
                    isWait = true;
                    CartridgeBase<RealTimeCutInSystemManager>.Instance.PlayMissionStart
                    (
                        missionInfo.Id,
                        () =>
                        {
                            isWait = false;
                        }
                    );
                    while (isWait)
                    {
                        // ループ再生リソース対策
                        await UniTask.DelayFrame(3);
                    }
                }
                // ここまでカットイン=======================
                // カットイン等終わってどうなったとしても通常の画面に戻す
                if (CartridgeBase<Fader>.Instance.IsFillerActive)
                {
                    // Fades back in only when a black filler is still up, whether or not the
                    // cut-in played.
                    CartridgeBase<Fader>.Instance.FadeInBlack(0.25F);
                }


                bui.battleController.InGameUIController.RequestSetVisible(true);
                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;

                CartridgeBase<WorldObjects>.Instance.player.SetActive(true);

                // Only the active buddy is reactivated; missing buddies are null and skipped.
                switch (CartridgeBase<GameManager>.Instance.activeBuddy)
                {
                    case BuddyType.A:  buddyA?.SetActive(true); break;
                    case BuddyType.B:  buddyB?.SetActive(true); break;
                    case BuddyType.C:  buddyC?.SetActive(true); break;
                }

                SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_MISSIONSTART);

                GameManager.Instance.UseInMissionInputBindings = true; // ミッションの入力制御を有効化

                isWait = true;
                // The telop callback, not this method, restores pausing and death, so both stay
                // off until the start telop finishes, even though isUpdate and MISSION are set
                // just below.
                bui.battleController.PlayTelop(UXBTelopController.AnimType.Start, () =>
                {
                    isWait = false;
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                    SetPlayerCanDie(true);                  // プレイヤーを死ねるようにする
                });

                isUpdate = true;
                isRealtimeCutin = false;
                state = MISSION_STATE.MISSION;

                // Starts the camera's wall handling once the mission is live.
                StartCameraWallCare();

                while (isWait) { 
                    await UniTask.DelayFrame(3);
                }
            }

            /// <summary>
            /// ミッション終了時のやりとり
            /// </summary>
            /// <returns></returns>
            private async UniTask _UpdateMissionClear()
            {
                // Result sequence started by Update on WIN: clear jingle and telop, a fade and
                // freeze, actor sound effects stopped, world objects hidden, the result cut-in,
                // the screen captured as the result background, Mission.NextScene hooked to the
                // result-complete event, and the UI switched to result mode. state goes to RESULT
                // and then RESULT_AFTER, from which point the section receiver ignores messages.
                BattleUIManager bui = CartridgeBase<BattleUIManager>.Instance;

                bool isWait = false;
                isUpdate = false;
                state = MISSION_STATE.RESULT;

                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                await UniTask.DelayFrame(0);

                PlayJingle(DataTableBGM.ID.JINGLE_MISSIONSUCCESS);

                /// ミッションクリア================================
                isWait = true;
                bui.battleController.PlayTelop(UXBTelopController.AnimType.Clear, () =>
                {
                    isWait = false;
                });

                while (isWait)
                {
                    await UniTask.DelayFrame(3);
                }

                GameManager.Instance.UseInMissionInputBindings = false; // ミッションの入力制御を無効化

                bui.battleController.InGameUIController.RequestSetVisible(false);
                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;
                // Stops Update from ticking the script while the result runs, and sets the
                // TimeKeeper sequence pause before fading to black over 0.1 s.
                isUpdateScript = false;
                CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;
                CartridgeBase<Fader>.Instance.FadeOutBlack(0.1F, null, true);
                await UniTask.WaitUntil(() => CartridgeBase<Fader>.Instance.IsFadeExec() == false);

                // ミッションクリア================================

                CartridgeBase<WorldObjects>.Instance.AllActiveObjectApplyFunction(actor =>
                {
                    // Silences the sound effects of every active actor before the world root is
                    // hidden.
                    actor?.actPlayback?.SoundEffectAllStop();
                });


                bui.battleController.IsResultCameraFinderActive = true;
                CartridgeBase<TimeKeeper>.Instance.isSequencePause = false;
                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;

                CartridgeBase<WorldObjects>.Instance.worldObjectRoot.SetActive(false);

                isWait = true;
                // Either callback ends the wait: finishing, or pausing at the moment the result
                // becomes visible, which also sets the sequence pause and the environment sound
                // finish flag.
                CartridgeBase<RealTimeCutInSystemManager>.Instance.PlayResult(
                    missionInfo.Id,
                    _onFinish: () =>
                    {
                        isWait = false;
                    },
                    _onPause: () =>
                    {
                        // 見えてからS.E再開（勝利ボイスの位置）
                        isWait = false;
                        CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;
                        EnvironmentSE._isStaticFinish =  true;
                    }
                );
                while (isWait)
                {
                    await UniTask.DelayFrame(3);
                }

                bui.battleController.IsResultCameraFinderActive = false;

                // Captures the current frame into a texture shown on the result background image,
                // then disposes the capture helper.
                var screenCapture = new ScreenCaptureUtility();
                screenCapture.TakeScreen();
                await screenCapture.WaitTaking();

                bui.battleController.ResultBGRawImage.color = Color.white;
                bui.battleController.ResultBGRawImage.texture = screenCapture.texture;
                bui.battleController.ResultBGRawImage.SetActive(true);
                screenCapture.Dispose();


                UnityEngine.Events.UnityEvent m_onResultCompleteEvent
                    = CartridgeBase<BattleUIManager>.Instance.battleController.OnResultCompleteEvent;
                // Without the event only an error is logged, and nothing advances to the next
                // scene from here.
                if (m_onResultCompleteEvent == null)
                {
                    Debug.LogError("OnResultCompleteEvent null!");
                }
                else
                {
                    bui.battleController.OnResultCompleteEvent.AddListener(Mission.NextScene);
                }

                bui.battleController.RequestSetGameMode(UXBRootUIController.GameMode.Result);
                state = MISSION_STATE.RESULT_AFTER;

                await UniTask.DelayFrame(16);
            }

            /// <summary>
            /// ミッションゲームオーバー時のやりとり
            /// </summary>
            /// <returns></returns>
            private async UniTask _UpdateMissionGameOver()
            {
                // Death handling. With extra lives left it waits 2 seconds and revives at the game
                // manager's revive point; with none it plays the failure jingle and game-over
                // telop, waits 2 seconds and retries the whole mission. Input is disabled and
                // state is LOSE meanwhile.
                BattleUIManager bui = CartridgeBase<BattleUIManager>.Instance;
                bool isWait = false;
                GameManager gm = CartridgeBase<GameManager>.Instance;

                // 残機チェック
                bool isGameOver = !HasExtraLives;

                // Lives are checked before anything changes, so the choice between revive and game
                // over is fixed at death time.
                isUpdate = false;
                state = MISSION_STATE.LOSE;
                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;

                /// DC:テレポートが少し後に来ると復帰が見てない瞬間にずれるので少し延命
                await UniTask.DelayFrame(0);

                /// ゲームオーバー================================
                if (isGameOver)
                {
                    // Remembered so that leaving the mission later reports a failure return to
                    // chapter home.
                    hasExperiencedGameOver = true;

                    /// Jingle
                    PlayJingle(DataTableBGM.ID.JINGLE_MISSIONFAILURE);

                    isWait = true;
                    bui.battleController.PlayTelop(UXBTelopController.AnimType.GameOver, () =>
                    {
                        isWait = false;
                    });

                    while (isWait)
                    {
                        await UniTask.DelayFrame(3);
                    }
                }
                GameManager.Instance.UseInMissionInputBindings = false; // ミッションの入力制御を無効化

                // Both paths wait 2000 ms before reloading.
                if(isGameOver)
                {
                    // ゲームオーバー 2秒待つ
                    await UniTask.Delay(2000);
                }
                else
                {
                    // 復帰間隔
                    await UniTask.Delay(2000);
                }

                // ミッションのリトライ
                if(isGameOver)
                {
                    RetryMission();
                }
                else
                {
                    // The revive point is cleared after the revive reload is requested, so each
                    // point serves one revive.
                    ReviveMission(gm.revivePoint.transform);
                    gm.revivePoint = null;
                }
            }

  
            /// <summary>
            /// ミッションチュートリアル表示のやりとり
            /// </summary>
            /// <returns></returns>
            private async UniTask _UpdateMissionTutorial(DataTableTutorialPage.ID id )
            {
                // Shows a tutorial page if it is new. The show callback turns on pausing and the
                // sequence pause and frees touch input; the close callback ends the wait and
                // restores the pause-enable flag saved on entry.
                bool isEnablePause = CartridgeBase<TimeKeeper>.Instance.pauseEnable;

                isUpdate = false;

                if( id == DataTableTutorialPage.ID.NONE )
                {
                    id = DataTableTutorialPage.ID.Movement;
                }

                PersistentUIControllerGF ui;
                ui = CartridgeBase<PersistentUIControllerGF>.Instance;

                bool isWait = true;

                ui.PersistentUIController.ShowTutorialIfNew(id, 
                        ()=>
                        {
                            // ポーズ解除してポーズ中処理を可能にしておく
                            CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                            CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;

                            // ポーズ中は F/Q 使えないけど、タップで閉じられるようにする
                            CartridgeBase<GameManager>.Instance.UseInMissionInputBindings = false;
                        }
                        ,
                        (object selection) =>
                        {
                            isWait = false;

                            // ポーズ解除してポーズ中処理を可能にしておく
                            CartridgeBase<TimeKeeper>.Instance.pauseEnable = isEnablePause;
                        }
                );

                // isSequencePause still false means the show callback has not run, so the page is
                // treated as not shown and the mission resumes at once.
                if(CartridgeBase<TimeKeeper>.Instance.isSequencePause == false)
                {
                    isUpdate = true;
                    return;
                }

                await UniTask.WaitUntil(()=>isWait == false);

                CartridgeBase<TimeKeeper>.Instance.isSequencePause = false;
                GameManager.Instance.UseInMissionInputBindings = true; // ミッションの入力制御を有効化

                isUpdate = true;
                await UniTask.DelayFrame(0);
            }


            /// <summary>
            /// 宝箱取得時のやりとり
            /// </summary>
            /// <returns></returns>
            private async UniTask _UpdateMissionItemGetTBox(DataTableTreasureBox.ID id)
            {
                // Treasure pickup: freezes the mission, records the box in save data, grants a
                // buddy item or checks the event-still trophy, shows the treasure dialog, then a
                // follow-up tutorial. A NONE ID shows a simple alert instead of touching save
                // data.
                isUpdate = false;
                CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;
                GameManager.Instance.UseInMissionInputBindings = false;
                bool isWait = true;
                bool isNingu = false;
                DataTableBuddyItem.ID ninguID = DataTableBuddyItem.ID.NONE;

                if(id == DataTableTreasureBox.ID.NONE)
                {
                    id = DataTableTreasureBox.ID.NONE;
                }

                // NONE arrives when the index was out of range; the alert shows the ID text and
                // its OK button ends the wait.
                if (id == DataTableTreasureBox.ID.NONE)
                {
                    SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_GETITEM);

                    // 暫定日本語
                    var tboxString = $"アイテム[{id.ToString()}]入手しました(仮UI)";

                    CartridgeBase<PersistentUIControllerGF>.Instance.
                    PersistentUIController.
                    ShowAlert(tboxString, "OK",
                    (object v) =>
                    {
                        isWait = false;
                    },0 ,UXBaseDialog.ePopUpSound.PopUp  );
                }
                else
                {
                    var saveData = CartridgeBase<SaveDataOrganizer>.Instance;
                    var uiController = CartridgeBase<BattleUIManager>.Instance;

                    TreasureBoxData tbox;
                    tbox = saveData.saveData.treasureBoxData;
                    tbox.GetTreasureBox(id);

                    var table = CartridgeBase<DataTable>.Instance.GetTable<DataTableTreasureBox>();
                    var data = table.Data(id);

                    // Buddy-item boxes grant the item through the game manager; other boxes may
                    // complete the set of event stills and then advance the trophy by 1.
                    isNingu = DataTableExtensions.IsBuddyItemExpansion(ref data);
                    if (isNingu)
                    {
                        ninguID = (DataTableBuddyItem.ID)data.itemId;

                        // 鋳印ゲット
                        GameManager.Instance.ApplyBuddyItemGainFromTreasureChest((DataTableBuddyItem.ID)data.itemId);
                    }
                    else
                    {
                        if (tbox.CalcHasUnlockedAllTreasureTalkEventStills())
                        {
                            //イベントスチルで獲得できる全ての画像を入手した
                            CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.AdvanceTrophy(DataTableTrophy.ID.GetAllTreasureEventStills, 1L, true);
                        }
                    }

                    SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_GETITEM);

                    uiController.battleController.ShowTreasureDialog(id, selection =>
                        {
                            isWait = false;
                        });

                }

                await UniTask.WaitUntil(() => isWait == false);
                if (isNingu)
                {
                    // For buddy items the page comes from the item and may be NONE, in which case
                    // it is skipped. isWait is reset to false before showing, so if the page is
                    // not new and the show callback never runs, the wait below ends at once.
                    bool isSkip = false;
                    var tmsg = DataTableExtensions.GetTutorialPageIDIfShouldShow(ninguID);
                    if(tmsg == DataTableTutorialPage.ID.NONE)
                    {
                        isSkip = true;
                    }

                    if(isSkip == false)
                    {
                        
                        var ui = CartridgeBase<PersistentUIControllerGF>.Instance;

                        isWait = false;
                        ui.PersistentUIController.ShowTutorialIfNew(tmsg,
                                () =>
                                {
                                    isWait = true;
                                },
                                (object selection) =>
                                {
                                    isWait = false;
                                }
                        );
                        await UniTask.WaitUntil(() => isWait == false);
                    }
                }
                else
                {
                    /// チュートリアル
                    var ui = CartridgeBase<PersistentUIControllerGF>.Instance;
                    // Other boxes always offer the memory-fragment page; isWait is already false
                    // after the dialog, so the wait passes at once unless the show callback fires.
                    ui.PersistentUIController.ShowTutorialIfNew(DataTableTutorialPage.ID.MemoryFlagments,
                        () =>
                        {
                            isWait = true;
                        },
                        (object selection) =>
                        {
                            isWait = false;
                        }
                    );
                    await UniTask.WaitUntil(() => isWait == false);
                }

                CartridgeBase<TimeKeeper>.Instance.isSequencePause = false;
                isUpdate = true;

                GameManager.Instance.UseInMissionInputBindings = true;
                await UniTask.DelayFrame(0);
            }


            public bool IsMissionUpdate()
            {
                return this.isUpdate;
            }

            public bool IsMissionReload()
            {
                return this.isReloading;
            }

            public bool IsMissionRespawn()
            {
                return m_reloadInfo.isRespawn;
            }

            /// <summary>
            /// ミッションを更新
            /// </summary>
            /// <param name="deltaTime"></param>
            public void Update(float deltaTime)
            {
                // Per-frame driver. With no stage nothing runs. While not updating, only the
                // script and talk system may tick, and only when isUpdateScript is set. While
                // updating and unpaused it advances mission time, applies a pending state request,
                // turns WIN into the clear sequence, and ticks the script and talk system.
                if (curStage == null)
                {
                    return;
                }

                StageReviveInfo.output();

                if(isUpdate == false )
                {
                    if(isUpdateScript)
                    {
                        // スクリプト移動終了
                        curStage.script?.Update();
                        mts.Update();
                    }
                    return;
                }

                if (input == null)
                {
                    input = GameFrame.GetCartridge<GFCInput>();
                }
                if (isPause)
                {
                    return;
                }

                /// 経過時間
                MissionRestTime += deltaTime;

                // A pending request replaces state and is reset; a WIN set this way is acted on in
                // the same frame, just below.
                if(state_req != MISSION_STATE.MISSION)
                {
                    state = state_req;
                    state_req = MISSION_STATE.MISSION;
                }

                if (state == MISSION_STATE.WIN)
                {
                    /// 終了
                    timer += deltaTime;

                    // isUpdateScript keeps the script ticking during the result sequence, while
                    // clearing isUpdate stops time and the WIN check from running again.
                    isUpdate = false;
                    isUpdateScript = true;
                    state = MISSION_STATE.RESULT;
                    _UpdateMissionClear().Forget();

                    // ミッション進捗をセーブに記録
                    if(missionData.missionData.debugMission == false)
                    {
                        // Records completion for the requested difficulty unless the mission row
                        // is flagged as a debug mission.
                        var progress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;
                        var flag = MissionProgress.GetMissionFlagConformDifficulty(missionRequest.difficult);
                        progress.EnableMissionFlag(missionRequest.Id, flag, false);
                    }
                }

                curStage.script?.Update();
                mts.Update();
            }

            /// <summary>
            /// ミッションをはじめる
            /// </summary>
            /// <param name="missionID"></param>
            public void GotoMission(uint missionID, DataTableDifficulty.ID difficult = DataTableDifficulty.ID.Normal)
            {
                // Stores the target mission and difficulty, then fades to the in-game chapter
                // scene; the mission itself is built later by MissionInitialize.
                missionRequest.SetID(missionID);
                missionRequest.SetDifficult(difficult);

                _MissionTransition().Forget();
            }

            /// <summary>
            /// Same as GotoMission but selects by index and always uses Normal difficulty.
            /// </summary>
            public void GotoMissionIndex(int missionIndex)
            {
                missionRequest.SetIndex(missionIndex);
                missionRequest.SetDifficult(DataTableDifficulty.ID.Normal);

                _MissionTransition().Forget();
            }

            /// <summary>
            /// ミッションリトライ
            /// </summary>
            public void RetryMission()
            {
                // Full reload: cancels a pending clear, then reloads with whatever reload flags
                // are set. Those flags are reset to false at the end of every initialization, so a
                // plain retry is neither a respawn nor a recovery.
                CancelMissionCompleteDelayTask();
                _MissionReload().Forget();
            }

            /// <summary>
            /// プレイヤーリスポーン
            /// </summary>
            public void RespawnPlayer( Transform respawnTransform, bool recovery = false)
            {
                // Partial reload at the given transform. The player is held at a minimum of 1 HP
                // until the loading screen lifts, only the object types listed in m_reloadInfo are
                // recreated, and recorded respawn messages are replayed. recovery additionally
                // refills HP and sets the player idle.
                SetPlayerCanDie(false);       

                m_reloadInfo.isRespawn = true;
                m_reloadInfo.isRecovery = recovery;
                m_reloadInfo.position = respawnTransform.position;
                m_reloadInfo.rotation = respawnTransform.rotation;
                _MissionReload().Forget();
            }

            // プレイヤー死亡中
            public void ReviveMission(Transform respawnTransform)
            {
                // Revive reload after a death. A non-null transform makes it a recovery at that
                // point, which spends an extra life and restores the backed-up revive info; a null
                // transform turns it into a plain full reload with lives reset.
                CancelMissionCompleteDelayTask();

                if (respawnTransform == null)
                {
                    m_reloadInfo.isRespawn = false;
                    m_reloadInfo.isRecovery = false;
                }
                else
                {
                    m_reloadInfo.isRespawn = false;
                    m_reloadInfo.isRecovery = true;
                    m_reloadInfo.position = respawnTransform.position;
                    m_reloadInfo.rotation = respawnTransform.rotation;
                }
                _MissionReload().Forget();
            }

            /// <summary>
            /// Returns all attack colliders and effects to their pools; runs before a scene switch,
            /// during each reload and on removal.
            /// </summary>
            private void _InGameExit()
            {
                CartridgeBase<AttackColliderPool>.Instance.RemoveAllCollider();
                CartridgeBase<EffectPlayer>.Instance.RemoveAllAndToPool();
            }

            /// <summary>
            /// ミッションシーンへ遷移
            /// </summary>
            private async UniTask _MissionTransition()
            {
                // Clears the run flags, then switches scenes at once when a loading screen is
                // already up, or fades to black over 1 s and switches in the fade callback.
                isPause = false;
                isLoaded = false;
                isUpdate = false;
                isChangeSection = false;

                var fader = GameFrame.GetCartridge<Fader>();
                Action onFadeEnd = () =>
                {
                    _InGameExit();
                    GameFrame.GetCartridge<SceneOrganizer>().RequestChapterSceneFromName("ChapterInGame");
                };

                if (PersistentUIControllerGF.ObjectInstance.IsInLoadingSequence)
                {
                    onFadeEnd();
                }
                else
                {
                    fader.FadeOutBlack(1F, onFadeEnd, false);
                }

                await UniTask.DelayFrame(0);
            }

            /// <summary>
            /// ミッション再読み込み
            /// </summary>
            private async UniTask _MissionReload()
            {
                // Reload shared by retry, revive and respawn. It covers the screen, removes
                // actors, destroys RawData layout objects and unloads layout scenes, then runs
                // MissionInitialize with isReload set and lifts the loading screen. isRespawn is
                // captured first because MissionInitialize clears the flag.
                bool isFadeFinish = false;
                bool isRespawn = m_reloadInfo.isRespawn;
                PersistentUIController persistentUIController = PersistentUIControllerGF.ObjectInstance;

                isUpdate = false;

                // Respawns block pausing during the cover; other reloads allow it and set the
                // sequence pause.
                if (isRespawn)
                {
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                }
                else
                {
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                    CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;
                }

                // A respawn covers with a short 0.125 s fade to black; every other reload uses the
                // full loading screen.
                if (m_reloadInfo.isRespawn)
                {
                    GameFrame.GetCartridge<Fader>().FadeOutBlack(0.125F, () =>
                    {
                        isFadeFinish = true;
                    }, false);
                }
                else
                {
                    persistentUIController.StartEnterLoadingSequence(() =>
                    {
                        isFadeFinish = true;
                    });
                }

                await UniTask.WaitUntil(() => isFadeFinish);

                CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;

                var manager = GameFrame.GetCartridge<ActorManager>();

                // A respawn removes only the listed object types from the actor manager, both
                // managed and unmanaged, and prunes the same types from instanceActor walking
                // backwards so removals do not shift unvisited entries. Other reloads remove every
                // actor and clear the list.
                if (m_reloadInfo.isRespawn)
                {
                    if (m_reloadInfo.IsPlayerSpawn)
                    {
                        Debug.Log("スポーン位置削除");
                        manager.RemoveActorWorldObjectType(DataTableWorldObject.ID.PLAYER_SPAWN, true);
                        manager.RemoveWorldObjectTypeUnManagedActor(DataTableWorldObject.ID.PLAYER_SPAWN, true);
                    }
                    if (m_reloadInfo.IsGimmickReload)
                    {
                        Debug.Log("ギミック削除");
                        manager.RemoveActorWorldObjectType(DataTableWorldObject.ID.GIMMICK, true);
                        manager.RemoveWorldObjectTypeUnManagedActor(DataTableWorldObject.ID.GIMMICK, true);
                    }
                    if (m_reloadInfo.IsEnemyReload)
                    {
                        Debug.Log("敵削除");
                        manager.RemoveActorWorldObjectType(DataTableWorldObject.ID.ENEMY, true);
                        manager.RemoveWorldObjectTypeUnManagedActor(DataTableWorldObject.ID.ENEMY, true);
                    }
                    if (m_reloadInfo.IsPlayerReload)
                    {
                        Debug.Log("プレイヤー削除");
                        manager.RemoveActorWorldObjectType(DataTableWorldObject.ID.PLAYER, true);
                        manager.RemoveWorldObjectTypeUnManagedActor(DataTableWorldObject.ID.PLAYER, true);
                    }

                    for (int i = instanceActor.Count - 1; i >= 0; i--)
                    {
                        WorldObject worldObject = instanceActor[i].worldObject;
                        if (m_reloadInfo.IsPlayerSpawn && worldObject.objectType == DataTableWorldObject.ID.PLAYER_SPAWN)
                        {
                            instanceActor.RemoveAt(i);
                        }
                        if (m_reloadInfo.IsGimmickReload && worldObject.objectType == DataTableWorldObject.ID.GIMMICK)
                        {
                            instanceActor.RemoveAt(i);
                        }
                        if (m_reloadInfo.IsEnemyReload && worldObject.objectType == DataTableWorldObject.ID.ENEMY)
                        {
                            instanceActor.RemoveAt(i);
                        }
                        if (m_reloadInfo.IsPlayerReload && worldObject.objectType == DataTableWorldObject.ID.PLAYER)
                        {
                            instanceActor.RemoveAt(i);
                        }
                    }
                }
                else
                {
                    manager.RemoveActorAll(true);
                    manager.RemoveAllUnManagedActor(true);
                    instanceActor.Clear();
                }

                // 配置データを破棄
                Transform layoutRoot = m_layoutSceneObject.transform;
                // Walks children backwards while destroying them; only RawData children are
                // removed, and MissionInitialize reparents the reloaded scene's RawData roots here
                // again.
                for (int i = layoutRoot.childCount - 1; i >= 0; i--)
                {
                    GameObject child = layoutRoot.GetChild(i).gameObject;
                    if (string.Compare("RawData", child.name) == 0)
                    {
                        UnityEngine.Object.Destroy(child);
                    }
                }

                // Each stage's layout scene is unloaded and awaited in turn, and its handle is
                // replaced with an empty SceneInstance.
                foreach (BattleStage battleStage in stage)
                {
                    var operation = Addressables.UnloadSceneAsync(battleStage.layoutScene, true);
                    battleStage.layoutScene = new SceneInstance();
                    await UniTask.WaitUntil(() => operation.IsDone);
                }

                mts.ForceEnd();
                _InGameExit();

                isReload = true;
                await MissionInitialize();
                await UniTask.DelayFrame(0);

                // The exit callback re-enables updates, pausing and death; the loading screen exit
                // is requested only after initialization has finished.
                persistentUIController.StartExitLoadingSequence(() =>
                {
                    isUpdate = true;
                    isUpdateScript = false;
                    isPause = false;
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                    SetPlayerCanDie(true);
                }, true);

                // After 2 s, non-respawn reloads show the continue icon count again.
                await UniTask.Delay(2000);

                if (isRespawn == false)
                {
                    CartridgeBase<BattleUIManager>.Instance.battleController.InGameUIController.RequestShowContinueIconCount(ExtraLifeCount, false);
                }
            }

            /// <summary>
            /// ミッション初期化
            /// </summary>
            public async UniTask MissionInitialize()
            {
                // Builds or rebuilds the mission, with state held at LOADING until the last step.
                // A local copy of isReload selects the path: a fresh start creates the stage,
                // layout root, UI and buddy caches and plays the opening, while a reload keeps the
                // stage and recreates actors. Within reloads, m_reloadInfo chooses respawn (listed
                // types recreated, respawn messages replayed, time and lives kept), recovery
                // (revive messages replayed, a life spent, backup restored) or full retry (lives,
                // time, money and snapshot reset).
                await UniTask.WaitUntil(() => CartridgeBase<EffectPlayer>.Instance.IsReadyToPlay());

                state = MISSION_STATE.LOADING;

                var dataTable = GameFrame.GetCartridge<DataTable>();
                var stageTable = dataTable.GetTable<DataTableStage>();
                var stageSectTable = dataTable.GetTable<DataTableStageSection>();
                var missionTable = dataTable.GetTable<DataTableMission>();

                float _loadStartTime = Time.unscaledTime;

                // isReload is consumed here; isReloading stays true until near the end, so
                // registration calls are ignored and the opening sequence is skipped.
                bool _isReload = isReload;
                isReloading = isReload;
                isReload = false;

                if (_isReload == false)
                {
                    hasExperiencedGameOver = false;
                }

                isUpdateScript = false;
                isRealtimeCutin = false;

                // Actor unique IDs restart except on a respawn, where surviving actors keep
                // theirs.
                if (m_reloadInfo.isRespawn == false)
                {
                    CartridgeBase<ActorManager>.Instance.InitializeUniqCounter();
                }

                // missionInfo takes the request made by GotoMission and drives every difficulty
                // lookup below.
                missionInfo = missionRequest;
                missionData.missionData = missionTable.Data(missionInfo.Id);

                GameManager.Instance.MissionDifficult = missionInfo.difficult;
                GameManager.Instance.MissionBaseLevel = baseLevel;
                GameManager.Instance.MissionResult.SetBorder(missionData.missionData.resultBorder, missionInfo.difficult);

                // Reward weapon per difficulty; unknown difficulties use the Normal column.
                switch (missionInfo.difficult)
                {
                    default:
                    case DataTableDifficulty.ID.Normal:
                        GameManager.Instance.MissionGetWeaponId = (DataTableWeapon.ID)missionData.missionData.getWeaponIdN;
                        break;
                    case DataTableDifficulty.ID.Hard:
                        GameManager.Instance.MissionGetWeaponId = (DataTableWeapon.ID)missionData.missionData.getWeaponIdH;
                        break;
                    case DataTableDifficulty.ID.Demonic:
                        GameManager.Instance.MissionGetWeaponId = (DataTableWeapon.ID)missionData.missionData.getWeaponIdD;
                        break;
                }

                // The defeat count is snapshotted on fresh starts and non-respawn reloads, not on
                // respawns.
                if (m_reloadInfo.isRespawn == false)
                {
                    var cumulativeInformation = CartridgeBase<SaveDataOrganizer>.Instance.saveData.cumulativeInformation;
                    GameManager.Instance.NumberOfDefeatsBeforeMission = (int)cumulativeInformation.NumberOfDefeats;
                }

                await CartridgeBase<ActorManager>.Instance.LoadALLGimmick();

                // A fresh start resets the revive flag; a non-respawn reload sets it to whether
                // this is a recovery; respawns leave it unchanged.
                if (_isReload == false)
                {
                    hasRevivedDuringMission = false;
                }
                else if (m_reloadInfo.isRespawn == false)
                {
                    hasRevivedDuringMission = m_reloadInfo.isRecovery;
                }

                if (_isReload == false)
                {
                    // First load only: initializes the cut-in managers, creates and registers the
                    // stage, replaces the reload info, creates the persistent layout root, and
                    // clears the default snapshot, BGM, revive points, lives and mission points.
                    CartridgeBase<SpSkillCutInManager>.Instance.Initialize();
                    CartridgeBase<RealTimeCutInSystemManager>.Instance.Initialize();

                    curStage = new BattleStage();
                    stage.Add(curStage);
                    // A fresh ReloadInfo discards messages and flags left over from a previous
                    // mission.
                    m_reloadInfo = new ReloadInfo();

                    var layoutSceneObject = new GameObject();
                    layoutSceneObject.name = "LayoutSceneObject";
                    UnityEngine.Object.DontDestroyOnLoad(layoutSceneObject);
                    m_layoutSceneObject = layoutSceneObject;

                    dspSnapshot = null;
                    bgmId = DataTableBGM.ID.NONE;

                    GameManager gm = CartridgeBase<GameManager>.Instance;
                    gm.reviveDefaultPoint = null;
                    gm.revivePoint = null;
                    InitExtraLifeCount();

                    gm.MissionPointCentral = null;
                    gm.MissionPointPosition0 = null;
                    gm.MissionPointPosition1 = null;
                    gm.MissionPointPosition2 = null;
                    gm.MissionPointPosition3 = null;
                }
                else if (m_reloadInfo.isRespawn == false)
                {
                    // Non-respawn reload: recorded respawn messages are cleared, then a recovery
                    // spends a life while a full retry resets lives and camera distance, and the
                    // icon count is refreshed.
                    m_reloadInfo.messageRespawn.Clear();
                    if (m_reloadInfo.isRecovery)
                    {
                        LoseExtraLife();
                    }
                    else
                    {
                        InitExtraLifeCount();
                        SetInitialCameraDistance();
                    }
                    CartridgeBase<BattleUIManager>.Instance.battleController.InGameUIController.RequestShowContinueIconCount(ExtraLifeCount, false);
                }

                missionData.missionData = missionTable.Data(missionInfo.Id);
                // The mission row is read again; its stage and section IDs resolve the stage scene
                // and the section number to load.
                var stageID = (DataTableStage.ID)missionData.missionData.stageSceneID;
                int sectNo = stageSectTable.Data((DataTableStageSection.ID)missionData.missionData.stageSectionSceneID).sectionNo;
                stageTable.Data(stageID);

                // 難易度別の配置シーン
                string transKey = missionData.missionData.transSceneKey;
                // Hard and Demonic use their own layout key only when it is set; otherwise the
                // common key is used.
                switch (missionInfo.difficult)
                {
                    case DataTableDifficulty.ID.Hard:
                        if (string.IsNullOrEmpty(missionData.missionData.transSceneKeyH) == false)
                        {
                            transKey = missionData.missionData.transSceneKeyH;
                        }
                        break;
                    case DataTableDifficulty.ID.Demonic:
                        if (string.IsNullOrEmpty(missionData.missionData.transSceneKeyD) == false)
                        {
                            transKey = missionData.missionData.transSceneKeyD;
                        }
                        break;
                }

                if (_isReload == false)
                {
                    DataTableMission.DataPack missionDataPack = missionData.missionData;
                    GameManager.Instance.SetBuddyOpen(BuddyType.A, missionDataPack.enableBuddyA);
                    GameManager.Instance.SetBuddyOpen(BuddyType.B, missionDataPack.enableBuddyB);
                    GameManager.Instance.SetBuddyOpen(BuddyType.C, missionDataPack.enableBuddyC);

                    // startingBuddy holds two specific values that select buddy B or C; every
                    // other value, zero included, selects A.
                    switch (missionDataPack.startingBuddy)
                    {
                        case -539375092:
                            GameManager.Instance.activeBuddy = BuddyType.B;
                            break;
                        case -1521964809:
                            GameManager.Instance.activeBuddy = BuddyType.C;
                            break;
                        default:
                            GameManager.Instance.activeBuddy = BuddyType.A;
                            break;
                    }

                    // Money earned in the mission restarts at 0 on fresh starts and non-respawn
                    // reloads, but not on respawns.
                    GameManager.Instance.MoneyInGame = 0;
                }
                else if (m_reloadInfo.isRespawn == false)
                {
                    GameManager.Instance.MoneyInGame = 0;
                }

                // A camera actor is created only when none exists yet.
                if (GameFrame.GetCartridge<WorldObjects>().camera == null)
                {
                    await MissionUnitility.CreateActor(DataTableActor.ID.CAMERA, null, true);
                }

                if (_isReload == false)
                {
                    // Pre-caches one instance of each buddy actor on first load, then sets the
                    // sequence pause while the stage loads.
                    await _LoadActor();
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                    CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;
                }

                if (_isReload == false)
                {
                    // The section receiver is registered once per object; then the base stage and
                    // its section are loaded with the app cancel token.
                    SetLoadStageSectionReciver();
                    curStage.loadStageSystem.Register(new LoadStage.LoadStageParameter { stageId = stageID, sectionNo = sectNo });
                    await curStage.loadStageSystem.Entry(GameFrame.appCancelToken);

                    // If nothing has set the post-processing volume yet, the first Volume found
                    // under the base scene's roots is used; the warning is logged whenever this
                    // branch runs.
                    if (GameManager.Instance.volume == null)
                    {
                        Scene baseScene = curStage.loadStageSystem.BaseScene;
                        foreach (GameObject root in baseScene.GetRootGameObjects())
                        {
                            var volume = root.GetComponentInChildren<UnityEngine.Rendering.Volume>();
                            if (volume != null)
                            {
                                GameManager.Instance.volume = volume;
                                break;
                            }
                        }
                        Debug.LogWarning("Volume情報が設定されなかったため検索しました");
                    }
                }

                float _loadStageSceneEndTime = Time.unscaledTime;

                // 配置シーン読み込み
                if (string.IsNullOrEmpty(transKey) == false)
                {
                    // The layout scene address is the key with an underscore in front, loaded
                    // additively at priority 100 and polled each frame until done.
                    transKey = ZString.Format("_{0}", transKey);
                    var operation = Addressables.LoadSceneAsync(transKey, LoadSceneMode.Additive, true, 100);
                    while (operation.IsDone == false)
                    {
                        await UniTask.DelayFrame(1);
                    }

                    curStage.layoutScene = operation.Result;
                    Scene layoutScene = operation.Result.Scene;

                    // Objects in active sections are switched off while layout actors are created;
                    // they are switched on again after the section work.
                    ResetActiveObjectOnChangeSection(false);

                    // On reload only RawData roots move under the persistent layout root; a fresh
                    // load moves every root there, so the layout objects survive the layout
                    // scene's unload.
                    if (_isReload)
                    {
                        foreach (GameObject root in layoutScene.GetRootGameObjects())
                        {
                            if (string.Compare("RawData", root.name) == 0)
                            {
                                root.transform.parent = m_layoutSceneObject.transform;
                            }
                        }
                    }
                    else
                    {
                        foreach (GameObject root in layoutScene.GetRootGameObjects())
                        {
                            root.transform.parent = m_layoutSceneObject.transform;
                        }
                    }
                }

                // The default snapshot is applied on fresh starts and full retries; respawns and
                // revives keep the current one.
                if (_isReload == false)
                {
                    dspSnapshotCounter = 0;
                    AttachDspSnapshot();
                }
                else if (m_reloadInfo.isRespawn == false && m_reloadInfo.isRecovery == false)
                {
                    dspSnapshotCounter = 0;
                    AttachDspSnapshot();
                }

                if (_isReload == false)
                {
                    m_missionAttackTicketManager = new MissionAttackTicketManager();
                }

                float _loadLayoutSceneEndTime = Time.unscaledTime;

                await CreateInitSetActor();
                AssociateGroup();

                // Elapsed time resets on every path except a respawn.
                if (_isReload == false || m_reloadInfo.isRespawn == false)
                {
                    MissionRestTime = 0F;
                }

                // Buddy item supplies refill on fresh starts and full retries; a recovery restores
                // the backed-up revive info instead.
                if (_isReload == false)
                {
                    GameManager.Instance.RefillAllBuddyItemSupplies();
                }
                else if (m_reloadInfo.isRespawn == false)
                {
                    if (m_reloadInfo.isRecovery)
                    {
                        m_reloadInfo.m_reviveInfo.pop();
                    }
                    else
                    {
                        GameManager.Instance.RefillAllBuddyItemSupplies();
                    }
                }

                float _loadActorEndTime = Time.unscaledTime;

                // The battle UI is built only on first load; reloads show it again, and
                // non-respawn reloads also clear tracked bosses.
                if (_isReload == false)
                {
                    await _LoadMenu();
                }
                else
                {
                    CartridgeBase<BattleUIManager>.Instance.battleController.InGameUIController.RequestSetVisible(true);
                    PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
                    if (m_reloadInfo.isRespawn == false)
                    {
                        CartridgeBase<BattleUIManager>.Instance.bossGroupPane.ClearTrackedBosses();
                    }
                }

                await UniTask.DelayFrame(4);

                // Reload tail: replays recorded messages and places the player at the stored
                // transform, enforces the respawn minimum wait, requests the drop-return act, then
                // waits out any section change before switching section objects back on.
                if (_isReload)
                {
                    if (m_reloadInfo.isRespawn)
                    {
                        // Respawn: every recorded message is sent again so rebuilt objects reach
                        // their recorded state; a recovery respawn also refills HP and sets the
                        // player idle.
                        foreach (MessageData message in m_reloadInfo.messageRespawn)
                        {
                            message.SendMessage();
                        }

                        var respawnPlayer = CartridgeBase<WorldObjects>.Instance.player;
                        if (respawnPlayer != null)
                        {
                            SetActorTransform(respawnPlayer, m_reloadInfo.position, m_reloadInfo.rotation);
                            if (m_reloadInfo.isRecovery)
                            {
                                var recoveryPlayer = CartridgeBase<WorldObjects>.Instance.player;
                                recoveryPlayer.parameter.actorParameter.hp.Full();
                                recoveryPlayer.actPlayback.RequestAct(DataTableAct.ID.IDLE, false);
                            }
                        }
                    }
                    else if (m_reloadInfo.isRecovery)
                    {
                        // Revive: revive messages are sent again and appended to the respawn list,
                        // so a later respawn replays them too.
                        foreach (MessageData message in m_reloadInfo.messageRevive)
                        {
                            message.SendMessage();
                            m_reloadInfo.messageRespawn.Add(message);
                        }

                        var revivePlayer = CartridgeBase<WorldObjects>.Instance.player;
                        if (revivePlayer != null)
                        {
                            SetActorTransform(revivePlayer, m_reloadInfo.position, m_reloadInfo.rotation);
                        }
                    }

                    // 落下復帰は最低待ち時間を確保
                    float respawnSeconds = Constants.kRespawnSeconds;
                    // A plain fall respawn lasts at least kRespawnSeconds from the load start,
                    // ignoring time scale: with 1.5 s and 0.4 s already elapsed, remain is 1.1 and
                    // the delay is 1100 ms. Longer loads skip the wait.
                    if (m_reloadInfo.isRespawn && m_reloadInfo.isRecovery == false)
                    {
                        float elapsed = Time.unscaledTime - _loadStartTime;
                        float remain = respawnSeconds - elapsed;
                        if (remain > 0F)
                        {
                            await UniTask.Delay((int)(remain * 1000F), true);
                        }
                    }

                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                    CartridgeBase<TimeKeeper>.Instance.isPause = false;

                    var player = CartridgeBase<WorldObjects>.Instance.player;
                    player.actPlayback.RequestAct(DataTableAct.ID.DROP_RETURN, false);

                    // Respawns reset fall state and full retries clear buddy detail effects;
                    // revives do neither.
                    if (m_reloadInfo.isRespawn)
                    {
                        player.parameter.playerParameter.FallReStartInitialize();
                    }
                    else if (m_reloadInfo.isRecovery == false)
                    {
                        GameManager.Instance.RequestBuddyDetailEffectClean();
                    }

                    await UniTask.DelayFrame(4);

                    // If a section change is running, the player is hidden and placed at the
                    // reload transform, or at the spawn for a full retry, until the change
                    // finishes.
                    if (isChangeSection)
                    {
                        player.SetActive(false);
                        if (m_reloadInfo.isRespawn || m_reloadInfo.isRecovery)
                        {
                            SetActorTransform(player, m_reloadInfo.position, m_reloadInfo.rotation);
                        }
                        else
                        {
                            Transform spawnTransform = GameManager.Instance.spawn.transform;
                            SetActorTransform(player, spawnTransform.position, spawnTransform.rotation);
                        }
                    }

                    await UniTask.WaitUntil(() => isChangeSection == false);

                    ResetActiveObjectOnChangeSection(true);
                    player.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.STAGE_SECTION, false);

                    // A player still inactive at this point is switched on with the snapshot
                    // counter reset and the default snapshot applied.
                    if (player.IsActive() == false)
                    {
                        dspSnapshotCounter = 0;
                        AttachDspSnapshot();
                        player.SetActive(true);
                    }
                }
                else
                {
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                    CartridgeBase<TimeKeeper>.Instance.isPause = false;
                    CartridgeBase<WorldObjects>.Instance.player.actPlayback.RequestAct(DataTableAct.ID.DROP_RETURN, false);
                }

                CartridgeBase<WorldObjects>.Instance.player.controller.InitializeStepMaterialList();

                // Lives are reset on fresh starts and full retries; respawns and revives keep the
                // count, and a revive has already spent one.
                if (_isReload == false)
                {
                    InitExtraLifeCount();
                }
                else if (m_reloadInfo.isRespawn == false && m_reloadInfo.isRecovery == false)
                {
                    InitExtraLifeCount();
                }

                if (_isReload == false)
                {
                    SetInitialCameraDistance();
                }

                // Reloads send a camera switch with argument 1 before the camera is reset behind
                // the player.
                if (isReloading)
                {
                    GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, 1));
                }

                ResetInGameCamera();

                // Buddy生成
                if (m_reloadInfo.isRespawn == false)
                {
                    // Except on a respawn, a buddy of the active type is created hidden and
                    // flagged safetyActive, 1.5 units to the player's right: rotating forward by
                    // 90° about Y gives the right vector, so a player at the origin facing +Z puts
                    // it at (1.5, 0, 0).
                    var playerActor = CartridgeBase<WorldObjects>.Instance.player;
                    DataTableActor.ID buddyActorID = GameManager.BuddyActorID(GameManager.Instance.activeBuddy);
                    Actor buddy = await CartridgeBase<ActorManager>.Instance.CreateActor(buddyActorID, false, true);
                    buddy.gameObject.SetActive(false);
                    buddy.safetyActive = true;

                    Vector3 side = Quaternion.Euler(0F, 90F, 0F) * playerActor.transform.forward;
                    buddy.transform.position = playerActor.transform.position + side * 1.5F;
                }

                if (isReloading == false)
                {
                    // Voice sheets, plus any boss sheets added during actor creation, are
                    // requested only outside reloads, after earlier sound loading has finished.
                    seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_ENEMY);
                    seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_GENERAL);
                    seSheets.Add(DataTableSESheet.ID.VCE_TUTORIAL);

                    await UniTask.WaitUntil(() => SoundPlayerGF.Instance.IsLoading == false);
                    seSheets.Load();
                }

                bool isStartSkip = false;
                if (isReloading)
                {
                    isStartSkip = true;
                }

                // Reload flags are cleared here, so each later reload must set them again;
                // wasRespawn keeps the value for the BGM decision below.
                bool wasRespawn = m_reloadInfo.isRespawn;
                m_reloadInfo.isRespawn = false;
                m_reloadInfo.isRecovery = false;

                isLoaded = true;
                Debug.Log("MissionSystem finish load.");

                // Phase timings in unscaled seconds: total, stage scenes, layout scene, actors,
                // and UI.
                float _loadEndTime = Time.unscaledTime;
                Debug.Log(string.Format(
                    "ロード時間 {0}秒\nマップ {1}秒\n配置 {2}秒\nアクター{3}秒\nUI{4}秒",
                    _loadEndTime - _loadStartTime,
                    _loadStageSceneEndTime - _loadStartTime,
                    _loadLayoutSceneEndTime - _loadStageSceneEndTime,
                    _loadActorEndTime - _loadLayoutSceneEndTime,
                    _loadEndTime - _loadActorEndTime));

                // BGM
                DataTableBGM.ID missionBgm = (DataTableBGM.ID)missionData.missionData.bgmList[0];
                // The BGM is the first entry of the mission's list unless the options override the
                // battle track. It becomes the default and restarts on every load except a
                // respawn, which keeps the current music.
                var overrideBgm = DataTableExtensions.GetBGMIDIfOverridden(CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.BattleBGMOverrideIndex);
                if (overrideBgm.HasValue)
                {
                    missionBgm = overrideBgm.Value;
                }
                SetDefaultBGM(missionBgm);

                if (wasRespawn == false)
                {
                    SoundPlayerGF.Instance.StopAllBGM();
                    if (bgmId != DataTableBGM.ID.NONE)
                    {
                        await UniTask.WaitUntil(() => SoundPlayerGF.Instance.IsLoading == false);
                        SoundPlayerGF.Instance.PlayBGMFromTableID(bgmId);
                    }
                }

                await UniTask.WaitUntil(() => SoundPlayerGF.Instance.IsLoading == false);

                EnvironmentSE._isStaticUpdate = true;
                isReloading = false;

                // Reloads go straight to MISSION with input on; fresh loads enter START, clear
                // wetness when the mission asks for it, and run the opening sequence.
                if (isStartSkip)
                {
                    GameManager.Instance.UseInMissionInputBindings = true;
                    state = MISSION_STATE.MISSION;
                    state_req = MISSION_STATE.MISSION;
                    timer = 0F;
                }
                else
                {
                    isPause = false;
                    isUpdateScript = false;
                    state = MISSION_STATE.START;
                    state_req = MISSION_STATE.MISSION;
                    timer = 0F;

                    if (missionData.missionData.wetState)
                    {
                        CartridgeBase<WorldObjects>.Instance.player.parameter?.detailEffectParameter?.wet.Zero();
                    }

                    _UpdateMissionStart().Forget();
                }
            }

            bool isCallbackRegist = false;
            /// <summary>
            /// Second subscriber to game manager messages, registered once. It handles only
            /// stage-crossing messages caused by the player, and ignores them when there is no
            /// stage, during a realtime cut-in, and after the result.
            /// </summary>
            void SetLoadStageSectionReciver()
            {
                if (isCallbackRegist == true)
                {
                    return;
                }

                isCallbackRegist = true;

                // 受信
                GameManager.Instance.Reciver().Subscribe
                (
                async packet => {
                    if (curStage == null)
                    {
                        return;
                    }
                    if (isRealtimeCutin)
                    {
                        return;
                    }

                    // ミッションクリア終了時の次シーン切り替えは除外
                    if (state == MISSION_STATE.RESULT_AFTER)
                    {
                        return;
                    }

                    switch (packet.id)
                    {
                        case DataTableMessage.ID.InGameEvent_AcrossStage:
                            {
                                AcrossStageSection ass = packet.argReference0 as AcrossStageSection;
                                // argReference0 carries the crossing's section data and
                                // argReference1 the crossing actor; only the player triggers a
                                // section change.
                                var actor = packet.argReference1 as Actor;

                                switch (actor.worldObject.objectType)
                                {
                                    case DataTableWorldObject.ID.PLAYER:
                                        {
                                            // Outside loading, the section number switches first
                                            // and objects of the old active sections are switched
                                            // off, then ChangeSection loads. The loading state is
                                            // read again afterwards because it may have changed
                                            // across the await.
                                            bool isLoadingState = state == MISSION_STATE.LOADING;
                                            isChangeSection = true;

                                            // セクション切り替え
                                            if (isLoadingState == false)
                                            {
                                                // セクションNoだけ切替
                                                curStage.loadStageSystem.ChangeSectionOnlySectionNo(ass.param);

                                                // 対象セクションフラグを無効化
                                                ResetActiveObjectOnChangeSection(false);
                                            }

                                            // セクション切り替え
                                            await curStage.loadStageSystem.ChangeSection(ass.param, isLoadingState, GameFrame.appCancelToken);

                                            isLoadingState = state == MISSION_STATE.LOADING;

                                            Debug.Log($"ChangeSection No[{ass.param.sectNo}]");

                                            // 入らない判定
                                            if (isLoadingState == false)
                                            {
                                                ResetActiveObjectOnChangeSection(true);
                                            }

                                            // Clearing the flag releases the waits in
                                            // CreateInitSetActor and MissionInitialize.
                                            isChangeSection = false;
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                }
                );
            }

            /// <summary>
            /// Applies the active flag to world objects according to the stage's currently active
            /// section numbers.
            /// </summary>
            private void ResetActiveObjectOnChangeSection(bool active)
            {
                List<int> activeSection = curStage.loadStageSystem.GetActiveSectionNo();
                CartridgeBase<WorldObjects>.Instance.AllWorldObjectCheckSelection(activeSection, active);
            }

            /// <summary>
            /// 初期配置Actorの生成
            /// </summary>
            private async UniTask CreateInitSetActor()
            {
                // Creates every positioning marked for initial placement. On a respawn, each
                // candidate's type is probed with an unregistered instance and only types in the
                // reload list are created. Boss actors add their voice sheets, and every created
                // actor adds the event voice sheet.
                Actor player = null;
                bool isCreatePlayer = false;

                foreach (MissionActorPositioning actorPosition in curStage.position)
                {
                    if (actorPosition.IsInitSet() == false)
                    {
                        continue;
                    }

                    if (m_reloadInfo.isRespawn)
                    {
                        // リスポーン時は再生成対象のみ
                        bool isSkip = true;
                        var manager = GameFrame.GetCartridge<ActorManager>();
                        DataTableActor.ID actorID = actorPosition.GetActorIDMission(missionInfo.difficult);
                        Actor checkActor = await manager.CreateActorNoRegist(actorID);
                        if (checkActor != null)
                        {
                            WorldObject worldObject = checkActor.worldObject;
                            if (m_reloadInfo.IsPlayerSpawn && worldObject.objectType == DataTableWorldObject.ID.PLAYER_SPAWN)
                            {
                                isSkip = false;
                            }
                            if (m_reloadInfo.IsGimmickReload && worldObject.objectType == DataTableWorldObject.ID.GIMMICK)
                            {
                                isSkip = false;
                            }
                            if (m_reloadInfo.IsEnemyReload && worldObject.objectType == DataTableWorldObject.ID.ENEMY)
                            {
                                isSkip = false;
                            }
                            if (m_reloadInfo.IsPlayerReload && worldObject.objectType == DataTableWorldObject.ID.PLAYER)
                            {
                                isSkip = false;
                            }
                        }

                        if (isSkip)
                        {
                            continue;
                        }
                    }

                    // A positioning that yields no actor is skipped.
                    Actor actor = await actorPosition.CreateActor(true);
                    if (actor == null)
                    {
                        continue;
                    }

                    if (actor.actorType == DataTableActorType.ID.PLAYER)
                    {
                        player = actor;
                        isCreatePlayer = true;
                    }

                    // ボス用ボイスシート
                    switch (actor.actorID)
                    {
                        case DataTableActor.ID.ENEMY_BOSS_0001_A_LV1:
                            seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_NOBUNAGA_HUMAN);
                            break;
                        case DataTableActor.ID.ENEMY_BOSS_0002_A_LV1:
                        case DataTableActor.ID.ENEMY_BOSS_0002_B_LV1:
                        case DataTableActor.ID.ENEMY_BOSS_0002_C_LV1:
                            seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_NOBUNAGA_DEMON);
                            break;
                        case DataTableActor.ID.ENEMY_BOSS_0003_A_LV1:
                            seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_KENSHIN);
                            break;
                        case DataTableActor.ID.ENEMY_BOSS_0004_A_LV1:
                            seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_SHINGEN);
                            break;
                    }
                    seSheets.Add(DataTableSESheet.ID.VCE_BATTLE_EVENT);
                }

                // The player gets safetyActive and three frames to settle.
                if (player != null)
                {
                    player.safetyActive = true;
                    await UniTask.DelayFrame(3);
                }

                // Waits for any running section change; a fresh load then switches active sections
                // back on, but only when the player was created.
                await UniTask.WaitUntil(() => isChangeSection == false);

                if (isCreatePlayer && isReloading == false)
                {
                    ResetActiveObjectOnChangeSection(true);
                }
            }

            /// <summary>
            /// グループ・ウェーブ・配置の関連付け
            /// </summary>
            private void AssociateGroup()
            {
                // Links each group's chief, waves and positionings back to their group and wave;
                // null waves or positionings are logged and skipped.
                foreach (MissionActorGroup group in curStage.group)
                {
                    group.chief.Group = group;
                    foreach (MissionActorWave wave in group.Wave)
                    {
                        if (wave == null)
                        {
                            Debug.LogError($"Group{group.name} で空のWave情報が設定されている可能性があります", group);
                            continue;
                        }

                        wave.Group = group;
                        foreach (MissionActorPositioning positioning in wave.Actor)
                        {
                            if (positioning == null)
                            {
                                Debug.LogError($"Group{group.name} Wave{wave.name} で空の配置情報が設定されている可能性があります", wave);
                                continue;
                            }

                            positioning.Group = group;
                            positioning.Wave = wave;
                        }
                    }
                }
            }

            private MissionActorPositioning GetPositioning(Actor actor)
            {
                // Returns the positioning stored on an enemy AI brain; other brains give null.
                // actor.brain must be non-null.
                var brain = actor.brain.brainClass;
                if (brain is AIEnemyBase)
                {
                    return (brain as AIEnemyBase).positioning;
                }
                return null;
            }

            public static void SetActorTransform(Actor actor, Vector3 position, Quaternion rotation)
            {
                // Moves both the transform and the rigidbody and zeroes velocity, so a respawned
                // body does not keep its falling speed.
                actor.transform.position = position;
                actor.transform.rotation = rotation;
                if (actor.unityRigidbody != null)
                {
                    actor.unityRigidbody.position = position;
                    actor.unityRigidbody.velocity = Vector3.zero;
                }
            }

            public void ResetInGameCamera()
            {
                // Places the camera 5 units behind and 5 units above the player, looking at the
                // player's position; a player at the origin facing +Z gives a camera at (0, 5,
                // -5). Does nothing without a camera or a player.
                var camera = CartridgeBase<WorldObjects>.Instance.camera;
                var player = CartridgeBase<WorldObjects>.Instance.player;
                if (camera != null && player != null)
                {
                    InGameCamera inGameCamera = camera.GetComponent<InGameCamera>();
                    Vector3 target = player.transform.position;
                    Vector3 cameraPosition = player.transform.position;
                    cameraPosition += -player.transform.forward * 5F;
                    cameraPosition += player.transform.up * 5F;
                    inGameCamera.ResetCamera(cameraPosition, target);
                }
            }

            public void StartCameraWallCare()
            {
                // Starts wall handling on the camera's InGameCamera; a missing camera or component
                // is ignored.
                var camera = CartridgeBase<WorldObjects>.Instance.camera;
                if (null == camera)
                {
                    return;
                }

                InGameCamera inGameCamera = camera.GetComponent<InGameCamera>();
                if (null == inGameCamera)
                {
                    return;
                }

                inGameCamera.StartWallCare();
            }

            public void EntryScript(MissionScriptableObject scriptObject)
            {
                // Replaces the stage script and sets it up from the given asset; it needs a
                // current stage.
                curStage.script = new MissionScript();
                curStage.script.Setup(scriptObject);
            }

            public void SetDefaultBGM(DataTableBGM.ID _bgmId)
            {
                bgmId = _bgmId;
            }

            public DataTableBGM.ID GetDefaultBGM()
            {
                return bgmId;
            }

            /// <summary>
            /// Default snapshot restored when no snapshot zone is occupied and applied on fresh
            /// starts.
            /// </summary>
            public void SetDefaultSnapshot(StageDSPSnapshot dspSnapshotObject)
            {
                dspSnapshot = dspSnapshotObject;
            }

            public void EntryNavMeshSurface(MissionNavMeshSurface navMeshSurface)
            {
                // Surfaces registered here are baked together by BuildNavMesh.
                curStage.navMeshSurfaces.Add(navMeshSurface);
            }

            public void BuildNavMesh()
            {
                foreach (MissionNavMeshSurface navMeshSurface in curStage.navMeshSurfaces)
                {
                    navMeshSurface.Bake();
                }
            }

            /// <summary>
            /// 宝箱ID取得
            /// </summary>
            public DataTableTreasureBox.ID GetTBoxID(int index)
            {
                // Maps a treasure index to an ID from the difficulty's list, using Normal for
                // unknown difficulties. Out-of-range indexes, negative ones included, log an error
                // and return NONE: index 3 in a 3-item list returns NONE.
                int[] tboxItems = null;
                switch (missionInfo.difficult)
                {
                    default:
                    case DataTableDifficulty.ID.Normal:
                        tboxItems = missionData.missionData.tboxItemN;
                        break;
                    case DataTableDifficulty.ID.Hard:
                        tboxItems = missionData.missionData.tboxItemH;
                        break;
                    case DataTableDifficulty.ID.Demonic:
                        tboxItems = missionData.missionData.tboxItemD;
                        break;
                }

                if (index < 0 || tboxItems.Length <= index)
                {
                    Debug.LogError("宝箱のindexが範囲外を指定しています");
                    return DataTableTreasureBox.ID.NONE;
                }

                return (DataTableTreasureBox.ID)tboxItems[index];
            }

            public void TalkEvent(DataTableTalkEvent.ID id, bool _isFadein)
            {
                // Starts the talk event sequence without awaiting it.
                _TalkEventUpdate(id, _isFadein).Forget();
            }

            public void RealtimeCutinEvent(DataTableRealTimeCutIn.ID id)
            {
                // Starts the cut-in sequence without awaiting it.
                _RealtimeCutinUpdate(id).Forget();
            }

            /// <summary>
            /// 指定番号の復帰ポイントへワープ
            /// </summary>
            public void WarpRevivePoint(int no)
            {
                // Finds the no-th revive-type spawn, counting from 0 in list order. If fewer
                // exist, the last one found is used, so no 5 with three revive points warps to the
                // third. It sends that point's receive message and respawns the player there
                // without recovery; with no revive points nothing happens.
                int count = 0;
                LinkedList<Actor> spawnList = CartridgeBase<WorldObjects>.Instance.playerSpawnList;
                Actor revivePoint = null;
                foreach (Actor spawn in spawnList)
                {
                    if (spawn.actorID == DataTableActor.ID.PLAYER_REVIVE)
                    {
                        revivePoint = spawn;
                        if (no == count++)
                        {
                            break;
                        }
                    }
                }

                if (revivePoint != null)
                {
                    DataTableMessage.ID messageID = revivePoint.layoutParameter.reciveMessageID;
                    GameManager.Instance.Send(new GameManagerMessage.Packet(messageID, 0));
                    RespawnPlayer(revivePoint.transform, false);
                }
            }

            private async UniTask _LoadMenu()
            {
                // Builds the battle UI and then turns off the standard aspect ratio flag.
                await CartridgeBase<BattleUIManager>.Instance.CraeteUI(false);
                CartridgeBase<BattleUIManager>.Instance.battleController.InGameUIController.IsAspectRatioStandard = false;
            }

            private async UniTask _LoadActor()
            {
                // Caches one instance of each buddy actor type in turn.
                await _LoadActor(DataTableActor.ID.BUDDY_A, 1);
                await _LoadActor(DataTableActor.ID.BUDDY_B, 1);
                await _LoadActor(DataTableActor.ID.BUDDY_C, 1);
            }

            private async UniTask _LoadActor(DataTableActor.ID id, int chacheNum)
            {
                await GameFrame.GetCartridge<ActorManager>().AdjustCache(id, chacheNum);
            }

            private void _RemoveActor()
            {
                // Removes all managed and unmanaged actors and their caches, then clears instance
                // tracking, every stage's positionings and the stage list itself.
                var manager = GameFrame.GetCartridge<ActorManager>();
                if (manager != null)
                {
                    manager.RemoveActorAll(true);
                    manager.DeleteCacheAll();
                    manager.RemoveAllUnManagedActor(true);
                }

                instanceActor.Clear();

                foreach (BattleStage battleStage in stage)
                {
                    battleStage.position.Clear();
                }
                stage.Clear();
            }

            public void RemoveActor()
            {
                _RemoveActor();
            }

            public void RequestActor(MissionActorPositioning missionActorPositioning)
            {
                // Registration is ignored while reloading, so the positionings, groups and waves
                // gathered on the first load are kept.
                if (isReloading)
                {
                    return;
                }
                curStage.position.Add(missionActorPositioning);
            }

            public void EntryGroup(MissionActorGroup group)
            {
                if (isReloading)
                {
                    return;
                }
                curStage.group.Add(group);
            }

            public void EntryWave(MissionActorWave wave)
            {
                if (isReloading)
                {
                    return;
                }
                curStage.wave.Add(wave);
            }

            public App.ActorCartridge.Actor FindActor(int actorUniqueID)
            {
                // Linear search by unique ID; returns null when the actor is not tracked.
                foreach(var actor in instanceActor)
                {
                    if(actor.actorUniqID == actorUniqueID)
                    {
                        return actor;
                    }
                }
                return null;
            }

            public App.ActorCartridge.Actor FindActor(string actorName)
            {
                // Finds the first positioning with the given name and looks up its actor by unique
                // ID; null if no positioning matches or the actor is gone.
                foreach(var position in curStage.position)
                {
                    if( actorName.Equals(position.positionName) )
                    {
                        return FindActor(position.actorUnipueID);
                    }
                }
                return null;
            }

            /// <summary>
            /// Actor生成（自動）
            /// </summary>
            /// <param name="ID"></param>
            /// <param name="position"></param>
            /// <param name="active"></param>
            /// <returns></returns>
            public async UniTask<Actor> CreateActor(DataTableActor.ID ID, MissionActorPositioning position, bool active)
            {
                // Creates an actor at an optional positioning. It sets idle (except gate props),
                // assigns the section and initial activity, applies layout parameters including
                // treasure money, tracks the actor in instanceActor, and wires enemy or gate
                // brains. A missing key or a null reference is logged and gives null.
                Actor actor = null;
                // Gate props skip the idle request here and get their own act reset at the end.
                bool isGate = 
                ID == DataTableActor.ID.GIMMICK_PROP_MON_000 || 
                ID == DataTableActor.ID.GIMMICK_PROP_MON_010 || 
                ID == DataTableActor.ID.GIMMICK_PROP_MON_020;

                try
                {
                    var manager = GameFrame.GetCartridge<ActorManager>();
                    
                    if (position != null)
                    {
                        actor = await manager.CreateActor(
                            ID, false,
                            position.transform.position, position.transform.rotation, true
                        );
                    }
                    else
                    {
                        actor = await manager.CreateActor(ID, false, true);
                    }

                    // Actorの設定箇所
                    if (actor.actPlayback != null && isGate == false)
                    {
                        // 待機設定
                        actor.actPlayback.RequestAct(
                            DataTableAct.ID.IDLE, false
                        );
                    }

                    // 生成位置決定
                    if (position != null)
                    {
                        // Placement is applied again after creation so the rigidbody also matches
                        // and its velocity is zeroed.
                        SetActorTransform(actor, position.transform.position, position.transform.rotation);
                    }

                    // セクション制御
                    if (actor.worldObject != null)
                    {
                        // A section number of -1 is computed from the actor's position. During
                        // loading only spawn points start active; afterwards an actor starts
                        // active only when its section is active, and its section-inactive flag is
                        // set to match.
                        if (position != null)
                        {
                            int sectionNo = position.GetSectionNo();
                            if (sectionNo == -1)
                            {
                                // 負数の場合は自動更新
                                sectionNo = WorldObject.GetSectionArea(actor.gameObject);
                            }

                            actor.worldObject.SetSectionNo(sectionNo);


                            var activeSection = curStage.loadStageSystem.GetActiveSectionNo();
                            bool isActivateSection = actor.worldObject.CheckSection(activeSection);

                            // プレイヤー復帰場所の時だけロード中アクティブ時
                            if (state == MISSION_STATE.LOADING)
                            {
                                active = false;
                                if (actor.worldObject.objectType == DataTableWorldObject.ID.PLAYER_SPAWN)
                                {
                                    active = true;
                                }
                            }
                            else
                            {
                                active = isActivateSection;
                            }

                            bool isEnable = actor.worldObject.CheckSection(activeSection);
                            // 所属セクションのアクティブフラグ適用
                            actor.worldObject.SetInactive(
                                    WorldObject.INACTIVE_TYPE.STAGE_SECTION,
                                    !isEnable
                                );
                        }
                    }

                    // レイアウトパラメーター設定
                    if(actor.layoutParameter != null)
                    {
                        // TBox保存データにより出現を変更
                        var itemBoxParam = position.GetComponent<LayoutParameterGimmickItemBox>();

                        // Item boxes get money only when their box ID is missing, already taken or
                        // empty: the difficulty's tboxMoney entry at index 0, 1 or 2, with 0
                        // raised to 1. A box with uncollected contents gets 0 money. A box ID of
                        // -1 maps to NONE before GetTBoxID, so it never reaches the list with a
                        // negative index.
                        if(itemBoxParam != null)
                        {
                            var tboxSaveDate = CartridgeBase<SaveDataOrganizer>.Instance.saveData.treasureBoxData;
                            int boxId = itemBoxParam.data.itemboxId;

                            // TBoxIDの取得
                            // -1でMissionTBox[-1]参照のような事故あり
                            var tboxID = 
                                boxId == -1 ? 
                                DataTableTreasureBox.ID.NONE : 
                                GetTBoxID(boxId);

                            if(
                                tboxID == DataTableTreasureBox.ID.NONE || 
                                tboxSaveDate.IsGetTreasureBox(tboxID) || 
                                tboxSaveDate.IsContentTreasureBox(tboxID) == false
                                )
                            {
                                // 空のものまたは取得済みの場合は金額を変更する
                                var diff = missionInfo.difficult;
                                int money = 100;

                                switch (diff)
                                {
                                    default:
                                    case DataTableDifficulty.ID.Normal:
                                        money = missionData.missionData.tboxMoney[0];
                                        break;
                                    case DataTableDifficulty.ID.Hard:
                                        money = missionData.missionData.tboxMoney[1];
                                        break;
                                    case DataTableDifficulty.ID.Demonic:
                                        money = missionData.missionData.tboxMoney[2];
                                        break;
                                }

                                if(money == 0)
                                {
                                    // Msn配置のT-Boxでの配置情報が金額で名前がないものもあるので0だったら1にする
                                    money = 1;
                                }

                                itemBoxParam.data.moneyNum = money;
                            }
                            else
                            {
                                itemBoxParam.data.moneyNum = 0;
                            }
                        }


                        // Copies the positioning's base layout parameters into the actor.
                        var baseParam = position.GetComponent<LayoutParameterBase>();
                        if(baseParam != null)
                        {
                            actor.layoutParameter.WriteLayoutParameter(baseParam);
                        }
                    }

                    // 擬似アクティブ
                    if (actor.worldObject.objectType == DataTableWorldObject.ID.PLAYER_SPAWN)
                    {
                        // Spawn points are switched directly; brain actors always start disabled,
                        // with the requested state kept in safetyActive; every other actor follows
                        // active directly.
                        actor.gameObject.SetActive(active);
                        actor.safetyActive = active;
                    }
                    // 擬似アクティブ
                    else if (actor.brain != null)
                    {
                        actor.gameObject.SetActive(false);
                        actor.safetyActive = active;
                    }
                    else
                    {
                        actor.gameObject.SetActive(active);
                    }

                    // 自動登録
                    instanceActor.Add(actor);
                    // Subscribed to removal so instanceActor drops the actor when the actor
                    // manager removes it.
                    actor.onRemoveActor += callbackFromActorManager;
                }
                catch (System.Collections.Generic.KeyNotFoundException e)
                {
                    Debug.LogError($"CreateActor KeyNotFoundException {ID}\nLog:\n{e}");
                    return null;
                }
                catch (NullReferenceException e)
                {
                    Debug.LogError($"CreateActor NullReferenceException {ID}\nLog:\n{e}");
                    return null;
                }

                if (actor == null)
                {
                    Debug.LogError($"actor is null {ID}");
                    return null;
                }

                // AIの設定
                if (actor.brain != null)
                {
                    // Enemy AI receives its positioning, which GetPositioning reads back; gate
                    // brains reset their pending act.
                    if(actor.brain.brainClass != null)
                    {
                        var brain = actor.brain.brainClass;
                        if(brain is AIEnemyBase)
                        {
                            (brain as AIEnemyBase).positioning = position;
                        }
                        else if (brain is ActorBrainGimmickGate)
                        {
                            (brain as ActorBrainGimmickGate).ResetRequestAct();
                        }
                    }
                }

                return actor;
            }

            /// <summary>
            /// Actor破棄（禁止）
            /// </summary>
            /// <param name="actor"></param>
            public void DeleteActor(Actor actor)
            {
                // Deleting through this method is not supported; it only logs a warning.
                Debug.LogWarning("DeleteActor 呼び出しは不適切です");
            }


            /// <summary>
            /// アクターマネージャーからのActor廃棄
            /// </summary>
            /// <param name="actor"></param>
            /// <param name="isSystemRemove"></param>
            static void callbackFromActorManager(Actor actor, bool isSystemRemove)
            {
                // Static because it is attached as an actor event. It finds the singleton,
                // untracks the actor and zeroes its unique ID.
                var instance = CartridgeBase<MissionSystem>.Instance;
                instance.instanceActor.Remove(actor);

                actor.actorUniqID = 0;
            }

            private string GetActorKeyname(DataTableActor.ID ID)
            {
                // Prefab address of the actor, read from the actor table.
                return GameFrame.GetCartridge<DataTable>().GetTable<DataTableActor>().Data(ID).prefabAddress;
            }

            private void SetPlayerCanDie(bool _bCanDie)
            {
                // false limits HP so it cannot drop below 1 and true clears that limit; when the
                // player or its HP is missing it warns and does nothing.
                var player = CartridgeBase<WorldObjects>.Instance?.player;
                if (null == player)
                {
                    Debug.LogWarning("Player not found!");
                    return;
                }

                RatioParameter hp = player?.parameter?.actorParameter?.hp;
                if (hp == null)
                {
                    Debug.LogWarning("hp parameter not found on player!");
                    return;
                }

                if (_bCanDie)
                {
                    hp.ClearRatioLimit();
                }
                else
                {
                    hp.SetRatioLimitTo1HP();
                }
            }

            private void SetPlayerCanTriggerLoyaltySkill(bool _bCanTrigger)
            {
                // Toggles the player's loyalty skill trigger; talk events and cut-ins turn it off
                // and back on.
                var player = CartridgeBase<WorldObjects>.Instance?.player;
                if (null == player)
                {
                    Debug.LogWarning("Player not found!");
                    return;
                }

                IPlayerParameter playerParameter = player?.parameter?.playerParameter;
                if (playerParameter == null)
                {
                    Debug.LogWarning("playerParameter not found on player!");
                    return;
                }

                playerParameter.canTriggerLoyaltySkill = _bCanTrigger;
            }

            public void SetPlayerMovementLocked(bool _bIsLocked)
            {
                // Locks movement by making the player's rigidbody kinematic.
                var player = CartridgeBase<WorldObjects>.Instance?.player;
                if (null == player)
                {
                    Debug.LogWarning("Player not found!");
                    return;
                }

                player.SetRigidbodyIsKinematic(_bIsLocked);
            }

            public void PlayDefaultBGM()
            {
                // Restarts the default BGM after stopping all BGM; with no default it only stops.
                SoundPlayerGF.Instance.StopAllBGM();
                if (bgmId != DataTableBGM.ID.NONE)
                {
                    SoundPlayerGF.Instance.PlayBGMFromTableID(bgmId);
                }
            }

            public void PlayJingle(DataTableBGM.ID _bgmId)
            {
                // A jingle replaces any BGM, including the default, which is not resumed here.
                SoundPlayerGF.Instance.StopAllBGM();
                SoundPlayerGF.Instance.PlayBGMFromTableID(_bgmId);
            }

            public void AttachDspSnapshot()
            {
                ChangeDstSnapshot(dspSnapshot);
            }

            public void DetachDspSnapshot()
            {
                ChangeDstSnapshot(null);
            }

            public void ChangeDstSnapshot(StageDSPSnapshot dspSnapshotObject)
            {
                // Applies a snapshot with its own transition time; null falls back to the Menu
                // snapshot over 1 s.
                if (dspSnapshotObject != null)
                {
                    DataTableSESnapshot.ID snapshotID = dspSnapshotObject.ID;
                    float seconds = dspSnapshotObject.translationSeconds;
                    SoundPlayerGF.Instance.RequestTransitionToSnapshot(snapshotID, seconds);
                    Debug.Log($"ChangeDspSnapshot [{snapshotID}, {seconds}s]");
                    return;
                }

                SoundPlayerGF.Instance.RequestTransitionToSnapshot(DataTableSESnapshot.ID.Menu, 1F);
            }

            private void SetInitialCameraDistance()
            {
                // Uses the mission's override distance unless it is about zero, otherwise the
                // default constant, and sends it with a second argument of 0.
                float distance = Mathf.Approximately(missionData.missionData.overrideInitCamDist, 0F)
                    ? Constants.kCameraDefaultTargetDistance
                    : missionData.missionData.overrideInitCamDist;
                InGameCamera.SendSetCameraDistancePacket(distance, 0F);
            }

            public void MissionRemove()
            {
                // Tears the mission down: clears game manager references, disposes the attack
                // ticket manager, shows the world root again, removes actors, resets the
                // time-keeper and environment sound flags, unloads the layout scene and stage
                // system, nulls curStage (which stops ent, the section receiver and Update), stops
                // cut-ins, removes the battle UI, unloads sound sheets, returns pooled objects,
                // destroys the layout root and drops time-change listeners.
                if(GameManager.isInstancing)
                {
                    GameManager.Instance.volume = null;
                    GameManager.Instance.spawn = null;
                    GameManager.Instance.reviveDefaultPoint = null;
                }

                if (m_missionAttackTicketManager != null)
                {
                    m_missionAttackTicketManager.Dispose();
                    m_missionAttackTicketManager = null;
                }

                // ワールドもとのセットアクティブを戻しておく
                CartridgeBase<WorldObjects>.Instance.worldObjectRoot.SetActive(true);

                _RemoveActor();

                // 様子見
                if (CartridgeBase<TimeKeeper>.isInstancing)
                {
                    CartridgeBase<TimeKeeper>.Instance.isSequencePause = false;
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                }

                EnvironmentSE._isStaticUpdate = false;
                EnvironmentSE._isStaticFinish = false;

                // 強制開放
                Addressables.UnloadSceneAsync(curStage.layoutScene);
                curStage.layoutScene = new UnityEngine.ResourceManagement.ResourceProviders.SceneInstance();

                _MissionStageUnload();

                curStage = null;

                mts.ForceEnd();
  
                CartridgeBase<RealTimeCutInSystemManager>.Instance.Stop();
                CartridgeBase<RealTimeCutInSystemManager>.Instance.Release();

                CartridgeBase<SpSkillCutInManager>.Instance.AllowProcessing = false;
                CartridgeBase<SpSkillCutInManager>.Instance.Release();

                // ゲートの作られ方がStateトリガーのせいで自動化できないところはある

                // 消えた後の動作で動作する人がいるか不明なのでここで消す
                CartridgeBase<BattleUIManager>.Instance.Remove();
                seSheets.Clear();

                /// 重複ダメージ判定管理のインスタンスも解放しておく
                _InGameExit();

                UnityEngine.Object.Destroy(m_layoutSceneObject);
                m_layoutSceneObject = null;

                if (m_missionRestTimeSecondsChangedEvent != null)
                {
                    m_missionRestTimeSecondsChangedEvent.RemoveAllListeners();
                }
            }

            private void _MissionStageUnload()
            {
                // Exits the stage loading system synchronously and drops the reference.
                if(curStage.loadStageSystem != null)
                {
                    curStage.loadStageSystem.ExitSync( );
                    curStage.loadStageSystem = null;
                }
            }

            private async UniTask _MissionRemove()
            {
                // Async teardown: after a 1 ms delay it clears references, removes actors,
                // destroys the layout root and awaits the stage system's exit.
                await UniTask.Delay(1);
                CartridgeBase<GameManager>.Instance.volume = null;
                CartridgeBase<GameManager>.Instance.spawn = null;
                CartridgeBase<GameManager>.Instance.reviveDefaultPoint = null;

                _RemoveActor();
                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;

                UnityEngine.Object.Destroy(m_layoutSceneObject);
                m_layoutSceneObject = null;

                await curStage.loadStageSystem.Exit(GameFrame.appCancelToken);
            }

            /// <summary>
            /// 会話イベントのやりとり
            /// </summary>
            private async UniTask _TalkEventUpdate(DataTableTalkEvent.ID id, bool _isFadeIn, CancellationToken token = default)
            {
                // Plays a talk event that has not been watched, in a sub-scene over the paused
                // mission. Death and the loyalty skill go off, input and updates stop, the loading
                // screen comes in, mission objects are hidden, and the talk scene runs until its
                // completion callback, then is unloaded and the objects return. With _isFadeIn the
                // loading screen lifts before resuming; otherwise the screen is left black for a
                // later fade-in.
                if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.talkEventProgress.IsTalkEventWatched(id))
                {
                    return;
                }

                SetPlayerCanDie(false);
                SetPlayerCanTriggerLoyaltySkill(false);

                await UniTask.DelayFrame(0);

                isTalkEvent = true;
                isTalkEventFinish = false;
                isUpdate = false;
                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                GameManager.Instance.UseInMissionInputBindings = false;

                PersistentUIController persistentUIController = PersistentUIControllerGF.ObjectInstance;
                SceneOrganizer sceneOrganizer = CartridgeBase<SceneOrganizer>.Instance;
                TalkEventGameManager talkEventManager = GameManager.Instance.TalkEvent;
                SceneInstance talkEventScene = new SceneInstance();

                persistentUIController.StartEnterLoadingSequence(null);
                // Waits 200 ms, ignoring time scale, before pausing time under the loading screen.
                await UniTask.Delay(200, true);

                CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;

                await UniTask.WaitUntil(() => persistentUIController.IsInLoadingSequence == false);

                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;
                await _MissionSetActive(false);

                CartridgeBase<TimeKeeper>.Instance.isSequencePause = false;
                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;

                talkEventManager.PlayID = id;
                talkEventManager.OverrideOnCompleteAction = () =>
                {
                    isTalkEventFinish = true;
                };
                sceneOrganizer.LoadSubSceneFromName("ChapterTalkEvent", handle =>
                {
                    // The scene handle is captured in the load callback for the unload below.
                    talkEventScene = handle.Result;
                });

                while (isTalkEventFinish == false)
                {
                    await UniTask.DelayFrame(0);
                }

                sceneOrganizer.UnloadSubScene(talkEventScene);
                await _MissionSetActive(true);

                if (_isFadeIn)
                {
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                    CartridgeBase<TimeKeeper>.Instance.isSequencePause = true;
                    persistentUIController.StartExitLoadingSequence(null, true);
                    await UniTask.WaitUntil(() => persistentUIController.IsLoadingScreenActive == false);

                    isTalkEvent = false;
                    isUpdate = true;
                    GameManager.Instance.UseInMissionInputBindings = true;
                    PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
                    CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                    CartridgeBase<TimeKeeper>.Instance.isSequencePause = false;
                }
                else
                {
                    // Without a black filler, the loading screen exits behind an instant fade to
                    // black and the mission resumes in the dark.
                    if (CartridgeBase<Fader>.Instance.IsFillerActive == false)
                    {
                        persistentUIController.StartExitLoadingSequence(null, true);
                        CartridgeBase<Fader>.Instance.FadeOutBlack(0F, null, true);
                        await UniTask.WaitUntil(() => persistentUIController.IsLoadingScreenActive == false);
                    }

                    isTalkEvent = false;
                    isUpdate = true;
                    GameManager.Instance.UseInMissionInputBindings = true;
                    PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;
                }

                SetPlayerCanDie(true);
                SetPlayerCanTriggerLoyaltySkill(true);
            }

            /// <summary>
            /// リアルタイムカットインのやりとり
            /// </summary>
            private async UniTask _RealtimeCutinUpdate(DataTableRealTimeCutIn.ID id, CancellationToken token = default)
            {
                // Plays a battle cut-in behind a black fade. Death, the loyalty skill, updates and
                // pausing go off and the UI is hidden; after the cut-in finishes, the UI and
                // updates return and pausing comes back once any fade has ended.
                SetPlayerCanDie(false);
                SetPlayerCanTriggerLoyaltySkill(false);

                isRealtimeCutin = true;
                isRealtimeCutinFinish = false;
                isUpdate = false;

                await UniTask.DelayFrame(0);

                CartridgeBase<TimeKeeper>.Instance.pauseEnable = false;
                BattleUIManager bui = CartridgeBase<BattleUIManager>.Instance;

                if (CartridgeBase<Fader>.Instance.IsFillerActive == false)
                {
                    // With no filler up, the fader is reset at once and then fades out over 0.25
                    // s.
                    CartridgeBase<Fader>.Instance.FadeInBlack(0F, null, false);
                    CartridgeBase<Fader>.Instance.FadeOutBlack(0.25F, null, false);
                }
                await UniTask.WaitUntil(() => CartridgeBase<Fader>.Instance.IsFadeExec() == false);

                bui.battleController.InGameUIController.RequestSetVisible(false);
                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = true;

                CartridgeBase<RealTimeCutInSystemManager>.Instance.PlayBattle(id, () =>
                {
                    isRealtimeCutinFinish = true;
                });

                while (isRealtimeCutinFinish == false)
                {
                    await UniTask.DelayFrame(0);
                }

                bui.battleController.InGameUIController.RequestSetVisible(true);
                PersistentUIControllerGF.ObjectInstance.IsScreenBorderActive = false;

                isRealtimeCutin = false;
                isUpdate = true;

                await UniTask.WaitUntil(() => CartridgeBase<Fader>.Instance.IsFadeExec() == false);

                CartridgeBase<TimeKeeper>.Instance.pauseEnable = true;
                SetPlayerCanDie(true);
                SetPlayerCanTriggerLoyaltySkill(true);
            }

            /// <summary>
            /// ミッションのオブジェクト表示切替
            /// </summary>
            private async UniTask _MissionSetActive(bool active, CancellationToken token = default)
            {
                // Shows or hides the mission for a talk event: world objects through the
                // talk-event inactive type, then the scenes from the stage system. The first valid
                // scene counts as the base scene, whose roots are switched except one named root
                // that keeps running; in later scenes every object is switched individually. A
                // default Scene is skipped without taking the base slot.
                await UniTask.DelayFrame(0);

                CartridgeBase<WorldObjects>.Instance.AllWorldObjectSetActive(WorldObject.INACTIVE_TYPE.TALK_EVENT, active);

                bool isBaseScene = true;
                foreach (Scene scene in curStage.loadStageSystem.GetActiveScene(true, true))
                {
                    Debug.Log($"_MissionSetActive Scene [{scene.name}]");
                    if (scene == default(Scene))
                    {
                        continue;
                    }

                    foreach (GameObject root in scene.GetRootGameObjects())
                    {
                        if (isBaseScene)
                        {
                            // CRIWAREは止めない
                            if (string.Compare("CRIWARE", root.name) != 0)
                            {
                                root.SetActive(active);
                            }
                        }
                        else
                        {
                            foreach (GameObject child in GetAllObjects.GetAllObjectList(root))
                            {
                                child.SetActive(active);
                            }
                        }
                    }
                    isBaseScene = false;
                }

                CartridgeBase<BattleUIManager>.Instance.battleController.IsVisibleAll = active;
            }


            /// <summary>
            /// Set while a talk event owns the screen; isTalkEventFinish is set by the talk
            /// manager's completion callback to end the polling loop.
            /// </summary>
            bool isTalkEvent = false;
            bool isTalkEventFinish = false;
            public bool IsTalkEvent()
            {
                return isTalkEvent;
            }

            /// <summary>
            /// Set during battle cut-ins and the opening sequence; the section receiver ignores
            /// messages while it is true.
            /// </summary>
            bool isRealtimeCutin = false;
            bool isRealtimeCutinFinish = false;
            public bool IsRealtimeCutinEvent()
            {
                return this.isRealtimeCutin;
            }


            /// <summary>
            /// Created on a fresh initialization and disposed in MissionRemove.
            /// </summary>
            MissionAttackTicketManager m_missionAttackTicketManager;
        }
}
