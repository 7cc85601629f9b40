/*
 * Drives an actor's action playback one act at a time. Requests are queued by priority and
 * consumed at the start of each fixed step by UpdateAct, which exits the previous act, resets
 * per-act state and enters the new act's data from the loaded playback asset. Between changes,
 * UpdateAct advances the scaled act time that the playback collection uses for its state events
 * and updates, then runs combo timing for players and the dead timer. The component stays disabled
 * until the playback asset has loaded asynchronously, and it re-initializes when the actor is
 * reused from a pool. It also owns the looped sound handles, which are stopped on act change and
 * on removal.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using App.Core;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using System.Threading;
using Rensaren.GameFrame;

namespace App.ActorCartridge
{
    [System.Serializable]
    [DisallowMultipleComponent]
    public class ActorActPlayback : ActorCartridgeBase<ActorActPlayback>
    {
        /// <summary>
        /// Set true at the end of localInitialize and cleared again in OnRemoveActor.
        /// </summary>
        public bool isPlaybackStart { get; private set; } = false;

        /// <summary>
        /// The dead timer only accumulates while this is set; StartDeadTimer sets it, and
        /// ResetDeadTimer clears it together with the elapsed time.
        /// </summary>
        private bool m_enableDeadTimer = false;


        private static readonly float kDeadTimerMax = 6f; //あと6秒で死亡
        private float m_deadTimer = 0f;

        private bool m_AllEffectKill = false;
        public void SetAllEffectKillState(bool enable) => m_AllEffectKill = enable;


        /// <summary>
        /// Playback asset loaded from m_actData. It stays null until LoadActionData completes, so
        /// UpdateAct must not run before then; that is why Register disables the component.
        /// </summary>
        private ActPlaybackScriptableObject m_actSco = null;
        
        /// <summary>
        /// Per-act speed multiplier and the system stop factor, which is either 0 or 1. Act time
        /// advances by deltaTime times both, and both return to 1 on every act change.
        /// </summary>
        private float m_actTimeScale = 1f;
        private float m_actTimeScaleSystem = 1f;

        /// <summary>
        /// Scaled and unscaled seconds since the current act began. Both are reset to 0 on an act
        /// change and are not advanced on that first step.
        /// </summary>
        private double m_actTime = 0.0d;
        private double m_actRealTime = 0.0d;

        /// <summary>
        /// The publish counter rises once per act change. The same-action counter counts
        /// consecutive restarts of the same act and drops to 0 when a different act starts.
        /// </summary>
        private int m_publishCounter = 0;
        private int m_sameActionCounter = 0;

        /// <summary>
        /// Previous, current and pending act; a pending value other than NONE is consumed by the
        /// next UpdateAct.
        /// </summary>
        private DataTableAct.ID m_oldActID = DataTableAct.ID.NONE;
        private DataTableAct.ID m_activeActID = DataTableAct.ID.NONE;
        private DataTableAct.ID m_requestActID = DataTableAct.ID.NONE;

        /// <summary>
        /// Follow-up acts set during an act. ResetForActionChange clears them to NONE, so they must
        /// be set again after each change.
        /// </summary>
        private DataTableAct.ID m_fallActID = DataTableAct.ID.NONE;
        private DataTableAct.ID m_groundTouchActID = DataTableAct.ID.NONE;

        /// <summary>
        /// Acts for button releases, also cleared to NONE on every act change.
        /// </summary>
        private DataTableAct.ID m_releaseButtonTriangleActID = DataTableAct.ID.NONE;
        private DataTableAct.ID m_releaseButtonCircleActID = DataTableAct.ID.NONE;
        private DataTableAct.ID m_releaseButtonCrossActID = DataTableAct.ID.NONE;
        private DataTableAct.ID m_releaseButtonSquareActID = DataTableAct.ID.NONE;

        /// <summary>
        /// Larger values win. A request is accepted only while the pending priority is less than or
        /// equal to the new one, and the pending priority returns to None once the act changes.
        /// </summary>
        public enum ActRequestPriority
        {
            None = 0,
            Normal = 1,
            System = 2,
            SystemHigh = 3,
        }

        private ActRequestPriority m_requestActPriority = ActRequestPriority.None;

        #region パラメータ
        private Vector3 m_actParameter = Vector3.zero;
        private Vector3 m_actRequestArg = Vector3.zero;
        private Vector3 m_actVelocity = Vector3.zero;
        private Vector3 m_actAnimatorVelocity = Vector3.zero;
        #endregion
        /// <summary>
        /// Bit flags read with isState and written with setState; cleared to None on every act
        /// change.
        /// </summary>
        private ActPlaybackState.State m_state = 0;

        private ActPlaybackCollection m_playback = new ActPlaybackCollection();

        /// <summary>
        /// Created only for player actors; while it is null, ComboUpdate is skipped.
        /// </summary>
        private ActPlaybackComboShift.ComboShiftEventPool m_comboShiftEventPool = null;

        /// <summary>
        /// Default reference assigned in code; the inspector or actData can replace it before
        /// first-time initialization starts the load.
        /// </summary>
        [SerializeField] private AssetReferenceActorActPlaybackScriptableObject m_actData = new AssetReferenceActorActPlaybackScriptableObject("0302e4c0476ac4ecfa7817302c654cbe");
        public AssetReferenceActorActPlaybackScriptableObject actData { get => m_actData; set => m_actData = value; }

        /// <summary>
        /// One slot per looped sound effect; SoundEffectAllStop stops every slot and nulls it.
        /// </summary>
        private CriAtomSourceController[] m_seHandles = new CriAtomSourceController[ActPlaybackSE.Parameter.LoopSESlotMax];
        public CriAtomSourceController[] seHandles => m_seHandles;

        #region カートリッジI/F
        /// <summary>
        /// Starts disabled so no update runs before LoadActionData has the playback asset. The four
        /// handlers are passed to Entry, and the null slots are left unhooked.
        /// </summary>
        public override void Register()
        {
            enabled = false;
            Entry(_firstTimeInitialize, _initialize, _preFixedUpdate, null, null, _fixedUpdateLast, null, null, null);
        }
        private void _firstTimeInitialize(UniRx.Unit a)
        {
            // アニメーターが設定されている場合
            if (actor.animator != null)
            {
                // Keeps the animator's controller state when the object is disabled instead of
                // resetting it.
                actor.animator.keepAnimatorControllerStateOnDisable = true;
            }
            // サブアニメーターが設定されている場合
            if (actor.animatorSub != null)
            {
                actor.animatorSub.keepAnimatorControllerStateOnDisable = true;
            }

            // アクション管理データを非同期で設定する
            LoadActionData(GameFrame.appCancelToken).Forget();
        }
        /// <summary>
        /// アクションデータをロードする
        /// </summary>
        /// <param name="ctoken"></param>
        /// <returns></returns>
        private async UniTaskVoid LoadActionData(CancellationToken ctoken)
        {
            // アクションデータが未設定の場合
            if (m_actSco == null)
            {
                // Loads only when no asset is set yet. If the app token is cancelled, the await
                // throws and the rest of the setup is skipped.
                var data = await Addressables.LoadAssetAsync<ActPlaybackScriptableObject>(m_actData).WithCancellation(ctoken);
                m_actSco = data;
            }

            m_actSco.RuntimeInitialize(false);

            if (actor.actorType == DataTableActorType.ID.PLAYER)
            {
                m_comboShiftEventPool = new ActPlaybackComboShift.ComboShiftEventPool();
            }
            // Updates are switched on only now that m_actSco exists; localInitialize then queues
            // IDLE if nothing was requested.
            enabled = true;
            localInitialize();
        }
        /// <summary>
        /// アクターが削除される直前の処理
        /// </summary>
        /// <param name="actor"></param>
        static void OnRemoveActor(Actor actor, bool isSystemRemove)
        {
            // Static so that the same delegate can be removed with -=. It forces IDLE, zeroes the
            // animator parameters, stops timing and sounds, then unsubscribes to balance the += in
            // localInitialize.
            actor.actPlayback.RequestAct(DataTableAct.ID.IDLE, true);
            actor.actPlayback.SetActParameter(Vector3.zero);
            actor.actPlayback.isPlaybackStart = false;
            actor.actPlayback.ResetDeadTimer();
            actor.actPlayback.SoundEffectAllStop();
            actor.onRemoveActor -= OnRemoveActor;
        }
        private void _initialize(bool fromPool)
        {
            // First-time setup runs through LoadActionData instead, so only pooled reuse
            // re-initializes here.
            if (fromPool == true)
            {
                localInitialize();
            }
        }
        /// <summary>
        /// 初期化処理の実体
        /// </summary>
        private void localInitialize()
        {
            // リクエストIDが未設定（NONE）の場合、IDLEにする
            if (m_requestActID == DataTableAct.ID.NONE)
            {
                // A request made before loading finished is kept rather than overwritten by IDLE.
                RequestAct(DataTableAct.ID.IDLE, true);
            }
            // This call pushes zero to the animator; the stored fields are zeroed again below
            // along with the other act vectors.
            SetActParameter(Vector3.zero);
            ResetForActionChange();
            ResetDeadTimer();
            // Subscribed on each initialization; OnRemoveActor unsubscribes, so every add has a
            // matching remove.
            actor.onRemoveActor += OnRemoveActor;
            isPlaybackStart = true;

            // アクション変数を全部リセット
            m_actParameter = Vector3.zero;
            m_actRequestArg = Vector3.zero;
            m_actVelocity = Vector3.zero;
            m_actAnimatorVelocity = Vector3.zero;
        }
        /// <summary>
        /// PRIO1で更新を行う、FixedUpdateのはじめ
        /// </summary>
        /// <param name="deltaTime"></param>
        private void _preFixedUpdate(float deltaTime)
        {
            // Act change and time advance come first, before the actor applies its animation
            // speed, which ResetForActionChange may have just set back to 1.
            UpdateAct(deltaTime);
            actor.ApplyAnimationSpeed();
        }
        /// <summary>
        /// FixedUpdateの最後
        /// </summary>
        /// <param name="deltaTime"></param>
        private void _fixedUpdateLast(float deltaTime)
        {
            // Runs the playback's after-update at the current act time without advancing it.
            UpdateActLast(deltaTime);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_actSco != null)
            {
                // Releases the loaded asset, then the reference's own handle if it still holds
                // one.
                Addressables.Release(m_actSco);
                m_actSco = null;
            }
            if (m_actData.IsValid())
            {
                m_actData.ReleaseAsset();
            }
        }
        #endregion

        #region リクエスト

        /// <summary>
        /// Accepts only while the pending priority is None or Normal, so a pending System request
        /// blocks it. Without force, the current act is not requested again. Example: with IDLE
        /// active, RequestAct(IDLE) returns false, while RequestAct(IDLE, true) returns true and
        /// IDLE restarts on the next UpdateAct.
        /// </summary>
        public bool RequestAct(DataTableAct.ID actID, bool force = false)
        {
            if (m_requestActPriority <= ActRequestPriority.Normal)
            {
                if (force == true || m_activeActID != actID)
                {
                    m_requestActID = actID;
                    m_requestActPriority = ActRequestPriority.Normal;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stored as is and not cleared on act change; it stays until the next call or until
        /// reinitialization.
        /// </summary>
        public void RequestActArg(Vector3 argParameter)
        {
            m_actRequestArg = argParameter;
        }

        /// <summary>
        /// Follows the same rule with the caller's priority. A pending System request can be
        /// replaced by System or SystemHigh but not by Normal, and at equal priority a later call
        /// overwrites the earlier pending act.
        /// </summary>
        public bool RequestActWithPriority(DataTableAct.ID actID, ActRequestPriority priority, bool force = false)
        {
            if (m_requestActPriority <= priority)
            {
                if (force == true || m_activeActID != actID)
                {
                    m_requestActID = actID;
                    m_requestActPriority = priority;
                    return true;
                }
            }
            return false;
        }

        public void SetFallAct(DataTableAct.ID actID)
        {
            m_fallActID = actID;
        }
        public void SetGroundTouchAct(DataTableAct.ID actID)
        {
            m_groundTouchActID = actID;
        }

        public void SetReleaseButtonTriangleAct(DataTableAct.ID actID)
        {
            m_releaseButtonTriangleActID = actID;
        }

        public void SetReleaseButtonSquareAct(DataTableAct.ID actID)
        {
            m_releaseButtonSquareActID = actID;
        }

        public void SetReleaseButtonCircleAct(DataTableAct.ID actID)
        {
            m_releaseButtonCircleActID = actID;
        }

        public void SetReleaseButtonCrossAct(DataTableAct.ID actID)
        {
            m_releaseButtonCrossActID = actID;
        }

        #endregion

        #region パラメータ管理

        /// <summary>
        /// Stores the value only if there is an animator and the actor lacks the NoUseAnimparameter
        /// spec. The three animator floats are written by integer id only when a controller is
        /// assigned and the actor is active; otherwise the stored value is not pushed until a later
        /// call.
        /// </summary>
        public void SetActParameter(in Vector3 v3)
        {
            if (actor.animator != null)
            {
                if(actor.isSpec(Actor.Spec.NoUseAnimparameter)==false)
                {
                    m_actParameter = v3;
                    if(actor.animator.runtimeAnimatorController == null)
                    {
                        return;
                    }
                    if (actor.IsActive() == true)
                    {
                        actor.animator.SetFloat(-2057450955, m_actParameter.x);
                        actor.animator.SetFloat(-228918621, m_actParameter.y);
                        actor.animator.SetFloat(1800645401, m_actParameter.z);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the 2D input onto x and z with y forced to 0; for example, (0.5, -1) becomes (0.5,
        /// 0, -1). Otherwise it behaves like the Vector3 overload.
        /// </summary>
        public void SetActParameter(in Vector2 v2)
        {
            if (actor.animator != null)
            {
                if(actor.isSpec(Actor.Spec.NoUseAnimparameter)==false)
                {
                    m_actParameter.x = v2.x;
                    m_actParameter.y = 0f;
                    m_actParameter.z = v2.y;
                    if(actor.animator.runtimeAnimatorController == null)
                    {
                        return;
                    }
                    if (actor.IsActive() == true)
                    {
                        actor.animator.SetFloat(-2057450955, m_actParameter.x);
                        actor.animator.SetFloat(-228918621, m_actParameter.y);
                        actor.animator.SetFloat(1800645401, m_actParameter.z);
                    }
                }
            }
        }

        public void SetAnimatorVelocity(Vector3 v)
        {
            m_actAnimatorVelocity = v;
        }

        public void SetAnimatorRotation(Quaternion r)
        {
            // Multiplying on the right applies r in the object's local frame.
            transform.rotation = transform.rotation * r;
        }


        /// <summary>
        /// Unity calls this during root motion. The velocity is stored rather than moving the
        /// transform, and rotation is applied only for actors with UseRootRotationAnimation.
        /// </summary>
        private void OnAnimatorMove()
        {
            if (actor.animator != null)
            {
                SetAnimatorVelocity(actor.animator.velocity);
                if (actor.isSpec(Actor.Spec.UseRootRotationAnimation))
                {
                    SetAnimatorRotation(actor.animator.deltaRotation);
                }
            }
        }
        #endregion

        /// <summary>
        /// Order per step: consume any pending request or else advance time, then state events,
        /// combo update, playback update and the dead timer.
        /// </summary>
        public void UpdateAct(float deltaTime)
        {
            UnityEngine.Profiling.Profiler.BeginSample("ActorActPlayback.UpdateAct");
            // On an act change, time is reset and not advanced during this step, so actTime stays
            // 0 and isActFirst holds for the whole first step.
            if (m_requestActID != DataTableAct.ID.NONE)
            {
                m_oldActID = m_activeActID;
                m_activeActID = m_requestActID;
                m_requestActID = DataTableAct.ID.NONE;
                // 以前のアクションを終了する
                if (m_oldActID != DataTableAct.ID.NONE)
                {
                    m_actSco.GetParameterCollection(m_oldActID);
                    m_playback.Exit();
                }
                // Restarting the same act keeps its looped sounds playing; switching to a
                // different act stops them.
                ResetForActionChange(m_oldActID == m_activeActID);
                if (actor.animatorSub != null)
                {
                    // Snaps the sub-animator to a state given by its integer id, with zero fade,
                    // on layer 0.
                    actor.animatorSub.CrossFadeInFixedTime(-1060913099, 0.0f, 0);
                }
                if (m_oldActID == m_activeActID)
                {
                    m_sameActionCounter++;
                }
                else
                {
                    m_sameActionCounter = 0;
                }
                m_publishCounter++;
                ActPlaybackDataCollection param = m_actSco.GetParameterCollection(m_activeActID);
                m_playback.Entry(actor, param);
            }
            else
            {
                // Example: deltaTime 0.02 with actTimeScale 0.5 and no system stop adds 0.01 to
                // actTime and 0.02 to actRealTime; with actTimeScaleStop set, actTime does not
                // move.
                m_actTime += (deltaTime * m_actTimeScale * m_actTimeScaleSystem);
                m_actRealTime += deltaTime; // リアルタイム速度は常に1
            }

            // ステートの変更イベントが発生するようであればここで発生する
            m_playback.PlaybackStateEventUpdate(m_actTime);

            //ステートの変更イベント後のUpdateを実施
            OnStateEventAfter(m_actTime, deltaTime);

            UnityEngine.Profiling.Profiler.EndSample();

            // アクション再生を更新する
            m_playback.PlaybackUpdate(m_actTime);


            // The dead timer uses unscaled deltaTime, so act time scaling does not change it.
            UpdateDeadTimer(deltaTime);
        }

        public void UpdateActLast(float deltaTime)
        {
            m_playback.PlaybackUpdateAfter(m_actTime);
        }

        private void OnStateEventAfter(double actTime, float deltaTime)
        {
            if (comboShiftEventPool != null)
            {
                ComboUpdate(deltaTime);
            }
        }

        //コンボ計算
        private void ComboUpdate(float deltaTime)
        {
            // The first step of an attack-start act clears the combo pool, and its timer runs
            // while an attack act continues; any other state clears it. isActFirst also stays true
            // while the system stop holds act time at 0.
            if (isState(ActPlaybackState.State.ActTypeAttackFirst) && isActFirst)
            {
                comboShiftEventPool.Clear();
            }
            else if (isState(ActPlaybackState.State.ActTypeAttack))
            {
                comboShiftEventPool.AddTimer(deltaTime);
            }
            else
            {
                comboShiftEventPool.Clear();
            }
        }

        /// <summary>
        /// 現在のActIDが、引数のActID配列に含まれているかどうか
        /// </summary>
        /// <param name="actArray"></param>
        /// <returns></returns>
        public bool isActiveAct(in DataTableAct.ID[] actArray)
        {
            // Linear scan; an empty array returns false and a null one throws.
            foreach (DataTableAct.ID id in actArray)
            {
                if (id == activeActID)
                    return true;
            }
            return false;
        }

        #region アクセサ

        public bool isAllEffectKillState => m_AllEffectKill;

        public bool isState(ActPlaybackState.State state)
        {
            return ActPlaybackState.isStateFlag(m_state, state);
        }

        public void setState(bool onoff, ActPlaybackState.State state)
        {
            m_state = ActPlaybackState.setStateFlag(onoff, m_state, state);
        }

        public double actTime
        {
            get
            {
                return m_actTime;
            }
        }

        public double actRealTime
        {
            get
            {
                return m_actRealTime;
            }
        }

        public float actTimeScale
        {
            get
            {
                return m_actTimeScale;
            }
            set
            {
                m_actTimeScale = value;
            }
        }

        /// <summary>
        /// Write-only switch: true freezes actTime by zeroing the system factor, and false restores
        /// the factor to 1. Act changes also restore it.
        /// </summary>
        public bool actTimeScaleStop
        {
            set
            {
                if (value)
                {
                    m_actTimeScaleSystem = 0f;
                }
                else
                {
                    m_actTimeScaleSystem = 1f;
                }
            }
        }

        /// <summary>
        /// Exact comparison: true on the step an act starts and for as long as no scaled time has
        /// been added.
        /// </summary>
        public bool isActFirst => m_actTime == 0.0d;

        public DataTableAct.ID activeActID
        {
            get { return m_activeActID; }
        }

        public DataTableAct.ID requestActID
        {
            get { return m_requestActID; }
        }

        public DataTableAct.ID oldActID
        {
            get { return m_oldActID; }
        }

        public DataTableAct.ID fallActID
        {
            get { return m_fallActID; }
        }

        public DataTableAct.ID groundTouchActID
        {
            get { return m_groundTouchActID; }
        }

        public int publishCounter
        {
            get
            {
                return m_publishCounter;
            }
        }

        public int sameActionCounter
        {
            get { return m_sameActionCounter; }
        }

        public DataTableAct.ID releaseButtonTriangleActID
        {
            get { return m_releaseButtonTriangleActID; }
        }

        public DataTableAct.ID releaseButtonCircleActID
        {
            get { return m_releaseButtonCircleActID; }
        }

        public DataTableAct.ID releaseButtonCrossActID
        {
            get { return m_releaseButtonCrossActID; }
        }

        public DataTableAct.ID releaseButtonSquareActID
        {
            get { return m_releaseButtonSquareActID; }
        }

        public ActRequestPriority requestActPriority
        {
            get { return m_requestActPriority; }
        }

        public Vector3 actRequestArg
        {
            get { return m_actRequestArg; }
        }

        public Vector3 actParameter
        {
            get { return m_actParameter; }
        }

        public Vector3 actVelocity
        {
            get { return m_actVelocity; }
            set { m_actVelocity = value; }
        }

        public Vector3 actAnimatorVelocity
        {
            get { return m_actAnimatorVelocity; }
        }

        public void ActAnimatorVelocityClear()
        {
            m_actAnimatorVelocity = Vector3.zero;
        }

        public ActPlaybackScriptableObject actSCO
        {
            get
            {
                return m_actSco;
            }
        }

        public ActPlaybackComboShift.ComboShiftEventPool comboShiftEventPool
        {
            get
            {
                return m_comboShiftEventPool;
            }
        }
        #endregion

        /// <summary>
        /// Clears everything scoped to one act: the priority, both clocks, the time scales, the
        /// state flags and the follow-up acts. It also sets the actor's act-event speed and gravity
        /// ratio back to 1. isSame keeps looped sounds playing when the same act restarts.
        /// </summary>
        private void ResetForActionChange(bool isSame = false)
        {
            m_requestActPriority = ActRequestPriority.None;
            m_actTime = 0;
            m_actRealTime = 0;
            m_actTimeScale = 1f;
            m_actTimeScaleSystem = 1f;
            m_state = ActPlaybackState.State.None;

            m_fallActID = DataTableAct.ID.NONE;
            m_groundTouchActID = DataTableAct.ID.NONE;

            m_releaseButtonTriangleActID = DataTableAct.ID.NONE;
            m_releaseButtonCircleActID = DataTableAct.ID.NONE;
            m_releaseButtonCrossActID = DataTableAct.ID.NONE;
            m_releaseButtonSquareActID = DataTableAct.ID.NONE;

            actor.animationActEventSpeed = 1.0f;

            actor.gravityRatio = 1f;

            if (isSame == false)
            {
                SoundEffectAllStop();
            }
        }
        public void StartDeadTimer()
        {
            m_enableDeadTimer = true;
        }
        public void UpdateDeadTimer(float deltaTime)
        {
            if (m_enableDeadTimer == false)
            {
                return;
            }

            m_deadTimer += deltaTime;
        }

        public void ResetDeadTimer()
        {
            m_deadTimer = 0f;
            m_enableDeadTimer = false;
        }
        /// <summary>
        /// Example: with deltaTime 0.02 the timer reaches 6 after 300 UpdateAct calls. It returns
        /// false whenever the timer is disabled, whatever value has accumulated.
        /// </summary>
        public bool IsDeadTimerMax()
        {
            if (m_enableDeadTimer && m_deadTimer >= kDeadTimerMax)
            {
                return true;
            }
            return false;
        }

        public void SoundEffectAllStop()
        {
            // Each handle stops following and stops playing before its slot is nulled, so later
            // sounds start from an empty table.
            for (int i = 0; i < ActPlaybackSE.Parameter.LoopSESlotMax; i++)
            {
                var handle = actor.actPlayback.seHandles[i];
                if (handle != null)
                {
                    handle.RequestEndAutoFollow();
                    handle.Stop();
                }
                actor.actPlayback.seHandles[i] = null;
            }
        }
    }
}
