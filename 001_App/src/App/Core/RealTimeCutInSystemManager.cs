/*
 * Runs real-time cut-in scenes (battle, mission start and result) as a state machine driven by the
 * game frame's update stream. A Play method resets and refills the single shared play request,
 * then moves to PlaySetup. The actor, screen and director controllers are then set up in that
 * order, actors are parented to registered root locations, and the state goes to Play. Each update
 * polls the director's play state and the cancel input, moving Play or Pause through Canceling and
 * Stopping to Stopped, where the finish callback runs and the state returns to Ready. The nested
 * controllers reach back through the manager's Instance for shared data such as the actors and
 * timeline data, so they rely on one manager instance existing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CriWare;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.GameFrame.Cartridge;
using RealTimeCutIn;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using GFCInput = Rensaren.GameFrame.Cartridge.GFCInput;
using Object = UnityEngine.Object;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using App.ActorCartridge;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;

namespace App.Core
{
    public class RealTimeCutInSystemManager : Rensaren.GameFrame.CartridgeBase<RealTimeCutInSystemManager>
    {
        /// <summary>
        /// Manager states, changed through SetState; Play methods are accepted only in Ready, and
        /// Stopped lasts a single update before _onUpdate moves on to Ready.
        /// </summary>
        public enum State
        {
            None,
            Initialize,     // 初期化中.

            Ready,          // 準備OK.

            PlaySetup,      // 再生準備中.
            Play,           // 再生中.
            Pause,          // 一時停止(システムを残した停止)
            Canceling,      // キャンセル操作を受け付けて終了処理中.
            Stopping,       // 停止中.
            Stopped,        // 停止済み.

            InitializeFaild,    // 初期化に失敗
        };


        /// <summary>
        /// Length of the black fade-in that TriggerStopping starts when a cut-in ends, whether it
        /// ended by completion or by cancel.
        /// </summary>
        [SerializeField]
        private float finishFadeInSec = 0.2f;

        /// <summary>
        /// Upper bound of the cancel fade-out; TriggerCanceling shortens it to the timeline time
        /// left when less than this remains.
        /// </summary>
        [SerializeField]
        private float cancelFadeOutSec = 0.2f;

        
        /// <summary>
        /// Current manager state; it is changed only through SetState, so the matching Trigger
        /// method runs with each change.
        /// </summary>
        private State m_state = State.None;

        /// <summary>
        /// The one request being set up or played; each Play method resets and refills it, so a new
        /// request discards the previous one's callbacks and actor list.
        /// </summary>
        private PlayRequestParam m_PlayRequest = new PlayRequestParam();
        private TimelineDatas timelineDatas = new TimelineDatas();
        private AnimationDatas animationDatas = new AnimationDatas();
        /// <summary>
        /// Owns the director data, whose controller supplies the timeline director and the actor
        /// set; its IsInitialized gates the move from Initialize to Ready.
        /// </summary>
        private readonly DirectorController directorCtrl = new DirectorController();
        private ActorDataController actorCtrl = new ActorDataController();
        private ScreenController screenCtrl = new ScreenController();
        /// <summary>
        /// Hides the world root while a cut-in plays, after first moving the root's cameras out of
        /// it.
        /// </summary>
        private WorldObjectRootActivationController worldObjectRootCtrl = new WorldObjectRootActivationController();
        /// <summary>
        /// Root locations registered by scene objects, grouped by cut-in type, used to place actors
        /// when playback starts.
        /// </summary>
        private RootLocationList m_playbackLocations = new RootLocationList();

        private GUICutInProcess guiCutInProcess = new GUICutInProcess();
        private CancelProcess cancelProcess = new CancelProcess();

        /// <summary>
        /// Read on every access, so a change of the platform's OK button takes effect on the next
        /// cancel check.
        /// </summary>
        private GFCInput.ButtonType cancelButtonType =>
            Rensaren.GameFrame.CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.OKButton;

        /// <summary>
        /// Bit flags gathered from Pause and TriggerEvent between updates; UpdateTriggerRequest
        /// reads them and clears them once per update.
        /// </summary>
        private int requestTriggerFlags = 0;
        /// <summary>
        /// True between a pause entered from Play and the following resume or stop; it keeps
        /// onPause from firing twice and makes IsReadyToPlay report false.
        /// </summary>
        bool m_bPause = false;

        // リザルトのランクのリスト.
        readonly DataTableRank.ID[] rankList =
        {
            DataTableRank.ID.S_Rank,
            DataTableRank.ID.A_Rank,
            DataTableRank.ID.B_Rank,
            DataTableRank.ID.C_Rank,
            DataTableRank.ID.D_Rank,
        };

        /// <summary>
        /// アクターID毎のランダムアニメーションインデックスバッファ
        /// ※パターンは民族大移動で見れたものとする.
        /// 　要素数は「RealTimeCutInActors.ID.MAX」となるように正の値が入る.
        /// </summary>
        private int[] _animationPatternIndexes = new int[typeof(DataTableRealTimeCutInActors.ID).GetEnumValues().Length];
        /// <summary>
        /// ランダムインデックスのパターン最大数.
        /// </summary>
        private readonly int kPatternMax = 10;


        /// <summary>
        /// Null until the director data and its controller exist; most callers use ?. for that
        /// reason, but the camera and screen code dereferences it directly and so needs the
        /// director initialized.
        /// </summary>
        private RealTimeCutIn.ActorDatas Actors => 
            directorCtrl.Controller?.Actors;


        /// <summary>
        /// Starts initialization without blocking the frame entry; the remaining work happens once
        /// boot loading completes.
        /// </summary>
        public override void Entry(Rensaren.GameFrame.GameFrame gameFrame)
        {
            InitializeTask(gameFrame).Forget();
        }

        /// <summary>
        /// Waits for the minimal boot load, yields to the next Update, then hooks the per-frame
        /// update and the game manager's message stream before calling SetReady.
        /// </summary>
        private async UniTaskVoid InitializeTask(Rensaren.GameFrame.GameFrame gameFrame)
        {
            await UniTask.WaitUntil(() => PersistentUIControllerGF.IsBootMinimalLoadComplete);
            await UniTask.DelayFrame(0, PlayerLoopTiming.Update);

            // Each update of the game frame drives _onUpdate, which runs the controllers and then
            // the state machine.
            gameFrame.entryPoints.onUpdate.Subscribe((dt) => _onUpdate(dt));
            
            GameManager.Instance.Reciver().Subscribe((packet) => _onReceived(packet));

            SetReady();
        }

        /// <summary>
        /// Acts only from None, so repeated calls are ignored until Release returns the state to
        /// None; the state then stays Initialize until _onUpdate sees the director controller
        /// initialized.
        /// </summary>
        public void Initialize()
        {
            if (m_state != State.None)
                return;

            // Entered before the async work starts, so _onUpdate's Initialize case begins polling
            // the director at once.
            SetState(State.Initialize);

            cancelProcess.Reset();
            guiCutInProcess.Reset();
            // Initialize releases the old lists and builds empty per-type ones; Regist needs these
            // lists, so root locations can be registered only after this call.
            m_playbackLocations.Initialize();
            // The cut-in root stays hidden until TriggerPlay shows it.
            WorldObjects.Instance.cutinRoot.SetActive(false);

            AsyncInitialize().Forget();
        }
        /// <summary>
        /// Waits until the data table exists and holds its special skill cut-in table, then starts
        /// every controller.
        /// </summary>
        private async UniTaskVoid AsyncInitialize()
        {
            await UniTask.WaitUntil(() => DataTable.isInstancing && DataTable.Instance.GetTable<DataTableSpSkillCutIn>() != null);

            // Not awaited; only the director's readiness decides when the manager reaches Ready.
            timelineDatas.Initialize().Forget();
            actorCtrl.Initialize();
            screenCtrl.Initialize();
            // Director initialization is asynchronous; IsInitialized turns true later, and
            // _onUpdate waits for that.
            directorCtrl.Initialize();
            worldObjectRootCtrl.Initialize();
        }

        /// <summary>
        /// Releases everything, then drops the location list so no further registrations are kept.
        /// </summary>
        public override void Remove()
        {
            Release();
            m_playbackLocations = null;
        }
        /// <summary>
        /// Releases each controller and data set and returns to None, so Initialize can run again.
        /// </summary>
        public void Release()
        {
            actorCtrl.Release();
            screenCtrl.Release();
            directorCtrl.Release();
            worldObjectRootCtrl.Release();
            animationDatas.Release();
            timelineDatas.Release();
            // Leaves the per-type lists null, so registering again needs a new Initialize.
            m_playbackLocations.Release();

            AllowProcessing = false;
            SetState(State.None);
        }

        /// <summary>
        /// Runs once per frame: consumes trigger flags, updates the actor, screen and director
        /// controllers, then advances the state. The switch reads the state after
        /// UpdateTriggerRequest, so a pause requested earlier is applied in this same update.
        /// </summary>
        public void _onUpdate(float dt)
        {
            UpdateTriggerRequest();

            actorCtrl.Update(dt);
            screenCtrl.Update(dt);
            directorCtrl.Update(dt);

            switch (m_state)
            {
                case State.Initialize:
                    if (directorCtrl.IsInitialized)
                    {
                        // Processing is allowed together with the move to Ready, once the director
                        // has finished its asynchronous setup.
                        AllowProcessing = true;

                        SetState(State.Ready);
                    }
                    break;

                case State.Play:
                case State.Pause:
                    // When the director reaches Stopping by itself, as at the end of its timeline,
                    // the manager skips Canceling and goes straight to Stopping.
                    if (directorCtrl.Controller.CurrPlayState == RealTimeCutInDirectorController.PlayState.Stopping)
                    {
                        SetState(State.Stopping);
                    }
                    else
                    {
                        // Cancel input is polled only while playing unpaused with the director
                        // actually in Playing, so neither setup nor a pause can start a cancel.
                        if (directorCtrl.Controller.CurrPlayState == RealTimeCutInDirectorController.PlayState.Playing &&
                        m_state == State.Play)
                        {
                            // Needs two presses: any button first opens a three-second window, and
                            // a press of the cancel button inside that window returns true; see
                            // CancelProcess.
                            if (cancelProcess.UpdateCancelButtonTrigger(dt, cancelButtonType))
                            {
                                // Result cut-ins ignore the cancel button; Stop can still cancel
                                // them.
                                if (m_PlayRequest.cutInType == CutInType.Result)
                                    break;
                                
                                SetState(State.Canceling);
                            }
                        }
                    }
                    break;

                case State.Canceling:
                    // Waits for the fade started in TriggerCanceling to finish, so the stop
                    // happens behind the faded screen.
                    if (Fader.Instance.IsFadeExec())
                        break;
                        
                    SetState(State.Stopping);
                    break;

                case State.Stopping:
                    // Stopping ends only when the director reports Stopped.
                    if (directorCtrl.Controller.CurrPlayState == RealTimeCutInDirectorController.PlayState.Stopped)
                    {
                        SetState(State.Stopped);
                    }
                    break;
                
                case State.Stopped:
                    // Stopped lasts one update; TriggerStopped already ran its callbacks when
                    // SetState entered it.
                    SetState(State.Ready);
                    break;
            }
        }
        /// <summary>
        /// A set pause bit switches the state to Pause; any other bits are dropped when the flags
        /// are cleared.
        /// </summary>
        private void UpdateTriggerRequest()
        {
            if (requestTriggerFlags != 0 &&
                requestTriggerFlags.IsSetRtTriggerFlag(RtTriggerFlag.Pause))
            {
                SetState(State.Pause);
            }

            // Flags live for one update only, so a request made between updates is handled by the
            // next one and unhandled bits are lost.
            requestTriggerFlags = 0;
        }
        
        private void _onReceived(GameManagerMessage.Packet packet)
        {
        }

        /// <summary>
        /// Stores the new state before calling the matching Trigger method, so triggers that read
        /// m_state or call GetState see the new value; prev lets Play and Pause tell a resume from
        /// a fresh start. Setting the same state again runs its trigger again.
        /// </summary>
        protected void SetState(State state)
        {
            var prev = m_state;
            m_state = state;
            switch (m_state)
            {
                case State.Ready:
                    TriggerReady();
                    break;
                case State.PlaySetup:
                    TriggerPlaySetup();
                    break;
                case State.Play:
                    TriggerPlay(prev);
                    break;
                case State.Pause:
                    TriggerPause(prev);
                    break;
                case State.Canceling:
                    TriggerCanceling();
                    break;
                case State.Stopping:
                    TriggerStopping();
                    break;
                case State.Stopped:
                    TriggerStopped();
                    break;
            }
        }
        private void TriggerReady()
        {
        }
        private void TriggerPlaySetup()
        {
            TriggerPlaySetupAsync().Forget();
        }
        /// <summary>
        /// Sets up the controllers one after another, each awaited before the next: actors first
        /// (created from the request list), then screen, then director. Only then are actors placed
        /// on the root locations and the random patterns drawn, before Play.
        /// </summary>
        private async UniTaskVoid TriggerPlaySetupAsync()
        {
            // Creates actors one at a time through CreateActorAsync; IsReadyToPlay turns true
            // after the last one.
            actorCtrl.PlaySetup(m_PlayRequest.actorList);
            await UniTask.WaitUntil(() => actorCtrl.IsReadyToPlay);

            screenCtrl.PlaySetup(m_PlayRequest.cutInID);
            await UniTask.WaitUntil(() => screenCtrl.IsReadyToPlay);

            directorCtrl.PlaySetup(m_PlayRequest.cutInID);
            await UniTask.WaitUntil(() => directorCtrl.IsReadyToPlay);


            // Runs after every actor exists, so all of them can be reparented.
            SetupPlaybackRootLocation();
            SetupRandomPatternIndex();

            SetState(State.Play);
        }
        /// <summary>
        /// Coming back from Pause only clears the pause flag, so the controllers are not played
        /// again; any other previous state starts a fresh playback.
        /// </summary>
        private void TriggerPlay(State prev)
        {
            if (prev == State.Pause)
            {
                m_bPause = false;
            }
            else
            {
                // The world root is hidden, with its cameras moved out first, before the cut-in
                // root is shown.
                InactivateWorldObjectRoot();

                WorldObjects.Instance.cutinRoot?.SetActive(true);
                // Actors, director and screen are played in this order; the screen controller's
                // play switches to the cut-in camera and starts the screen fade.
                actorCtrl.Play();
                directorCtrl.Play();
                screenCtrl.Play();
            }
        }
        /// <summary>
        /// Fires onPause once per pause and only when coming from Play; m_bPause blocks a second
        /// call until a resume or stop clears it.
        /// </summary>
        private void TriggerPause(State prev)
        {
            if (prev == State.Play && !m_bPause)
            {
                m_bPause = true;
                if (m_PlayRequest.onPause != null)
                    m_PlayRequest.onPause();
            }
        }
        /// <summary>
        /// Picks the fade by cut-in type. Example: a 10 s timeline at 9.9 s gives min(0.1, 0.2) =
        /// 0.1 s, so the fade ends with the timeline; earlier in the timeline the full
        /// cancelFadeOutSec is used.
        /// </summary>
        private void TriggerCanceling()
        {
           
            PlayableDirector director = directorCtrl.Controller.Director;
            float second = Mathf.Min((float)(director.duration - director.time), cancelFadeOutSec);
            
            switch (m_PlayRequest.cutInType)
            {
                case CutInType.Battle:
                    Fader.Instance.FadeOutBlack(second, null,false);
                    break;
                case CutInType.MissionStart:
                    Fader.Instance.FadeOutBlack(second, null,false);
                    break;
                // Result cut-ins end any fade at once instead of fading out, so the Canceling case
                // in _onUpdate moves on as soon as no fade runs.
                case CutInType.Result:
                    Fader.Instance.FadeForceFinish();
                    break;
                default:
                    Fader.Instance.FadeOutWhiteWithReset(second);
                    break;
            }
        }
        /// <summary>
        /// Clears cancel and pause state, stops the director, screen and actors in that order, then
        /// fades back in from black over finishFadeInSec.
        /// </summary>
        private void TriggerStopping()
        {
            cancelProcess.Reset();
            m_bPause = false;

            directorCtrl.Stop();
            // The screen controller's stop gives the original camera back and restores bloom.
            screenCtrl.Stop();
            // Stopping the actors hides and releases every actor.
            actorCtrl.Stop();

            Fader.Instance.FadeInBlack(finishFadeInSec, null, false);
        }
        /// <summary>
        /// Runs the finish callback first, then hides the cut-in root and restores the world. A
        /// Play call made from inside onFinish is refused, since the state is still Stopped here,
        /// and calls its own finish callback at once.
        /// </summary>
        private void TriggerStopped()
        {
            if (m_PlayRequest.onFinish != null)
                m_PlayRequest.onFinish();

            WorldObjects.Instance.cutinRoot?.SetActive(false);
            // Result cut-ins leave the world root hidden; only the other types bring it back here.
            if (m_PlayRequest.cutInType != CutInType.Result)
            {
                ActivateWorldObjectRoot();
            }
            // Actors are moved back under the cut-in root before the locations give back their
            // play roots.
            Actors?.SetParentAll(WorldObjects.Instance.cutinRoot.transform);
            m_playbackLocations.ResetRoot();

            // Animation containers are dropped after each playback; CreateActorAsync builds them
            // again for the next one.
            animationDatas.ReleaseContainers();
        }

        /// <summary>
        /// 再生ルート位置のセットアップ
        /// </summary>
        private void SetupPlaybackRootLocation()
        {
            // The root is reset first and each requested actor is sent to the origin, so an actor
            // with no location to go to still starts from a known place.
            GameObject root = WorldObjects.Instance.cutinRoot;
            root.transform.ResetCoordinate();

            //-- まず全アクター座標を原点に飛ばしておく.
            Actor actor;
            foreach (var param in m_PlayRequest.actorList)
            {
                if (TryGetActor(param.actorID, out actor))
                {
                    actor.transform.ResetCoordinate();
                }
            }

            // With no registered location of the type, the actors stay where they were just reset.
            switch (m_PlayRequest.cutInType)
            {
                // Battle: the camera and all requested actors go straight under the location's
                // transform.
                case CutInType.Battle:
                    {
                        RealTimeCutInRootLocationBattle location;
                        if (m_playbackLocations.TryGetLocations_Battle(out location))
                        {
                            location.SetPlayRoot(root.transform);

                            // The camera actor is placed even when it is not in the request list.
                            if (TryGetActor(DataTableRealTimeCutInActors.ID.CAMERA, out actor))
                            {
                                actor.transform.SetParent(location.transform);
                                actor.transform.ResetCoordinateLocal();
                            }
                            foreach (var param in m_PlayRequest.actorList)
                            {
                                if (TryGetActor(param.actorID, out actor))
                                {
                                    actor.transform.SetParent(location.transform);
                                    actor.transform.ResetCoordinateLocal();
                                }
                            }
                        }
                        break;
                    }

                // Mission start: the player goes to PlayerLocation, the three buddies share
                // BuddyLocation, and any other actor stays on the location's own transform.
                case CutInType.MissionStart:
                    {
                        RealTimeCutInRootLocationMissionStart location;
                        if (m_playbackLocations.TryGetLocations_MissionStart(out location))
                        {
                            location.SetPlayRoot(root.transform);

                            if (TryGetActor(DataTableRealTimeCutInActors.ID.CAMERA, out actor))
                            {
                                actor.transform.SetParent(location.transform);
                                actor.transform.ResetCoordinateLocal();
                            }
                            foreach (var param in m_PlayRequest.actorList)
                            {
                                Transform setTransform = location.transform;
                                switch (param.actorID)
                                {
                                    case DataTableRealTimeCutInActors.ID.PLAYER00:
                                        setTransform = location.PlayerLocation;
                                        break;
                                    case DataTableRealTimeCutInActors.ID.BUDDY_A:
                                    case DataTableRealTimeCutInActors.ID.BUDDY_B:
                                    case DataTableRealTimeCutInActors.ID.BUDDY_C:
                                        setTransform = location.BuddyLocation;
                                        break;
                                }
                                if (TryGetActor(param.actorID, out actor))
                                {
                                    actor.transform.SetParent(setTransform);
                                    actor.transform.ResetCoordinateLocal();
                                }
                            }
                        }
                        break;
                    }
                // Result: each buddy goes to the BuddyLocations slot chosen in PlayResult; a buddy
                // whose location index is none of the three slots stays on the location's
                // transform.
                case CutInType.Result:
                    {
                        RealTimeCutInRootLocationResult location;
                        if (m_playbackLocations.TryGetLocations_Result(out location))
                        {
                            location.SetPlayRoot(root.transform);

                            if (TryGetActor(DataTableRealTimeCutInActors.ID.CAMERA, out actor))
                            {
                                actor.transform.SetParent(location.transform);
                                actor.transform.ResetCoordinateLocal();
                            }
                            foreach (var param in m_PlayRequest.actorList)
                            {
                                Transform setTransform = location.transform;
                                switch (param.actorID)
                                {
                                    case DataTableRealTimeCutInActors.ID.PLAYER00:
                                        setTransform = location.PlayerLocation;
                                        break;
                                    case DataTableRealTimeCutInActors.ID.BUDDY_A:    
                                    case DataTableRealTimeCutInActors.ID.BUDDY_B:
                                    case DataTableRealTimeCutInActors.ID.BUDDY_C:
                                        switch (param.locationIndex)
                                        {
                                            case CutInLocationIndex.BuddyLocation_01:
                                                setTransform = location.BuddyLocations[0];
                                                break;
                                            case CutInLocationIndex.BuddyLocation_02:
                                                setTransform = location.BuddyLocations[1];
                                                break;
                                            case CutInLocationIndex.BuddyLocation_03:
                                                setTransform = location.BuddyLocations[2];
                                                break;
                                        }
                                        break;
                                }

                                if (TryGetActor(param.actorID, out actor))
                                {
                                    actor.transform.SetParent(setTransform);
                                    actor.transform.ResetCoordinateLocal();
                                }
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// ランダムパターンを抽選してインデックス配列にセットする.
        /// </summary>
        private void SetupRandomPatternIndex()
        {
            // Draws one pattern per actor ID slot in 0 to kPatternMax − 1, since Random.Range with
            // ints excludes the upper bound; GetResultAnimationPatternIndex reads them back.
            for (int i = 0; i < _animationPatternIndexes.Length; i++)
            {
                _animationPatternIndexes[i] = UnityEngine.Random.Range(0, kPatternMax);
            }
        }
        private void ActivateWorldObjectRoot()
        {
            worldObjectRootCtrl.SetActive(true);
        }
        private void InactivateWorldObjectRoot()
        {
            worldObjectRootCtrl.SetActive(false);
        }



        /// <summary>
        /// Starts the buddy's mission start cut-in and, when the mission also names a player
        /// cut-in, chains that from onFinish. Outside Ready, or for an unknown mission, it calls
        /// _onFinish at once and returns false, so a refused call still gets its finish callback.
        /// </summary>
        public bool PlayMissionStart(DataTableMission.ID missionID, Action _onFinish = null, Action _onPause = null)
        {
            if (m_state != State.Ready)
            {
                _onFinish?.Invoke();
                return false;
            }

            m_PlayRequest.Reset();

            DataTableMission.DataPack missionData;
            if (DataTable.Instance.GetTable<DataTableMission>().TryGetData(missionID, out missionData))
            {
                m_PlayRequest.cutInID = (DataTableRealTimeCutIn.ID)missionData.rtCutInMissionStart_Buddy;
                m_PlayRequest.cutInType = CutInType.MissionStart;
                // The starting buddy is converted to its actor ID; this first cut-in plays only
                // that buddy.
                var actorID = ((DataTableBuddy.ID)missionData.startingBuddy).ToActorID();
                m_PlayRequest.actorList.Add(new PlayRequestParam.ActorParam(actorID));

                //プレイヤー演出を再生するかどうか
                if(missionData.rtCutInMissionStart_Player != (int)DataTableRealTimeCutIn.ID.NONE)
                    m_PlayRequest.onFinish = () => PlayMissionStart_Second(missionID, _onFinish, _onPause).Forget();
                else
                    m_PlayRequest.onFinish = () => _onFinish?.Invoke();

                // onPause is kept for both parts; PlayMissionStart_Second passes it on.
                m_PlayRequest.onPause = _onPause;

                SetState(State.PlaySetup);
                return true;
            }
            else
            {
                _onFinish?.Invoke();
                return false;
            }
        }

        /// <summary>
        /// Second part: plays the player's mission start cut-in with only the player actor, then
        /// calls the original _onFinish. The wait passes as soon as the state is anything but
        /// Ready, and no Ready check guards the request that follows, unlike the public Play
        /// methods.
        /// </summary>
        private async UniTaskVoid PlayMissionStart_Second(DataTableMission.ID missionID, Action _onFinish, Action _onPause)
        {
            await UniTask.WaitUntil(() => m_state != State.Ready);
            
            m_PlayRequest.Reset();

            DataTableMission.DataPack missionData;
            if (DataTable.Instance.GetTable<DataTableMission>().TryGetData(missionID, out missionData))
            {
                m_PlayRequest.cutInID = (DataTableRealTimeCutIn.ID)missionData.rtCutInMissionStart_Player;
                m_PlayRequest.cutInType = CutInType.MissionStart;
                m_PlayRequest.onFinish = () => _onFinish?.Invoke();
                m_PlayRequest.onPause = _onPause;
                m_PlayRequest.actorList.Add(new PlayRequestParam.ActorParam(DataTableRealTimeCutInActors.ID.PLAYER00));
            
                SetState(State.PlaySetup);
            }
            else
            {
                _onFinish?.Invoke();
            }
        }
        
        /// <summary>
        /// Plays the result cut-in with the player at its fixed location and each enabled buddy in
        /// a random free buddy slot. A refused call or unknown mission calls _onFinish at once and
        /// returns false.
        /// </summary>
        public bool PlayResult(DataTableMission.ID missionID, Action _onFinish = null, Action _onPause = null)
        {
            if (m_state != State.Ready)
            {
                _onFinish?.Invoke();
                return false;
            }

            m_PlayRequest.Reset();

            DataTableMission.DataPack missionData;
            if (DataTable.Instance.GetTable<DataTableMission>().TryGetData(missionID, out missionData))
            {
                m_PlayRequest.cutInID = (DataTableRealTimeCutIn.ID)missionData.rtCutInResult;
                m_PlayRequest.cutInType = CutInType.Result;
                m_PlayRequest.onFinish = _onFinish;
                m_PlayRequest.onPause = _onPause;

                //-- プレイヤー（＋実は使ってないカメラ）は固定配置
                m_PlayRequest.actorList.Add(new PlayRequestParam.ActorParam(DataTableRealTimeCutInActors.ID.PLAYER00, CutInLocationIndex.PlayerLocation));

                //--　フレンズを配置.
                List<CutInLocationIndex> occupied = new List<CutInLocationIndex>()
                {
                    CutInLocationIndex.BuddyLocation_01,
                    CutInLocationIndex.BuddyLocation_02,
                    CutInLocationIndex.BuddyLocation_03,
                };
                // Up to three buddies, taken in A, B, C order, each enabled by its mission flag.
                List<DataTableRealTimeCutInActors.ID> buddies = new List<DataTableRealTimeCutInActors.ID>(3);
                if (missionData.enableBuddyA)
                    buddies.Add(DataTableRealTimeCutInActors.ID.BUDDY_A);
                if(missionData.enableBuddyB)
                    buddies.Add(DataTableRealTimeCutInActors.ID.BUDDY_B);
                if(missionData.enableBuddyC)
                    buddies.Add(DataTableRealTimeCutInActors.ID.BUDDY_C);
                // Each pass gives the first remaining buddy a random remaining slot and removes
                // both, so no slot is used twice. Example: with A and C enabled, A draws index 1
                // of [01, 02, 03] and gets slot 02; C then draws from [01, 03].
                while (buddies.Count > 0)
                {
                    var randomIndex = UnityEngine.Random.Range(0, buddies.Count);
                    m_PlayRequest.actorList.Add(new PlayRequestParam.ActorParam(buddies[0], occupied[randomIndex]));
                    buddies.RemoveAt(0);
                    occupied.RemoveAt(randomIndex);
                }

                SetState(State.PlaySetup);
                return true;
            }
            else
            {
                if (_onFinish != null)
                    _onFinish();

                return false;
            }
        }

        /// <summary>
        /// Plays a battle cut-in by ID with the actors listed in its data row, and sets no pause
        /// callback. When the ID is not in the table the request still goes to PlaySetup with an
        /// empty actor list and true is returned.
        /// </summary>
        public bool PlayBattle(DataTableRealTimeCutIn.ID cutInID, Action _onFinish = null)
        {
            if (m_state != State.Ready)
            {
                if (_onFinish != null)
                    _onFinish();

                return false;
            }

            m_PlayRequest.Reset();

            m_PlayRequest.cutInID = cutInID;
            m_PlayRequest.cutInType = CutInType.Battle;
            m_PlayRequest.onFinish = _onFinish;

            DataTableRealTimeCutIn.DataPack cutInData;
            if (DataTable.Instance.GetTable<DataTableRealTimeCutIn>().TryGetData(m_PlayRequest.cutInID, out cutInData))
            {
                foreach (int targetID in cutInData.actors)
                {
                    // Root位置は既定値（ZEROのまま）
                    var id = (DataTableRealTimeCutInActors.ID)targetID;
                    // NONE entries in the row's actor list are skipped.
                    if (id != DataTableRealTimeCutInActors.ID.NONE)
                        m_PlayRequest.actorList.Add(new PlayRequestParam.ActorParam(id));
                }
            }

            SetState(State.PlaySetup);
            return true;
        }

        /// <summary>
        /// Pausing is only requested here: the bit is set while in Play and applied by the next
        /// update. Resuming from Pause is immediate, and TriggerPlay sees prev as Pause so nothing
        /// is restarted.
        /// </summary>
        public void Pause(bool b)
        {
            if (b)
            {
                if (GetState() == State.Play)
                    requestTriggerFlags |= 1 << (int)RtTriggerFlag.Pause;
            }
            else
            {
                if (GetState() == State.Pause)
                    SetState(State.Play);
            }
        }

        /// <summary>
        /// Cancels from Play or Pause, including Result cut-ins that ignore the cancel button;
        /// other states are left as they are.
        /// </summary>
        public void Stop()
        {
            if (m_state == State.Play || m_state == State.Pause)
            {
                SetState(State.Canceling);
            }
        }


        public State GetState()
        {
            return m_state;
        }

        /// <summary>
        /// Paused playback counts as not playing.
        /// </summary>
        public bool IsPlaying()
        {
            return GetState() == State.Play;
        }

        /// <summary>
        /// Set true when initialization finishes and false on Release.
        /// </summary>
        public bool AllowProcessing
        {
            get => m_allowProcessing;
            set => m_allowProcessing = value;
        }
        private bool m_allowProcessing = false;

        #region ルート位置制御.

        /// <summary>
        /// Stores a scene's root location under its cut-in type; null and duplicates are ignored.
        /// Initialize must have built the lists first.
        /// </summary>
        public void RegistRootLocation(RealTimeCutIn.RootLocationBase location)
        {
            m_playbackLocations.Regist(location);
        }

        public void UnregisterRootLocation(RealTimeCutIn.RootLocationBase location)
        {
            m_playbackLocations.Unregist(location);
        }

        #endregion


        #region アクター操作

        /// <summary>
        /// Fire-and-forget wrapper; the callback receives the actor once creation finishes, even
        /// when that actor is null.
        /// </summary>
        public void CreateActor(DataTableRealTimeCutInActors.ID actorID, Action<Actor> createdCb)
        {
            CreateActorAsync(actorID, createdCb).Forget();
        }
        /// <summary>
        /// Creates an actor, reuses or builds its animation container, parents it and assigns the
        /// animator controllers. Actors added outside a request are appended to actorList, so later
        /// placement, IsReadyToPlay and result lookups include them.
        /// </summary>
        private async UniTask<Actor> CreateActorAsync(DataTableRealTimeCutInActors.ID actorID, Action<Actor> createdCb = null)
        {
            //-- プレイアクターのList登録漏れは後で配置を調整する.
            if (m_PlayRequest.actorList.FindIndex((p) => p.actorID == actorID) < 0)
            {
                m_PlayRequest.actorList.Add(new PlayRequestParam.ActorParam(actorID));
            }

            // Actors is read without a null check, so the director must already be initialized.
            var actor = await Actors.CreateActor(actorID);
            RealTimeCutInAnmDataContainer container;
            if (!animationDatas.TryGetContainer(actorID, out container))
            {
                container = await animationDatas.Create(actorID);
            }

            if (actor)
            {
                //-- 親の差し替え更新.
                //-- カットインルートロケーションの同期.
                var parent = WorldObjects.Instance.cutinRoot.transform;
                // During setup, actors stay under the cut-in root and SetupPlaybackRootLocation
                // places them later; only actors created while playing are placed here, to match
                // the placement already done.
                if (GetState() == State.Play)
                {
                    switch (m_PlayRequest.cutInType)
                    {
                        case CutInType.Battle:
                            RealTimeCutInRootLocationBattle location1;
                            if (m_playbackLocations.TryGetLocations_Battle(out location1))
                            {
                                parent = location1.transform;
                            }
                            break;
                        case CutInType.MissionStart:
                            RealTimeCutInRootLocationMissionStart location2;
                            if (m_playbackLocations.TryGetLocations_MissionStart(out location2))
                            {
                                if (actorID == DataTableRealTimeCutInActors.ID.PLAYER00)
                                    parent = location2.PlayerLocation;
                                else
                                    parent = location2.BuddyLocation;
                            }
                            break;
                        // Result: a buddy created during play takes the first buddy slot with no
                        // children; if every slot is taken it stays under the cut-in root.
                        case CutInType.Result:
                            RealTimeCutInRootLocationResult location;
                            if (m_playbackLocations.TryGetLocations_Result(out location))
                            {
                                if (actorID == DataTableRealTimeCutInActors.ID.PLAYER00)
                                    parent = location.PlayerLocation;
                                else
                                {
                                    //--　カットインの配置は最初からきてそうね。
                                    //--　appendでのアクター配置は無駄だったかな.
                                    foreach (var loc in location.BuddyLocations)
                                    {
                                        if (loc.childCount == 0)
                                        {
                                            parent = loc;
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }

                actor.transform.SetParent(parent);
                actor.transform.ResetCoordinate();

                // Both the main and sub animator get the container's controllers; without a
                // container the actor keeps whatever controllers it had.
                if (container != null)
                {
                    //-- アニメーションをセットアップ.
                    actor.animator.runtimeAnimatorController = container.AnimatorController;
                    actor.animatorSub.runtimeAnimatorController = container.AnimatorControllerSub;
                }
            }

            // Invoked even when the actor is null.
            createdCb?.Invoke(actor);

            return actor;
        }

        /// <summary>
        /// ムービー置換で再生準備ができたか.
        /// </summary>
        /// <returns>アクターに配置しているアニメーションが差し替え済みならtrue</returns>
        public bool IsReadyToPlay()
        {
            // Reports false while paused, even if everything is loaded.
            if (m_bPause)
                return false;

            // True only when each requested actor exists and has an animation container; an empty
            // request list gives true.
            foreach (var param in m_PlayRequest.actorList)
            {
                var actor = Actors?.GetActor(param.actorID);
                if (actor == null)
                    return false;

                var container = animationDatas.GetContainer(param.actorID);
                if (container == null)
                    return false;
            }

            return true;
        }

        public Actor GetActor(DataTableRealTimeCutInActors.ID actorID)
        {
            Actor actor = Actors?.GetActor(actorID);
            return actor;
        }
        /// <summary>
        /// Returns false while the director data is missing, as well as for an unknown actor.
        /// </summary>
        public bool TryGetActor(DataTableRealTimeCutInActors.ID actorID, out Actor actor)
        {
            actor = Actors?.GetActor(actorID);
            return actor != null;
        }

        /// <summary>
        /// 指定場所にリザルトカットインで配置したアクターを探して取得する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Actor GetResultPlacedActor(CutInLocationIndex index)
        {
            // Returns the first actor whose location index matches; non-result requests use Root
            // for every actor, so asking for Root gives the first listed one.
            int i = m_PlayRequest.actorList.FindIndex(param => param.locationIndex == index);
            if (i >= 0)
            {
                return Actors?.GetActor(m_PlayRequest.actorList[i].actorID);
            }
            return null;
        }

        /// <summary>
        /// リザルトカットインでプレイヤーから見て奥にいるフレンズを取得する
        /// </summary>
        public Actor GetResultBuddyOnThisSide => GetResultPlacedActor(CutInLocationIndex.BuddyLocation_01);

        /// <summary>
        /// ミッション総合ランクをダミーのミッション結果ランクに変換する
        /// </summary>
        /// <returns>ダミーのミッション結果ランク</returns>
        public int GetResultRankToInt()
        {
            // Position of the current overall rank in rankList: S gives 0, A 1, and so on down to
            // D at 4; a rank outside the list is treated as D, giving 4.
            var rank = GameManager.Instance.MissionCurrentOverallRank;
            int enumIndex = rankList.IndexOf(rank);
            if (enumIndex < 0)
            {
                // 念のため、ミッション結果ランク仕様後の処理を追加
                enumIndex = rankList.Length - 1;
            }
            return enumIndex;
        }

        /// <summary>
        /// 指定ランダム値とアクターからアニメーション配列のインデックスを取得する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="baseCount"></param>
        /// <returns></returns>
        public int GetResultAnimationPatternIndex(DataTableRealTimeCutInActors.ID id, int baseCount)
        {
            // The player shares the camera's pattern slot; any other ID uses its own.
            id = id == DataTableRealTimeCutInActors.ID.PLAYER00
                    ? DataTableRealTimeCutInActors.ID.CAMERA
                    : id;

            // The slot is the ID's position among the enum's declared values, the same list that
            // sized the pattern array.
            int i = Array.IndexOf(typeof(DataTableRealTimeCutInActors.ID).GetEnumValues(), id);
            if (i < 0)
            {
                i = 0;    // 一致しない場合は、カメラ.
            }

            // Rounds baseCount down to a multiple of kPatternMax, adds it to the drawn pattern and
            // wraps by baseCount. Example: baseCount 25 gives an offset of 20; pattern 7 gives (7
            // + 20) % 25 = 2 and pattern 3 gives 23. For baseCount 5 the offset is 0 and pattern 7
            // gives 2.
            int base_count = kPatternMax * (baseCount / kPatternMax);
            return (_animationPatternIndexes[i] + base_count) % baseCount;
        }

        #endregion

        #region パラメータ参照インターフェース.

        /// <summary>
        /// A null controller is logged and ignored, keeping the previous one.
        /// </summary>
        public void SetUIController(UXBLoyaltySkillCutInController _uiController)
        {
            if (null == _uiController)
            {
                Debug.LogError($@"_uiController is null!");
                return;
            }

            m_uiController = _uiController;
        }

        public void ClearUIController()
        {
            m_uiController = null;
        }

        private UXBLoyaltySkillCutInController m_uiController = null;

        #endregion

        #region Fucking trigger.
        /// <summary>
        /// ORs raw flag bits into the request; only the Pause bit is acted on, and all bits are
        /// cleared at the next update.
        /// </summary>
        public void TriggerEvent(int flags)
        {
            requestTriggerFlags |= flags;
        }
        #endregion

        /// <summary>
        /// Reset hook shared by the cancel and GUI processes; the manager resets both in
        /// Initialize, and the cancel process again on each stop.
        /// </summary>
        private interface IProcessBase
        {
            void Reset();
        }

        private enum PlayState
        {
            PlayGuiCutIn,
            PlayingGuiCutIn,

            PlaySetup,
            Playing,
        }

        private enum SetupState
        {
            None,
            Processing,
            Ready,
        }

        /// <summary>
        /// Data for one cut-in: the timeline ID, the placement rules by type, the actors and the
        /// callbacks. Reset clears all of it so no callback carries over from an earlier request.
        /// </summary>
        private class PlayRequestParam
        {
            public DataTableRealTimeCutIn.ID cutInID = DataTableRealTimeCutIn.ID.NONE;
            public CutInType cutInType = CutInType.None;
            public Action onFinish;
            public Action onPause;

            public void Reset()
            {
                cutInID = DataTableRealTimeCutIn.ID.NONE;
                cutInType = CutInType.None;
                onPause = null;
                onFinish = null;
                actorList.Clear();
            }

            /// <summary>
            /// 再生するアクターのパラメータリスト.
            /// </summary>
            public List<ActorParam> actorList = new List<ActorParam>(typeof(DataTableRealTimeCutInActors.ID).GetEnumValues().Length);

            /// <summary>
            /// One actor to create and where to place it; the location index defaults to Root, and
            /// placement by index is read only for result cut-ins.
            /// </summary>
            public struct ActorParam
            {
                public DataTableRealTimeCutInActors.ID actorID;
                public CutInLocationIndex locationIndex;

                public ActorParam(DataTableRealTimeCutInActors.ID id, CutInLocationIndex locIndex = CutInLocationIndex.Root)
                {
                    actorID = id;
                    locationIndex = locIndex;
                }

                public void Reset()
                {
                    actorID = DataTableRealTimeCutInActors.ID.NONE;
                    locationIndex = CutInLocationIndex.Root;
                }
            }
        }

        #region コントローラクラス

        /// <summary>
        /// コントローラクラスのベースクラス.
        /// </summary>
        public abstract class ControllerBase
        {
            /// <summary>
            /// States shared by the actor, director and screen controllers.
            /// </summary>
            public enum ControllerState
            {
                None,
                Initialize,
                Ready,
                Play,
                Stop,
                Pause,
            }
            /// <summary>
            /// Polled by the manager: IsInitialized of the director gates Ready, and IsReadyToPlay
            /// gates each step of the play setup.
            /// </summary>
            public bool IsInitialized { get; protected set; } = false;
            public bool IsReadyToPlay { get; protected set; } = false;

            public ControllerState State { get; protected set; } = ControllerState.None;

            /// <summary>
            /// 状態変化のデリゲートトリガー関数群.
            /// </summary>
            protected Dictionary<ControllerState, Action> TriggerStateFunc = new Dictionary<ControllerState, Action>(typeof(ControllerState).GetEnumValues().Length);

            public abstract void Initialize();
            public abstract void Release();
            public abstract void PlaySetup(DataTableRealTimeCutIn.ID cutInID);
            public virtual void Update(float deltaTime) { }

            /// <summary>
            /// These only change State; the work is whatever action a subclass registered in
            /// TriggerStateFunc for that state.
            /// </summary>
            public void Play() { SetState(ControllerState.Play); }
            public void Pause() { SetState(ControllerState.Pause); }
            public void Stop() { SetState(ControllerState.Stop); }

            /// <summary>
            /// The new state is stored before its action runs, so an action that calls SetState
            /// again, as the actor controller's stop does, leaves that later state in place. A
            /// state with no registered action only changes State.
            /// </summary>
            protected virtual void SetState(ControllerState newState)
            {
                State = newState;
                if (TriggerStateFunc.TryGetValue(State, out var func))
                {
                    func.Invoke();
                }
            }
        }

        /// <summary>
        /// Keeps one list of root locations per cut-in type; the array has one slot per declared
        /// CutInType value and is indexed by the type's integer value.
        /// </summary>
        public class RootLocationList
        {
            private List<RootLocationBase>[] locationList = new List<RootLocationBase>[typeof(CutInType).GetEnumValues().Length];

            /// <summary>
            /// Releases first, then gives each type an empty list with room for three.
            /// </summary>
            public void Initialize()
            {
                Release();
                for (int i = 0; i < locationList.Length; i++)
                {
                    locationList[i] = new List<RootLocationBase>(3);
                }
            }

            /// <summary>
            /// Clears and nulls every list; Initialize must run again before registering.
            /// </summary>
            public void Release()
            {
                for (int i = 0; i < locationList.Length; i++)
                {
                    if (locationList[i] != null)
                    {
                        locationList[i].Clear();
                        locationList[i] = null;
                    }
                }
            }

            /// <summary>
            /// Ignores null and locations already present, so registering twice keeps one entry.
            /// </summary>
            public void Regist(RootLocationBase location)
            {
                if (location == null) return;

                var type = location.Type;

                var list = locationList[(int)type];

                var index = list.FindIndex(loc => loc == location);
                if (index != -1)
                    return;

                list.Add(location);
            }

            /// <summary>
            /// Does nothing when the type's list has been released.
            /// </summary>
            public void Unregist(RootLocationBase location)
            {
                var type = location.Type;

                var list = locationList[(int)type];
                if (list != null)
                {
                    list.Remove(location);
                }
            }

            /// <summary>
            /// Returns the location of the type closest to basePos by squared distance; a tie keeps
            /// the one registered first, and an empty or released list gives null.
            /// </summary>
            private RootLocationBase FindNearlestLocation(CutInType type, Vector3 basePos)
            {
                RootLocationBase nearlest = null;

                var list = locationList[(int)type];
                if (list != null)
                {
                    // Starting from MaxValue lets the first location win the first comparison.
                    float len = float.MaxValue;

                    foreach (var loc in list)
                    {
                        float cmp = Vector3.SqrMagnitude(loc.transform.position - basePos);
                        if (len > cmp)
                        {
                            nearlest = loc;
                            len = cmp;
                        }
                    }
                }
                return nearlest;
            }

            /// <summary>
            /// Distance from the world origin decides when several locations of a type are
            /// registered; the as cast makes the result false if the closest one is of another
            /// class.
            /// </summary>
            public bool TryGetLocations_MissionStart(out RealTimeCutInRootLocationMissionStart root)
            {
                root = FindNearlestLocation(CutInType.MissionStart, Vector3.zero) as RealTimeCutInRootLocationMissionStart;
                return root != null;
            }
            public bool TryGetLocations_Result(out RealTimeCutInRootLocationResult root)
            {
                root = FindNearlestLocation(CutInType.Result, Vector3.zero) as RealTimeCutInRootLocationResult;
                return root != null;
            }
            public bool TryGetLocations_Battle(out RealTimeCutInRootLocationBattle root)
            {
                root = FindNearlestLocation(CutInType.Battle, Vector3.zero) as RealTimeCutInRootLocationBattle;
                return root != null;
            }

            /// <summary>
            /// Gives every registered location back its play root after playback.
            /// </summary>
            public void ResetRoot()
            {
                foreach (var list in locationList)
                {
                    if (list != null)
                    {
                        foreach (var loc in list)
                        {
                            loc.ResetPlayRoot();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Hides the world root during a cut-in while keeping its InGameCamera objects out of it;
        /// Inactivate and Activate are meant to be paired, since Activate restores what the last
        /// Inactivate recorded.
        /// </summary>
        protected class WorldObjectRootActivationController
        {
            /// <summary>
            /// Records one object's parent at construction, moves it to the new parent, and Restore
            /// puts it back.
            /// </summary>
            private class EvacuationParentData
            {
                public GameObject o = null;
                public Transform parent = null;
                public EvacuationParentData(GameObject _o, Transform newparent)
                {
                    o = _o;
                    parent = _o.transform.parent;
                    _o.transform.SetParent(newparent);
                }
                public void Restore()
                {
                    o.transform.SetParent(parent);
                }
            }
            /// <summary>
            /// Starts empty; holds the cameras moved by the last Inactivate until Activate restores
            /// them.
            /// </summary>
            private EvacuationParentData[] m_evacuatedCameras = new EvacuationParentData[0];

            public void Initialize()
            {

            }

            public void Release()
            {
                // m_evacuatedCameras は常に要素を空にしてるはず.
                m_evacuatedCameras = null;
            }

            public void SetActive(bool b)
            {
                if (b)
                {
                    Activate();
                }
                else
                {
                    Inactivate();
                }
            }

            /// <summary>
            /// Reactivates the world root, then restores each saved camera's parent and empties the
            /// array, so a second Activate restores nothing.
            /// </summary>
            private void Activate()
            {
                var mgr = RealTimeCutInSystemManager.Instance;

                WorldObjects.Instance.worldObjectRoot.SetActive(true);

                //-- 退避したカメラを元に戻す.
                for (int i = 0; i < m_evacuatedCameras.Length; i++)
                {
                    m_evacuatedCameras[i].Restore();
                    m_evacuatedCameras[i] = null;
                }
                Array.Resize(ref m_evacuatedCameras, 0);
            }
            /// <summary>
            /// Moves each InGameCamera under the world root up to the root's parent before
            /// deactivating the root, so deactivating the root does not also deactivate those
            /// cameras. Cameras on inactive objects are not found and stay under the root.
            /// </summary>
            private void Inactivate()
            {
                var worldObjectRoot = WorldObjects.Instance.worldObjectRoot;

                //-- カメラは親から外しておく
                var cameras = worldObjectRoot.GetComponentsInChildren<InGameCamera>();
                Array.Resize(ref m_evacuatedCameras, cameras.Length);

                for (int i = 0; i < cameras.Length; i++)
                {
                    var camera = cameras[i];
                    // The root's own parent is the temporary home, keeping the cameras at the same
                    // hierarchy level as the root.
                    m_evacuatedCameras[i] = new EvacuationParentData(camera.gameObject, worldObjectRoot.transform.parent);
                }

                worldObjectRoot.SetActive(false);
            }
        }

        /// <summary>
        /// アクターコントローラ.
        /// </summary>
        private class ActorDataController : ControllerBase
        {
            /// <summary>
            /// No loading is needed, so the controller is initialized and Ready at once; actors are
            /// made later in PlaySetup.
            /// </summary>
            public override void Initialize()
            {
                SetState(ControllerState.Initialize);

                TriggerStateFunc[ControllerState.Play] = TriggerPlay;
                TriggerStateFunc[ControllerState.Stop] = TriggerStop;

                IsInitialized = true;
                IsReadyToPlay = false;
                SetState(ControllerState.Ready);
            }
            public override void Release()
            {
                IsReadyToPlay = false;

                IsInitialized = false;

                RemoveActors();

                SetState(ControllerState.None);
            }
            /// <summary>
            /// The cut-in ID overload does nothing; actor setup goes through the list overload.
            /// </summary>
            public override void PlaySetup(DataTableRealTimeCutIn.ID cutInID)
            {
            }
            /// <summary>
            /// アクターを作成して配置する.
            /// </summary>
            /// <param name="list"></param>
            public void PlaySetup(List<PlayRequestParam.ActorParam> list)
            {
                CreateActors(list).Forget();
            }
            /// <summary>
            /// Removes any actors left from before, then creates each requested actor in list
            /// order, awaiting each, and only then reports ready.
            /// </summary>
            private async UniTask<bool> CreateActors(List<PlayRequestParam.ActorParam> list)
            {
                RemoveActors();

                var mgr = RealTimeCutInSystemManager.Instance;

                foreach (var param in list)
                {
                    await mgr.CreateActorAsync(param.actorID);
                }

                IsReadyToPlay = true;
                return IsReadyToPlay;
            }
            /// <summary>
            /// Guarded by isInstancing, so nothing is released when no manager instance exists.
            /// </summary>
            private void RemoveActors()
            {
                IsReadyToPlay = false;
                if (RealTimeCutInSystemManager.isInstancing)
                {
                    RealTimeCutInSystemManager.Instance.Actors?.ReleaseActors();
                }
            }

            public void TriggerPlay()
            {
            }
            /// <summary>
            /// Hides all actors, releases them and returns to Ready; the nested SetState leaves the
            /// controller in Ready instead of Stop.
            /// </summary>
            public void TriggerStop()
            {
                RealTimeCutInSystemManager.Instance.Actors?.SetActiveAll(false);
                RemoveActors();
                SetState(ControllerState.Ready);
            }
        }

        

        /// <summary>
        /// Two-step cancel: the first press of any button opens a window of dispSec seconds, and
        /// only a press of the cancel button inside that window cancels. Reset closes the window.
        /// </summary>
        private class CancelProcess : IProcessBase
        {
            /// <summary>
            /// Length of the cancel window in seconds.
            /// </summary>
            private const float dispSec = 3f;
            private float timer = dispSec;
            private bool isAllowCancelButton = false;

            public void Reset()
            {
                TerminateDisplayGUI();
            }

            /// <summary>
            /// Opening while already open does not restart the timer.
            /// </summary>
            void StartDisplayGUI()
            {
                if (isAllowCancelButton) return;

                isAllowCancelButton = true;
                timer = dispSec;
            }
            void TerminateDisplayGUI()
            {
                if (!isAllowCancelButton) return;

                isAllowCancelButton = false;
                timer = 0;
            }

            /// <summary>
            /// 処理するかどうかをチェックする.
            /// </summary>
            /// <param name="deltaTime"></param>
            /// <param name="cancelButton">キャンセルに使うボタン.</param>
            /// <returns></returns>
            public bool UpdateCancelButtonTrigger(float deltaTime, GFCInput.ButtonType cancelButton)
            {
                // Example at 60 fps: the window lasts about 180 updates (3 / 0.0167). The press
                // that opens the window never cancels in that same update, and once the window
                // runs out, the next press opens it again.
                bool ret = false;

                if (isAllowCancelButton)
                {
                    timer -= deltaTime;
                    if (timer > 0)
                    {
                        if (GFCInput.Instance.ButtonDown(cancelButton))
                        {
                            TerminateDisplayGUI();

                            ret = true;
                        }
                    }
                    else
                    {
                        TerminateDisplayGUI();
                    }
                }
                else
                {
                    if (GFCInput.Instance.AnyButtonDown())
                    {
                        StartDisplayGUI();
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Owns the director data created from a prefab key and the timeline controller inside it;
        /// play and stop are passed on to that controller.
        /// </summary>
        public class DirectorController : ControllerBase
        {
            private DirectorData m_data = null;
            public DirectorData Data => m_data;
            /// <summary>
            /// Null until InitializeAsync has created the data; the manager reaches the actors
            /// through this.
            /// </summary>
            public RealTimeCutInDirectorController Controller => Data?.Controller;

            public override void Initialize()
            {
                IsInitialized = false;

                SetState(ControllerState.Initialize);

                TriggerStateFunc[ControllerState.Play] = TriggerPlay;
                TriggerStateFunc[ControllerState.Stop] = TriggerStop;

                InitializeAsync().Forget();
            }
            public override void Release()
            {
                m_data?.Release();
                m_data = null;
            }
            /// <summary>
            /// Sets the cut-in's timeline into the controller when the timeline data has it;
            /// otherwise Setup is skipped and readiness is still reported.
            /// </summary>
            public override void PlaySetup(DataTableRealTimeCutIn.ID cutInID)
            {
                var timelineData = RealTimeCutInSystemManager.Instance.timelineDatas.GetContainerData(cutInID);
                if (timelineData != null)
                {
                    Controller.Setup(timelineData.timeline);
                }
                IsReadyToPlay = true;
            }

            /// <summary>
            /// Builds the director data, waits for its prefab to be ready, prepares the camera
            /// actor, and only then sets IsInitialized, which lets the manager move from Initialize
            /// to Ready.
            /// </summary>
            private async UniTaskVoid InitializeAsync()
            {
                m_data = new DirectorData();
                m_data.Setup("REALTIMECUTIN_PRE_DIRECTOR");

                //-- Prefabの生成完了を待つ.
                await UniTask.WaitUntil(() => Data.IsReady);

                //-- カメラアクターのセットアップ
                InitializeCameraActor();

                IsInitialized = true;
                SetState(ControllerState.Ready);
            }
            /// <summary>
            /// カメラアクターのセットアップ.
            /// </summary>
            private void InitializeCameraActor()
            {
                // The camera actor is kept hidden under the cut-in root with an added, disabled
                // CRI listener; StartDirectionCamera enables both when playback starts.
                var cameraComponent = Controller.Actors.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                cameraComponent.gameObject.name = "RealTimeCutIn_Camera";
                cameraComponent.transform.SetParent(WorldObjects.Instance.cutinRoot.transform);
                cameraComponent.gameObject.SetActive(false);

                // Passing true lets GetComponentInChildren find the Camera although the actor was
                // just deactivated.
                var listener = cameraComponent.gameObject.GetComponentInChildren<Camera>(true).gameObject.ExSafeAddComponent<CriAtomListener>();
                listener.enabled = false;
            }


            private void TriggerPlay()
            {
                Controller.Play();
            }
            /// <summary>
            /// Clears readiness so the next PlaySetup must set it again.
            /// </summary>
            private void TriggerStop()
            {
                Controller.Stop();
                IsReadyToPlay = false;
            }
        }

        private class GUICutInProcess : IProcessBase
        {
            public void Reset()
            {
            }
        }

        /// <summary>
        /// スクリーン設定のコントローラ.
        /// </summary>
        private class ScreenController : ControllerBase
        {
            // camera
            private const string ParamKey_screen_fade = "camera_screen_fade";
            private const string ParamKey_focal_length = "camera_focal_length";
            private const string ParamKey_bloom_intensity = "camera_bloom_intensity";
            private const string ParamKey_bloom_threshold = "camera_bloom_threshold";
            /// <summary>
            /// Animator parameter hashes, filled in StartDirectionCamera and used each frame to
            /// drive fade, field of view and bloom from the camera actor's animator.
            /// </summary>
            int param_hash_screen_fade;
            int param_hash_focal_length;
            int param_hash_bloom_intensity;
            int param_hash_bloom_threshold;

            /// <summary>
            /// The camera and bloom in use before the cut-in; FinishDirectionCamera gives them
            /// back, with the bloom values saved in m_backupParams.
            /// </summary>
            Camera m_orgCamera = null;
            Bloom m_orgBloom = null;

            private struct BackupParams
            {
                public float bloom_threshold;
                public float bloom_intensity;
            };
            BackupParams m_backupParams;

            RealTimeCutInFadeExecuter m_fadeExecuter;

            /// <summary>
            /// Set once the director reports Playing; until then the animator-driven updates and
            /// fade color stay off.
            /// </summary>
            bool isControllerPlaying = false;

            public override void Initialize()
            {
                SetState(ControllerState.Initialize);

                TriggerStateFunc[ControllerState.Play] = TriggerPlay;
                TriggerStateFunc[ControllerState.Stop] = TriggerStop;

                IsInitialized = true;
                SetState(ControllerState.Ready);
            }
            public override void Release()
            {
                m_orgCamera = null;
                m_orgBloom = null;
                m_fadeExecuter = null;
            }

            /// <summary>
            /// Reads the manager's state, not its own: PlaySetup clears the playing flag, and in
            /// Play the flag is set on the first update that sees the director Playing, with focal
            /// length and bloom driven from the next update on.
            /// </summary>
            public override void Update(float deltaTime)
            {
                var mgr = RealTimeCutInSystemManager.Instance;
                switch (mgr.GetState())
                {
                    case RealTimeCutInSystemManager.State.PlaySetup:
                        isControllerPlaying = false;
                        break;

                    case RealTimeCutInSystemManager.State.Play:
                        if (isControllerPlaying)
                        {
                            UpdateFocalLength();
                            UpdateBloom();
                        }
                        else
                        {
                            if (mgr.directorCtrl.Controller.CurrPlayState == RealTimeCutIn.RealTimeCutInDirectorController.PlayState.Playing)
                            {
                                isControllerPlaying = true;
                            }
                        }
                        break;
                }

            }
            /// <summary>
            /// Nothing to load, so readiness is immediate.
            /// </summary>
            public override void PlaySetup(DataTableRealTimeCutIn.ID cutInID)
            {
                IsReadyToPlay = true;
            }

            /// <summary>
            /// Swaps to the cut-in camera, then starts the animator-driven fade.
            /// </summary>
            private void TriggerPlay() 
            {
                StartDirectionCamera();
                StartScreenFade();
            }
            private void TriggerStop()
            {
                FinishDirectionCamera();
                FinishScreenFade();
            }

            /// <summary>
            /// コンポーネント間のデータを値コピーする(指定フィールドは除外する)
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="targetObject"></param>
            /// <param name="srcObject"></param>
            static void CopyCompomentField<T>(GameObject targetObject, GameObject srcObject, string[] ignoreKeys = null)
            {
                // Copies each non-public instance field that reflection returns for the target's
                // runtime type from src into target, except those named in ignoreKeys; both
                // objects must carry a T.
                var target = targetObject.GetComponent<T>();
                var src = srcObject.GetComponent<T>();
                var infoList = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (var info in infoList)
                {
                    if (ignoreKeys != null &&
                        Array.FindIndex(ignoreKeys, key => key == info.Name ) != -1)
                    {
                        continue;
                    }
                    info.SetValue(target, info.GetValue(src));
                }
            }

            void StartDirectionCamera()
            {
                // The result cut-in starts after MissionSystem has hidden the world root, and the game
                // camera with it, so Camera.main finds none; the world's camera actor is taken then.
                m_orgCamera = Camera.main ?? WorldObjects.Instance.camera?.GetComponentInChildren<Camera>(true);
                // The cut-in camera copies the original camera's settings and its URP additional
                // data, so rendering matches the game view.
                var actor_camera = RealTimeCutInSystemManager.Instance.Actors.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                actor_camera.SetActive(true);

                var realTimeCutInCamera = actor_camera.GetComponentInChildren<Camera>(true);
                realTimeCutInCamera.CopyFrom(m_orgCamera);      
                CopyCompomentField<UniversalAdditionalCameraData>(realTimeCutInCamera.gameObject, m_orgCamera.gameObject);

                // カメラの回転・座標をリセットする
                realTimeCutInCamera.transform.rotation = Quaternion.identity;
                // The camera is turned 180 degrees about Y and placed at its parent's origin, so
                // the camera actor's own transform sets the view.
                realTimeCutInCamera.transform.localRotation = Quaternion.Euler(0, 180f, 0);
                realTimeCutInCamera.transform.localScale = Vector3.one;
                realTimeCutInCamera.transform.position = Vector3.zero;
                realTimeCutInCamera.transform.localPosition = Vector3.zero;

                var realTimeListener = realTimeCutInCamera.gameObject.GetComponent<CriAtomListener>();

                var mainCameraListener = m_orgCamera.gameObject.GetComponent<CriAtomListener>();

                // Audio follows the view: the cut-in camera's listener is switched on and the
                // original's off, and the original camera object is deactivated until
                // FinishDirectionCamera.
                realTimeCutInCamera.enabled = true;
                realTimeListener.enabled = true;
                if (mainCameraListener != null)
                {
                    mainCameraListener.enabled = false;
                }
                // Deactivating the original camera's object also stops its other components until
                // FinishDirectionCamera reactivates it.
                m_orgCamera.enabled = false;
                m_orgCamera.gameObject.SetActive(false);

                // Volume
                var scene = SceneManager.GetActiveScene();
                // Only Volume components on the root objects of the active scene are searched, not
                // their children.
                foreach (var go in scene.GetRootGameObjects())
                {
                    foreach (var volume in go.GetComponents<Volume>())
                    {
                        // TryGet writes m_orgBloom on every call, so the search stops at the
                        // first bloom found, leaving both loops.
                        if (volume.profile.TryGet(out m_orgBloom))
                        {
                            break;
                        }
                    }
                    if (m_orgBloom != null) { break; }
                }
                // The values saved here are written back in FinishDirectionCamera, since
                // UpdateBloom changes the shared profile in place.
                if (m_orgBloom != null)
                {
                    m_backupParams.bloom_intensity = m_orgBloom.intensity.value;
                    m_backupParams.bloom_threshold = m_orgBloom.threshold.value;
                }

                // Animation Hash
                param_hash_screen_fade = actor_camera.animator.parameters.GetParameterHash(ParamKey_screen_fade);
                param_hash_focal_length = actor_camera.animator.parameters.GetParameterHash(ParamKey_focal_length);
                param_hash_bloom_intensity = actor_camera.animator.parameters.GetParameterHash(ParamKey_bloom_intensity);
                param_hash_bloom_threshold = actor_camera.animator.parameters.GetParameterHash(ParamKey_bloom_threshold);

                // Stop Playable
                actor_camera.animator.playableGraph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
                // The camera actor's own animator graph is set to manual time and stopped, so it
                // does not advance by itself.
                actor_camera.animator.playableGraph.Stop();
            }
            /// <summary>
            /// One executer is kept and reused across playbacks; its color comes from
            /// _fadeColorFunc on each update.
            /// </summary>
            void StartScreenFade()
            {
                if (m_fadeExecuter == null)
                {
                    m_fadeExecuter = new RealTimeCutInFadeExecuter(_fadeColorFunc);
                }
                Fader.Instance.FadeFromExecuter(m_fadeExecuter);
            }

            /// <summary>
            /// Maps the animator's fade value to a filler color: its sign picks black or white and
            /// its size the alpha. Example: −0.5 gives black at alpha 0.5; 1.5 gives white scaled
            /// by 1.5 with alpha clamped to 1. Before the director plays, the Fader's current color
            /// is returned so the screen stays as it was.
            /// </summary>
            private Color _fadeColorFunc()
            {
                var actor_camera = RealTimeCutInSystemManager.Instance.Actors.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                if (isControllerPlaying)
                {
                    float cutin_alpha = actor_camera.animator.GetFloat(param_hash_screen_fade);
                    var abs = Mathf.Abs(cutin_alpha);
                    var color = (cutin_alpha < 0f ? Color.black : Color.white);
                    color = color * Mathf.Max(abs, 1f);
                    color.a = Mathf.Clamp01(abs);
                    return color;
                }
                else
                {
                    return Fader.Instance.FillerColor;
                }
            }

            /// <summary>
            /// The animator value, with the camera's current fieldOfView passed as the default, is
            /// raised to at least 1 and adjusted for the aspect ratio before being set as
            /// fieldOfView.
            /// </summary>
            void UpdateFocalLength()
            {
                var actor_camera = RealTimeCutInSystemManager.Instance.Actors.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                var realTimeCutInCamera = actor_camera.GetComponentInChildren<Camera>(true);
                float current_focal_length = actor_camera.animator.GetFloat(param_hash_focal_length, realTimeCutInCamera.fieldOfView);

                float focal_length = Mathf.Max(current_focal_length, 1.0f);
                realTimeCutInCamera.fieldOfView = PersistentUIController.CalcAspectRatioAdjustedVerticalFov(focal_length);
            }
            /// <summary>
            /// Writes the animator's bloom values into the scene's shared profile each frame, with
            /// the current values as defaults; nothing happens if no bloom was found.
            /// </summary>
            void UpdateBloom()
            {
                if (m_orgBloom != null)
                {
                    var actor_camera = RealTimeCutInSystemManager.Instance.Actors.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                    m_orgBloom.intensity.value = actor_camera.animator.GetFloat(param_hash_bloom_intensity, m_orgBloom.intensity.value);
                    m_orgBloom.threshold.value = actor_camera.animator.GetFloat(param_hash_bloom_threshold, m_orgBloom.threshold.value);
                }
            }

            /// <summary>
            /// Undoes StartDirectionCamera: the original camera and its listener come back, the
            /// cut-in camera and its listener go off, and bloom returns to the saved values. The
            /// null check makes a second call do nothing, since the references are cleared at the
            /// end.
            /// </summary>
            void FinishDirectionCamera()
            {
                if (m_orgCamera != null)
                {
                    var actor_camera = RealTimeCutInSystemManager.Instance.Actors.GetActor(DataTableRealTimeCutInActors.ID.CAMERA);
                    var realTimeCutInCamera = actor_camera.GetComponentInChildren<Camera>(true);

                    var realTimeListener = realTimeCutInCamera.gameObject.GetComponent<CriAtomListener>();

                    var mainCameraListener = m_orgCamera.gameObject.GetComponent<CriAtomListener>();

                    m_orgCamera.gameObject.SetActive(true);
                    m_orgCamera.enabled = true;
                    if (mainCameraListener != null)
                    {
                        mainCameraListener.enabled = true;
                    }
                    realTimeCutInCamera.enabled = false;
                    realTimeListener.enabled = false;

                    // Volume refresh
                    if (m_orgBloom != null)
                    {
                        m_orgBloom.intensity.value = m_backupParams.bloom_intensity;
                        m_orgBloom.threshold.value = m_backupParams.bloom_threshold;
                    }

                    // release
                    m_orgBloom = null;
                    m_orgCamera = null;
                }
            }
            /// <summary>
            /// Forces the Fader to finish, which ends the executer-driven fade.
            /// </summary>
            void FinishScreenFade()
            {
                Fader.Instance.FadeForceFinish();
            }

            /// <summary>
            /// Fade executer whose color is taken from a function on every update instead of being
            /// interpolated.
            /// </summary>
            private class RealTimeCutInFadeExecuter : Fader.FadeExecuterFixedFilterBase
            {
                private System.Func<Color> _fnColor;
                public RealTimeCutInFadeExecuter(System.Func<Color> _colorFunc) : base(1f)
                {
                    _fnColor = _colorFunc;
                }

                protected override void startInitialize()
                {
                    FillerActive = true;
                }

                /// <summary>
                /// With a color function set it returns false on every call, so the fade keeps
                /// running until something ends it, here FinishScreenFade.
                /// </summary>
                protected override bool update(float t)
                {
                    if (_fnColor == null)
                        return true;

                    var colPair = _fnColor();
                    // An alpha below Mathf.Epsilon switches the filler off and clears its color.
                    if (colPair.a < Mathf.Epsilon)
                    {
                        FillerActive = false;
                        FillerColor = Color.clear;
                    }
                    else
                    {
                        FillerActive = true;
                        FillerColor = colPair;
                    }
                    return false;
                }

                protected override void finish()
                {
                    FillerActive = false;
                }
            }
        }
        #endregion
    }
}
