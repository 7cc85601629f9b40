/*
 * Runs the per-frame AI of a crow-type chief enemy as a set of think states that hand control to
 * each other. On first creation AIInitialize swaps custom state objects into the inherited
 * think-mode slots. The Wait state acts as the hub: it checks the spawn and player ranges and
 * whether the target has been detected, then asks for a summon attack, a behaviour lottery,
 * tracing or a return home. Movement states share one NavMesh-following base, and attack states
 * load their action IDs from the level action table. Every state ends by requesting another mode
 * through the owner's RequestThinkMode_* helpers. The shared isFoundPlayer flag is mirrored into
 * the aim settings of the secondary animation.
 */
namespace App.AIEnemy {
    using System;
    using UnityEngine;
    using App.AICore;

    /// <summary>
    /// Enemy AI whose nested think classes reach back into this instance through ai to read ranges,
    /// positions and flags, and to request the next mode, so the helpers below form the interface
    /// the states depend on.
    /// </summary>
    [Serializable]
    public class AIEnemyChiefKarasutengu : AIEnemyChiefBase
    {
        /// <summary>Aim距離オフセット（Y軸）</summary>
        private const float kAimOffsetY = 1.25f;

        // Aimを開始したかどうか
        private bool _isFoundPlayer = false;
        /// <summary>
        /// Each assignment rewrites both aim fields, even when the value does not change. The aim
        /// end point is the target transform only when the flag is true and a target exists;
        /// otherwise it is null. For example, setting true with no targetActor turns aimStart on
        /// but leaves aimTarget null.
        /// </summary>
        protected bool	isFoundPlayer {
            get => _isFoundPlayer;
            set {
                _isFoundPlayer = value;
                actor.secondaryAnimation.aimStart = _isFoundPlayer;
                // Aimの終点も設定する
                actor.secondaryAnimation.aimTarget = (_isFoundPlayer && targetActor != null) ? targetActor.transform : null;
            }
        }

        // 初期化
        public override void AIInitialize(bool fromPool)
        {
            // Poolから生成していないなら初回の起動処理。
            base.AIInitialize(fromPool);
            // The overrides are installed only on the first, non-pooled start. When a pooled enemy
            // is reused it keeps the same state objects, so any per-run fields inside them must be
            // reset in their OnEntry, which the classes below do.
            if (fromPool == false)
            {
                // 待機（存在するが、何もしない。）
                OverrideThinkMode(ThinkMode.Wait, new ThinkWaitCustom());

                // 帰還
                OverrideThinkMode(ThinkMode.GoHome, new ThinkGoHomeCustom());

                // 追跡
                OverrideThinkMode(ThinkMode.Trace, new ThinkTraceCustom());

                // 対峙（近距離のWaitの抽選）
                OverrideThinkMode(ThinkMode.Confront, new ThinkConfrontCustom());

                // 攻撃1(滑空)
                OverrideThinkMode(ThinkMode.Attack01, new ThinkAttack_Gliding(ThinkMode.Attack01));

                // 攻撃2（カラス手裏剣）
                OverrideThinkMode(ThinkMode.Attack02, new ThinkAttackSP_Shuriken(ThinkMode.Attack02));

                // 攻撃3（毒雨）
                OverrideThinkMode(ThinkMode.Attack03, new ThinkAttackSP_Poison(ThinkMode.Attack03));

                // 攻撃5（SP共通コール）
                OverrideThinkMode(ThinkMode.Attack05, new ThinkAttackSP_Summon(ThinkMode.Attack05));
            }

            // プレイヤー発見状態をリセット
            isFoundPlayer = false;

            // サーチ範囲の初期設定
            SearchUpdate(aiTableRecord.searchAngle, -20.0f, 20.0f, aiTableRecord.searchLength);
        }

        /// <summary>自身からプレイヤーまでの直線距離の二乗<para>ターゲットなしなら10000の二乗</para></summary>
        float TargetDistanceSqr {
            // With no target this returns 1e8, which is 10000 squared, so the squared range tests
            // below fail for any configured range under 10000 units.
            get {
                if (targetActor == null)
                {
                    return 1e+08f;
                }
                // The squared length avoids a square root. The range properties compare it against
                // squared table values.
                return ( targetPosition - myPosition ).sqrMagnitude;
            }
        }
        /// <summary>自身からプレイヤーまでの直線距離<para>ターゲットなしなら10000</para></summary>
        float TargetDistance {
            // This is the unsquared form used when a real distance is needed, such as the lottery
            // input. With no target it returns 10000, the same sentinel as the squared version.
            get {
                if (targetActor == null)
                {
                    return 10000.0f;
                }
                return ( targetPosition - myPosition ).magnitude;
            }
        }
        /// <summary>
        /// Unlike the properties below, this compares a caller-given plain distance against the
        /// unsquared search length.
        /// </summary>
        public bool    InSearchRange( float range ) { return range <= aiTableRecord.searchLength; }               // サーチ距離
        /// <summary>
        /// Both sides are squared, so the result matches a plain distance test. For example, with
        /// searchLength 12, a target 11 units away gives 121 ≤ 144, which is true.
        /// </summary>
        public bool    InSearchRangePlayer { get { return TargetDistanceSqr <= aiTableRecord.searchLength * aiTableRecord.searchLength; } }               // サーチ距離
        /// <summary>
        /// This measures from the spawn point rather than from the player, so drifting too far from
        /// home turns it false. For example, with activeRangeInit 15 and the enemy 16 units from
        /// spawn, 256 &gt; 225, which is false, and the states then try to go home.
        /// </summary>
        public bool    InActiveRangeInit { get { return ( spawnPosition - myPosition ).sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit; } }               // 交戦終了値
        /// <summary>
        /// This is the player-distance half of the engagement check. States require both this and
        /// InActiveRangeInit before they keep engaging.
        /// </summary>
        public bool    InActiveRangePlayer { get { return TargetDistanceSqr <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer; } }      // 交戦開始値
        /// <summary>
        /// The longRange table value doubles as the attack threshold. Wait uses it to choose
        /// between the lottery and tracing, and Trace uses it to stop.
        /// </summary>
        public bool    InAttackRange { get { return TargetDistanceSqr <= aiTableRecord.longRange * aiTableRecord.longRange; } } // 遠距離攻撃範囲

        /// <summary>Wait 状態へのリクエスト</summary>
        /// <param name="reqIdle">すぐidleアニメに再生するか</param>
        protected void RequestThinkMode_Wait(bool reqIdle = true)
        {
            // The mode request is always made. reqIdle only controls whether the idle act is also
            // queued, and Confront passes false so its current motion is not replaced at once.
            RequestThinkMode(ThinkMode.Wait);

            // Skipping the idle act leaves the current act playing until the Wait state's next
            // decision.
            if (reqIdle)
            {
                // 待機アニメを再生
                RequestIdleAct(DataTableAct.ID.IDLE);
            }
        }

        /// <summary>GoHome 状態へのリクエストを試みる</summary>
        protected void RequestThinkMode_TryGoHome()
        {
            // Aimを終了
            isFoundPlayer = false;
            // When isIdleShift is false, the code falls back to Wait instead of moving. The aim
            // flag above has already been cleared either way.
            if (!isIdleShift)
            {
                RequestThinkMode_Wait();
                // This return means no GoHome request is made in this case.
                return;
            }
            // 帰投位置に座標が近ければ帰投の必要がない
            const float sqrReachDistanceToGoHome = 3f * 3f; // 近いと判定する距離
            // The comparison uses squared distances to avoid a square root.
            if ((spawnPosition - myPosition).sqrMagnitude <= sqrReachDistanceToGoHome)
            {
                // 必要がない
                return;
            }
            // 帰投
            RequestThinkMode(ThinkMode.GoHome, (t) => { (t as ThinkGoHomeCustom).targetPos = spawnPosition; });
        }

        /// <summary>追跡リクエストを試みる</summary>
        protected void RequestThinkMode_Trace()
        {
            // The same isIdleShift guard as in going home applies: without it the request degrades
            // to Wait with the idle act.
            if (!isIdleShift)
            {
                RequestThinkMode_Wait();
                return;
            }
            // The stop and slow-down radii come from longRange. For example, with longRange 10,
            // Trace eases its move blend inside 11 units and may stop inside 8 units once facing
            // the goal. Its own TryNextThink already returns to Wait at 10 units, when
            // InAttackRange turns true.
            RequestThinkMode(ThinkMode.Trace, (t) => {
                (t as ThinkTraceCustom).targetActor = targetActor;
                (t as ThinkTraceCustom).targetLength = aiTableRecord.longRange * 0.8f;
                (t as ThinkTraceCustom).targetLengthSlowDown = aiTableRecord.longRange + 1.0f;
            });
        }

        /// <summary>強抽選を行う</summary>
        /// <param name="range">プレイヤーとの距離</param>
        protected void RequestThinkMode_LotsBehavior(float range)
        {
            // 行動選択
            AIRangeGroup rangeGroup;
            // The lottery yields both the behaviour and the range group it came from. The group is
            // forwarded to the chosen state so attack parameters match the same distance band.
            AIEnemyBase.LotsBehavior behavior = CurrentAILotsBehavior(range, out rangeGroup);

            // SPカラス召喚が選択された場合、
            // SPゲージがちょうど良い溜まり具合かチェック
            if (behavior == LotsBehavior.Attack04 && !checkEnableSummonForLotsBehavior()) {
                // A summon pick that fails the gauge check is demoted here, before the attack
                // filtering below, so it goes down the Confront path instead.
                behavior = LotsBehavior.Wait;
            }

            // 攻撃アクションならBack中にMoveBackは不可
            if(LotsBehavior.Attack01 <= behavior && behavior <= LotsBehavior.Attack08) {
                // An attack picked while IsBehindCamera reports true is replaced by sideways
                // movement, so it goes to the Confront case rather than an attack state.
                if (App.AIEnemy.Utility.MoveStep.IsBehindCamera(this)) {
                    // This swap also skips the ticket check below.
                    behavior = LotsBehavior.MoveSide;
                } else {
                    // 中ボスが特技をしようとしたときに他と被らないかもしれないかもしれない
                    TryToCheckOutMidbossAttackTicketForBehaviour(ref behavior);
                }
            } else {
                // 中ボスが通常攻撃以外をした場合、チケットは持ったままだと他の処理をブロックしてしまう
                RecallActiveAttackTicket();
            }

            // 行動決定    切り分けたlotsBehaviorから指示を作る
            switch (behavior)
            {
                // The four movement behaviours share one Confront state. The behaviour value is
                // turned into a direction when it is assigned to movetype.
                case LotsBehavior.Wait:
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    // 対峙
                    if (isIdleShift)
                    {
                        // actTime:カメラが自身からTarget値の位置まで近づいたら遷移
                        float behaviorTime = RangeParameterBehaviorTime(behavior, rangeGroup);   // 行動の継続時間
                        // The lambda captures behavior and behaviorTime, so the values current
                        // when the state is entered are the ones applied.
                        RequestThinkMode(ThinkMode.Confront, (think)=> { 
                            (think as ThinkConfrontCustom).actTime = behaviorTime;
                            (think as ThinkConfrontCustom).movetype = behavior;
                        });
                    }
                    // When isIdleShift is false, nothing is requested here, and the check after
                    // the switch falls back to Wait.
                    break;
                // Each attack case maps a lottery value to the think mode with the same number,
                // only when isAttackShift is true. Only Attack01, 02, 03 and 05 have their think
                // objects replaced in AIInitialize.
                case LotsBehavior.Attack01:
                    {
                        if (isAttackShift)
                        {
                            // rangeGroup is set inside the entry callback, which the attack base
                            // invokes before subclasses read it. Gliding depends on that order to
                            // fetch its distance.
                            RequestThinkMode(ThinkMode.Attack01, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack02:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack02, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack03:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack03, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack04:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack04, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack05:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack05, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack06:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack06, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack07:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack07, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                case LotsBehavior.Attack08:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(ThinkMode.Attack08, (t) => { (t as ThinkBaseClass).rangeGroup = rangeGroup; });
                        }
                        break;
                    }
                // None and any unlisted value leave no request, so control reaches the Wait
                // fallback below.
                case LotsBehavior.None:
                default:
                    break;
            }
            // This catches every branch that made no request, such as a refused isAttackShift, a
            // refused isIdleShift or None, so the state machine never stays without a next mode.
            if (thinkModeRequest == ThinkMode.None)
            {
                RequestThinkMode_Wait();
            }
        }

        // ------------------------------------------------------------------------------------------------

        /// <summary>向いている方向から渡された方向に向けて回転させる</summary>
        /// <param name="direction">向きたいベクトル</param>
        /// <param name="rotDegree">回転量の最大値</param>
        /// <returns>向きたいベクトルの回転</returns>
        protected Quaternion RotateTo(Vector3 direction, float rotDegree)
        {
            // The target rotation keeps world up as its up axis, so callers pass a direction with
            // its vertical part removed to turn only in yaw.
            Quaternion rotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
            // The turn is capped at rotDegree per call. For example, facing 0° with a target of
            // 90° and rotDegree = 80 × 0.016 = 1.28, one frame turns 1.28°.
            actor.gameObject.transform.rotation = Quaternion.RotateTowards(actor.gameObject.transform.rotation, rotation, rotDegree);
            // This returns the full target rotation rather than the one applied, so callers can
            // measure how close the body is to facing the goal.
            return rotation;
        }
        /// <summary>向いている方向からプレイヤーに向けて回転させる</summary>
        /// <param name="rotDegree">回転量の最大値</param>
        /// <returns>プレイヤー方向への回転</returns>
        protected Quaternion RotateToPlayer(float rotDegree)
        {
            // With no target, the current rotation is returned and no turn is made.
            if (targetActor == null) { return actor.transform.rotation; }
            // The height difference to the player is removed before turning.
            return RotateTo(Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree);
        }
        /// <summary>向いている方向から渡された方向に向けて移動させる</summary>
        /// <param name="direction">向きたいベクトル</param>
        /// <param name="step">移動告示度合い　0.0-1.0</param>
        protected void MoveTo(Vector3 direction, float step) {
            // The world direction is converted into the act parameter's local axes: x is the
            // strafe amount along myRight and z is the forward amount along myForward. For
            // example, a direction equal to myRight gives (1, 0, 0).
            var actMove = new Vector3(Vector3.Dot(direction, myRight), 0.0f, Vector3.Dot(direction, myForward));
            // step sets how far the parameter moves from its current value toward the new one. 1
            // snaps to the target, while small values such as deltaTime × 5 ease in over several
            // frames.
            actMove = Vector3.Lerp(actor.actPlayback.actParameter, actMove, step);
            actor.actPlayback.SetActParameter(actMove);
        }

        /// <summary> エネミー自身のAim目標座標のオフセットを変更 </summary>
        /// <param name="yOffset"> オフセットのy座標 </param>
        private void
        SetAimOffset(float yOffset = kAimOffsetY)
        {
            // Actorのベース座標から当該オフセットまでの距離に加算される
            actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
        }

        // ============================================================================================================
        private abstract class ThinkBaseClass : App.AICore.ThinkBase<AIEnemyChiefKarasutengu> {
            //読み込まれているレンジのグループ情報
            public AIEnemyBase.AIRangeGroup rangeGroup;

            /// <summary>
            /// アクションが中断されたか
            /// </summary>
            /// <param name="managedActArray">中断チェックす應アクションID</param>
            /// <returns>true:中断 / false:継続</returns>
            protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
            {
                // A state counts as interrupted once none of the listed acts is active on the
                // playback, so chaining between acts in the same list does not end it.
                return !ai.actor.actPlayback.isActiveAct(managedActArray);
			}
		}

        /// <summary> 待機状態時 </summary>
        private class ThinkWaitCustom : ThinkBaseClass {

            // --------------------------------------------------
            //
            // OnEntry
            //
            public override void
            OnEntry(Action<IThinkBase> entryCallback) {

                // 外部コールバック実行
                entryCallback?.Invoke(this);
            }

            //
            // OnExit
            //
            public override void
            OnExit() {

            }

            //
            // OnUpdate
            //
            public override void
            OnUpdate(float deltaTime) {

                // Idle中ではない場合は処理をしない
                if (!ai.isIdleShift) { return; }

                // 活動範囲内なら
                if (ai.InActiveRangeInit && ai.InActiveRangePlayer) {
                    // ターゲットが見つかっていたら動く
                    if (ai.isFoundPlayer || ai.SearchIsWithIn(AIBase.info.targetList, 1.0f)) {  // ターゲットがサーチに入っているか
                        // The short-circuit OR means the search cone is only tested until first
                        // detection. After that the flag stays true until a go-home request clears
                        // it.
                        ai.isFoundPlayer = true;

                        // SP専用行動フラグを確認
                        if(ai.checkEnableSummon()) {
                            // A pending summon outranks both the lottery and tracing. When
                            // isAttackShift is false, the flag is kept and the check repeats on
                            // the next update.
                            if(ai.isAttackShift) {
                                // The flag is cleared before the request, so the summon is asked
                                // for once per raised flag.
                                ai.clearSummonFlag();
                                // This request passes no callback, so the state's rangeGroup keeps
                                // whatever value it last held.
                                ai.RequestThinkMode(ThinkMode.Attack04);
                            }
                        } else if (ai.InAttackRange) {
                            // The lottery receives the unsquared distance, because range bands are
                            // chosen by real distance.
                            ai.RequestThinkMode_LotsBehavior(ai.TargetDistance);
                        } else {
                            // When the target is found but outside longRange, the enemy closes in.
                            ai.RequestThinkMode_Trace();
                        }
                    } else {
                        // An unseen target inside both ranges still sends the enemy home. That
                        // returns straight to Wait within 3 units of spawn and otherwise requests
                        // GoHome.
                        ai.RequestThinkMode_TryGoHome();
                    }
                } else {
                    // Leaving either range ends engagement by trying to go home.
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }

        /// <summary> 移動抽象クラス </summary>
        private abstract class ThinkMoveCustomBase : ThinkBaseClass {
            /// <summary>
            /// This is multiplied by deltaTime each update. At 60 frames per second that is about
            /// 1.33° per frame.
            /// </summary>
            protected readonly float kRotationAnglePerSeconds = 80.0f; //1秒間の回転角

            /// <summary>
            /// When this is set, it overrides targetPos on every update, so a traced actor's
            /// movement is followed.
            /// </summary>
            public App.ActorCartridge.Actor targetActor; // 追跡するアクター
            /// <summary>
            /// The move subclasses assign this through their callbacks: GoHome sets the spawn
            /// point, and Confront recomputes it every update.
            /// </summary>
            public Vector3 targetPos { get; set; } = Vector3.zero; // 目的地の座標
            /// <summary>
            /// Arrival needs the goal closer than this distance and the facing check to pass.
            /// </summary>
            public float targetLength { get; set; } = 1.0f; // 目的地間の離脱判定距離
            /// <summary>
            /// Outside this radius the move blend snaps to full. Inside it the blend eases by
            /// deltaTime × 5.
            /// </summary>
            public float targetLengthSlowDown { get; set; } = 1.5f; // 目的地付近での減速判定距離

            /// <summary>
            /// This is compared with a squared horizontal distance, so 0.0625 means being within
            /// 0.25 units of the goal.
            /// </summary>
            static public readonly float SqrReachDistance = 0.5f * 0.5f * 0.5f * 0.5f; //コーナーの位置に到達したとみなす距離(※NavMeshから算出した値で0.25(0.5っ2乗)が基準値。さらに0.5(2乗しているので0.25)で調整した値)
            /// <summary>
            /// This single MOVE act is both what the state starts and what its interruption test
            /// watches.
            /// </summary>
            protected static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[]
            {
                DataTableAct.ID.MOVE
            };
            /// <summary>
            /// The far-away sentinel makes the first waypoint always count as a change, so
            /// Confront's step blend restarts on entry.
            /// </summary>
            public Vector3 lastNextPos = Vector3.up * float.MaxValue;
            public bool		isSetSearch = false;

            // --------------------------------------------------
            //
            // OnEnry
            //
            public override void
            OnEntry(Action<IThinkBase> entryCallback) {
                // 外部コールバック実行
                entryCallback?.Invoke(this);

                // The callback runs first, so fields supplied by the requester are set before the
                // search is enabled.
                ai.NavMeshSearchEnable(true);
                // The raised aim offset applies only while moving. OnExit restores the default
                // 1.25.
                ai.SetAimOffset(1.5f);
                // The per-entry fields are reset here because the same object is reused on every
                // entry into this mode.
                lastNextPos = Vector3.up * float.MaxValue;
                isSetSearch = false;
            }
            public override void
            OnUpdate(float deltaTime) {
                // Idle中ではない場合は処理をしない
                if (!ai.isIdleShift) { return; }

                // Local state 0 runs once to start the move act. From then on the default branch
                // runs each update.
                switch (localStateActive) {
                case 0:
                    // 開始パート

                    UpdateFirstLocalState();

                    // Advancing the local state stops the MOVE act from being requested again on
                    // every update.
                    RequestNextLocalState();
                    break;
                case 1:
                    // 終了パート
                default:

                    // If something else replaced the MOVE act, the state gives up and returns to
                    // Wait instead of steering.
                    if(IsActInterrupted(kManagedActIDArray)) {
                        ai.RequestThinkMode_Wait();
                    } else {
                        // UpdateMove returns false only after it has requested Wait on arrival.
                        // TryNextThink is skipped then so it cannot overwrite that request.
                        if (UpdateMove(deltaTime)) {
                            TryNextThink(deltaTime);
                        }
                    }
                    break;
                }
            }

            /// <summary>
            /// Confront overrides this to also set up its direction and blend before moving.
            /// </summary>
            protected virtual void UpdateFirstLocalState() {
                // 移動アクション発生
                ai.RequestIdleAct(kManagedActIDArray[0]);
            }
            /// <summary>
            /// Each subclass decides here whether to leave the state. It runs after a movement step
            /// that did not end in arrival.
            /// </summary>
            protected abstract void TryNextThink(float deltaTime);
            protected virtual bool UpdateMove(float deltaTime) {
                // The traced actor also becomes the aim target while moving.
                if (targetActor != null) {
                    targetPos = targetActor.transform.position;
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }
                // The path is searched again on every update, so a moving target or goal is
                // followed.
                isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 2.0f);
                Vector3 nextPos;
                // Steering aims at the next path position rather than the final goal, which lets
                // the body follow corners.
                if(isSetSearch && ai.NavMeshSearchNextPosition(out nextPos)) {
                    // 目的地に向けて直進する
                    var direction = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
                    // The returned full rotation is used below for the facing test.
                    Quaternion lookRotation = ai.RotateTo(direction, kRotationAnglePerSeconds * deltaTime);
                    float toGoalSqrMagnitude = (targetPos - ai.myPosition).sqrMagnitude;
                    // For example, with targetLengthSlowDown 1.5, a goal 2 units away (4 > 2.25)
                    // snaps the blend to full. At 1 unit and 60 frames per second, each update
                    // moves the parameter about 8% of the way.
                    ai.MoveTo(direction.normalized, (toGoalSqrMagnitude > (targetLengthSlowDown * targetLengthSlowDown)) ? 1.0f : deltaTime * 5.0f);
                    // Arrival is only judged when the next point is the final goal, so passing
                    // near an intermediate corner never stops the move.
                    if (ai.NavMeshSearchIsGoalTarget()) {
                        // Quaternion.Dot above 0.95 means the two rotations are within about 36°
                        // of each other. The enemy therefore stops only when it is both close and
                        // roughly facing the goal.
                        if(toGoalSqrMagnitude < (targetLength * targetLength) &&
                        Quaternion.Dot(ai.actor.gameObject.transform.rotation, lookRotation) > 0.95f) {
                            // Returning false tells OnUpdate a Wait request was made, so
                            // TryNextThink is not run.
                            ai.RequestThinkMode_Wait();
                            return false;
                        }
                    } else if (direction.sqrMagnitude < 0.5f * 0.5f) {
                        // ある程度近づいたら次の目的地にいく
                        ai.navMeshCornerNum = 0;
                    }
                } else if(!isSetSearch || ai.NavMeshSearchIsSearchComplete() == -1) {
                    // A failed search or a search that reports -1 sends the state to Wait. The
                    // method still returns true, so TryNextThink also runs on that update.
                    ai.RequestThinkMode_Wait();
                }
                // True means the move is still in progress, even when no waypoint was available on
                // this update.
                return true;
            }

            //
            // OnExit
            //
            public override void
            OnExit() {
                // The search is turned off on every exit, whatever the next mode is, pairing with
                // the enable in OnEntry.
                ai.NavMeshSearchEnable(false);
                // The default argument restores kAimOffsetY, undoing the 1.5 set on entry.
                ai.SetAimOffset(); // 後処理で基準距離に戻す
            }
        }
        /// <summary> テリトリーまで帰る状態時 </summary>
        private class ThinkGoHomeCustom : ThinkMoveCustomBase {
            /// <summary>
            /// While walking home, the enemy can be pulled back into combat. It otherwise continues
            /// until UpdateMove reports arrival.
            /// </summary>
            protected override void TryNextThink(float deltaTime) {
                // 活動範囲内なら
                if (ai.InActiveRangeInit && ai.InActiveRangePlayer) {
                    // Unlike Wait, this also requires the player to be within searchLength before
                    // the search cone is tested.
                    if (ai.InSearchRangePlayer) {
                    // ターゲットが見つかっていたら動く
                        if (ai.SearchIsWithIn(AIBase.info.targetList, 1.0f)) {  // ターゲットがサーチに入っているか
                            // The found flag is set before leaving, so Wait's next update skips
                            // the cone test and proceeds directly to the summon, lottery or trace
                            // choice.
                            ai.isFoundPlayer = true;
                            // Wait becomes the hub again and makes the engagement decision on its
                            // next update.
                            ai.RequestThinkMode_Wait();
                        }
                    }
                }
            }
        }
        /// <summary> 接近状態時 </summary>
        private class ThinkTraceCustom : ThinkMoveCustomBase {
            /// <summary>
            /// Trace leaves as soon as the target is in attack range, or gives up when either
            /// active range is exceeded.
            /// </summary>
            protected override void TryNextThink(float deltaTime) {
                // 活動範囲内なら
                if (ai.InActiveRangeInit && ai.InActiveRangePlayer) {
                    // This usually fires before the arrival check in UpdateMove, because longRange
                    // is larger than the 80% stop distance set by the trace request.
                    if (ai.InAttackRange) {
                        ai.RequestThinkMode_Wait();
                    }
                } else {
                    // Exceeding either active range sends the enemy home and clears its found
                    // flag.
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }

        /// <summary> 対峙状態時 </summary>
        private class ThinkConfrontCustom : ThinkMoveCustomBase {
            /// <summary>
            /// This is derived from movetype when the state is requested and read both in setup and
            /// on every update.
            /// </summary>
            private App.AIEnemy.Utility.DirectionType dirType;
            /// <summary>
            /// This is the duration in seconds, supplied by the lottery's behaviour time.
            /// </summary>
            public float actTime = 1f;
            /// <summary>
            /// This is the unit local offset for the chosen direction, scaled by myRight and
            /// myForward each update.
            /// </summary>
            private Vector3 moveDirectionPow = Vector3.zero;
            /// <summary>
            /// This holds the last horizontal vector to the next path point. It is kept between
            /// updates, so the blend can continue on updates where the search gives no point.
            /// </summary>
            private Vector3 moveDirection = Vector3.zero;
            private float timer;

            /// <summary>
            /// The step object drives the act-parameter blend, rising toward 1 from a reset value.
            /// </summary>
            private App.AIEnemy.Utility.MoveStep moveStep = new App.AIEnemy.Utility.MoveStep();

            /// <summary>
            /// This is write-only. Assigning it converts the lottery value into a direction through
            /// the shared utility.
            /// </summary>
            public AIEnemyBase.LotsBehavior movetype
            {
                set
                {
                    // The conversion needs ai, so the setter depends on the owner being available
                    // when the callback runs.
                    dirType = App.AIEnemy.Utility.MoveStep.CreateDirectionType(value, ai);
                }
            }
            // --------------------------------------------------
            //
            // OnEnry
            //
            public override void
            OnEntry(Action<IThinkBase> entryCallback) {
                // The base entry runs the callback that sets actTime and movetype, enables the
                // NavMesh search and resets lastNextPos, all before the fields below are cleared.
                base.OnEntry(entryCallback);
                timer = 0f;
                moveDirectionPow = Vector3.zero;
                moveDirection = Vector3.zero;

                // This reads ai.targetActor without a null check, so it assumes a target exists
                // whenever Confront is entered.
                ai.AimStart(ai.targetActor.transform, kAimOffsetY);
            }

            /// <summary>
            /// This runs once in local state 0 after the base has started the MOVE act.
            /// </summary>
            protected override void UpdateFirstLocalState() {
                // 初期化
                base.UpdateFirstLocalState();
                // The second argument is true when the act that was active differed from MOVE, so
                // the step setup can tell a fresh start from continuing movement.
                moveStep.SetupMoveStep(dirType, ai.activeActID != kManagedActIDArray[0]); //現在のIdleが今までとは違う場合、
                // Each direction maps to a unit vector in local space, and Wait maps to zero.
                switch (dirType) {
                case App.AIEnemy.Utility.DirectionType.Forward:
                    moveDirectionPow = Vector3.forward;
                    break;
                case App.AIEnemy.Utility.DirectionType.Back:
                    moveDirectionPow = Vector3.back;
                    break;
                case App.AIEnemy.Utility.DirectionType.Left:
                    moveDirectionPow = Vector3.left;
                    break;
                case App.AIEnemy.Utility.DirectionType.Right:
                    moveDirectionPow = Vector3.right;
                    break;
                default:
                    moveDirectionPow = Vector3.zero;
                    break;
                }
            }
            /// <summary>
            /// This replaces the base path-to-target behaviour with a short local step around the
            /// enemy.
            /// </summary>
            protected override bool UpdateMove(float deltaTime) {
                // 移動方向が無しなら終了
                if (dirType == App.AIEnemy.Utility.DirectionType.Wait) {
                    // 位置を変えず、視線を向けるのみ
                    if (moveStep.Step < 1.0f) {
                        // In the Wait direction the blend eases the act parameter toward zero
                        // until the step reaches 1. The early return skips the turn toward the
                        // player at the end of this method.
                        float step = moveStep.UpdateMoveStep(deltaTime);
                        ai.MoveTo(Vector3.zero, step);
                    }
                    // Returning true lets TryNextThink count time, so a Wait-type confront still
                    // ends after actTime.
                    return true;
                }

                // The goal is placed 1 unit from the current position in the chosen local
                // direction. It is recomputed every update, so the point moves with the body and
                // produces continuous strafing.
                targetPos = ai.myPosition + ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;
                // The search runs again on every update because the goal moves with the body.
                isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, 0.2f, 1.0f, true);
                Vector3 nextPos;
                if (isSetSearch && ai.NavMeshSearchNextPosition(out nextPos)) {
                    // 前回から変更した際に、動いていない状態から動き始めるように
                    if ((lastNextPos - nextPos).sqrMagnitude > 0.01f) {
                        moveStep.MoveStepReset(0.5f);
                        // The stored point is replaced only on such a change, so small drifts in
                        // the next point do not reset the blend.
                        lastNextPos = nextPos;
                    }
                    // The vector is kept horizontal so that MoveTo and the length tests ignore
                    // height.
                    moveDirection = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
                    // Being within 0.25 units of the final goal marks this update's search as
                    // done. The flag is set again by the next search.
                    if(ai.NavMeshSearchIsGoalTarget() && moveDirection.sqrMagnitude < SqrReachDistance) {
                        isSetSearch = false;
                    }
                }
                // moveStep.Step != 1は、アニメーションブレンドレート
                if (moveStep.Step < 1.0f && moveDirection.sqrMagnitude > 0.01f) {
                    // The step value is also the blend factor passed to MoveTo.
                    float step = moveStep.UpdateMoveStep(deltaTime);
                    ai.MoveTo(moveDirection.normalized, step);
                }
                // The body keeps turning toward the player at 80° per second while it strafes.
                ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);
                return true;
            }

            /// <summary>
            /// The time check runs only after a non-arrival update, because the base skips it when
            /// UpdateMove returns false.
            /// </summary>
            protected override void TryNextThink(float deltaTime) {
                // The timer was reset in OnEntry, so it measures time spent in this entry only.
                timer += deltaTime;

                // 活動範囲内なら
                if (ai.InActiveRangeInit && ai.InActiveRangePlayer) {
                    // The check is strictly greater than. For example, with actTime 2 at 60 frames
                    // per second, Wait is requested on about the 121st update.
                    if (timer > actTime) {
                        // false keeps the current act running, so the Wait hub can pick the next
                        // behaviour without an idle pose in between.
                        ai.RequestThinkMode_Wait(false);
                    }
                } else {
                    // Leaving either active range ends the confrontation by trying to go home.
                    ai.RequestThinkMode_TryGoHome();
                }
            }

            //
            // OnExit
            //
            public override void
            OnExit() {
                // The base exit disables the NavMesh search and restores the default aim offset.
                base.OnExit();
            }
        }

        
        /// <summary>攻撃シークエンスの抽象クラス</summary>
        private abstract class ThinkAttackCustomBase : ThinkBaseClass {
            public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;
            /// <summary>
            /// The constructor sets this once. It chooses which row of the level action table
            /// OnEntry reads.
            /// </summary>
            protected App.AICore.ThinkMode atkMode = App.AICore.ThinkMode.None;
            /// <summary>
            /// The array has a fixed length from the constructor. Slots the table does not fill
            /// keep their earlier or default values.
            /// </summary>
            protected DataTableAct.ID[] actIdArray;
            /// <summary>
            /// This is reset to NONE on entry, so the first act seen counts as a new trigger.
            /// </summary>
            protected DataTableAct.ID lastActID = DataTableAct.ID.NONE;
            protected readonly float kRotationAnglePerSeconds = 120.0f; //1秒間の回転角
            /// <summary>
            /// numActions sizes the ID array. Gliding uses the default 4, and the SP attacks use
            /// their two-value enum.
            /// </summary>
            public ThinkAttackCustomBase(App.AICore.ThinkMode mode, int numActions = 4) {
                atkMode = mode;
                actIdArray = new DataTableAct.ID[numActions];
            }

            /// <summary>各アクション向けのアップデート</summary>
            protected abstract void UpdateInternal(float deltatime);

            /// <summary>
            /// Attack状態に入る時（共通）
            /// </summary>
            /// <param name="entryCallback"></param>
            public override void OnEntry(Action<IThinkBase> entryCallback) {
                // このアクションで使用する攻撃アクション一覧を取得する
                int[] actAttackArray = (atkMode == ThinkMode.Attack01) ? ai.aiLevelAction.Attack01 :
                                    (atkMode == ThinkMode.Attack02) ? ai.aiLevelAction.Attack02 :
                                    (atkMode == ThinkMode.Attack03) ? ai.aiLevelAction.Attack03 :
                                    (atkMode == ThinkMode.Attack04) ? ai.aiLevelAction.Attack04 :
                                    (atkMode == ThinkMode.Attack05) ? ai.aiLevelAction.Attack05 :
                                    (atkMode == ThinkMode.Attack06) ? ai.aiLevelAction.Attack06 :
                                    (atkMode == ThinkMode.Attack07) ? ai.aiLevelAction.Attack07 :
                                    (atkMode == ThinkMode.Attack08) ? ai.aiLevelAction.Attack08 :
                                    (atkMode == ThinkMode.Attack09) ? ai.aiLevelAction.Attack09 :
                                    (atkMode == ThinkMode.Attack10) ? ai.aiLevelAction.Attack10 :
                                    (atkMode == ThinkMode.Attack11) ? ai.aiLevelAction.Attack11 :
                                    (atkMode == ThinkMode.Attack12) ? ai.aiLevelAction.Attack12 :
                                    (atkMode == ThinkMode.Attack13) ? ai.aiLevelAction.Attack13 :
                                    (atkMode == ThinkMode.Attack14) ? ai.aiLevelAction.Attack14 :
                                    (atkMode == ThinkMode.Attack15) ? ai.aiLevelAction.Attack15 :
                                    (atkMode == ThinkMode.Attack16) ? ai.aiLevelAction.Attack16 :
                                    null;
                // チケットで使用する全てのIDを、このステートで突っ込むアクションIDに変換する
                int numAttackable = Mathf.Min(actIdArray.Length, actAttackArray.Length);
                // Only as many IDs as both arrays hold are copied. For example, a 3-entry table
                // row into a 2-slot SP array copies indexes 0 and 1.
                for (int i = 0; i < numAttackable; i++)
                {
                    // The table stores plain ints, which are cast to act IDs here.
                    actIdArray[i] = (DataTableAct.ID)actAttackArray[i];
                }

                // 外部コールバック実行
                entryCallback?.Invoke(this);

                // 最後のアクションを忘れる
                lastActID = DataTableAct.ID.NONE;
            }

            public override void OnUpdate(float deltaTime) {
                // ローカルの攻撃処理をしパートは、アクション投入の実施。
                if (localStateActive == 0) {
                    // The first update only queues the Start act at index 0 and advances the local
                    // state. Act-specific logic begins on the following update.
                    ai.RequestAttackAct(actIdArray[0]);
                    RequestNextLocalState();
                    return;
                }

                // あるアクションが終了した場合は、待機状態に移行する
                if (IsActInterrupted(actIdArray)) {
                    // The state ends once none of its own act IDs is active. The Start, middle and
                    // End acts can chain without ending it.
                    ai.RequestThinkMode_Wait();
                    return;
                }

                // 各アクション向けのアップデートを実施する
                UpdateInternal(deltaTime);
                // This is recorded after UpdateInternal, so IsTriggerAct is true on exactly the
                // first update a new act is observed.
                lastActID = ai.activeActID;
            }
            public override void OnExit() {
                // The attack ticket is returned on every exit, whether the attack finished or was
                // interrupted, so other attackers are not blocked.
                ai.RecallActiveAttackTicket();
            }

            /// <summary> 更新中アクションの比較結果 </summary>
            /// <returns> 最終アクションと異なる </returns>
            protected bool IsTriggerAct() {
                // This is true on the first update after the active act changed, compared with the
                // value recorded at the end of the previous update.
                return (lastActID != ai.activeActID);
            }
            /// <summary> 識別子アクションが実行中か </summary>
            /// <param name="id"> 識別子アクション </param>
            /// <returns> 一致 </returns>
            protected bool IsActiveAct(DataTableAct.ID id) {
                return (id == ai.activeActID);
            }
            /// <summary> 識別子アクションの実行開始処理 </summary>
            protected bool IsTriggerActiveAct(DataTableAct.ID id) {
                // This combines both tests, so code can run once when a given act starts.
                return (IsTriggerAct() && IsActiveAct(id));
            }

            /// <summary> ActIDを取得 </summary>
            /// <param name="index"> アクション配列の添字 </param>
            /// <returns> 指定したアクション </returns>
            protected DataTableAct.ID ActID(int index) {
                // index is a position in the array copied from the table row.
                return actIdArray[index];
            }
            /// <summary> ActIDを取得 </summary>
            /// <param name="e"> アクション配列の添字 </param>
            /// <returns> 指定したアクション </returns>
            protected DataTableAct.ID ActID<TyEnum>(TyEnum e) where TyEnum : Enum {
                // The enum's numeric value is the array index. For example, ActionType.Gliding is
                // 1, so this returns actIdArray[1].
                return ActID( EnumUtils.EnumToInt(e) );
            }
            /// <summary> 識別子アクションが実行中か </summary>
            /// <param name="id"> 識別子アクション </param>
            /// <returns> 一致 </returns>
            protected bool IsActiveAct<TyEnum>(TyEnum e) where TyEnum : Enum {
                // This uses the same enum-to-index mapping as ActID.
                return IsActiveAct(ActID(e));
            }
            /// <summary> 識別子アクションの実行開始処理 </summary>
            protected bool IsTriggerActiveAct<TyEnum>(TyEnum e) where TyEnum : Enum {
                // This gives a one-shot check for the act in the given enum slot.
                return IsTriggerActiveAct(ActID(e));
            }
        }

        /// <summary>滑空攻撃</summary>
        private class ThinkAttack_Gliding : ThinkAttackCustomBase {
            //Glidingアクション
            private enum ActionType {
                /// <summary>
                /// The enum order must match the table row: Start is index 0, Gliding is index 1
                /// and End is index 2.
                /// </summary>
                Start,
                Gliding,
                End
            }

            /// <summary>
            /// Entry overwrites this value from the range parameters, and it shrinks while gliding.
            /// </summary>
            private float glidingLengthRemain = 20.0f; // 滑空する距離
            /// <summary>
            /// Entry resets this to 0, and the first Gliding update samples it.
            /// </summary>
            private float glidingVelocity = 1.0f;      // 滑空で移動する速さ
            /// <summary>
            /// This is written on entry and during each glide update.
            /// </summary>
            private Vector3 glideLastPosition = Vector3.zero;  // 滑空前のポジション

            /// <summary>コンストラクタ</summary>
            public ThinkAttack_Gliding(App.AICore.ThinkMode mode, int numActions = 4) : base(mode, numActions) {
            }

            /// <summary>エントリー</summary>
            /// <param name="entryCallback">コールバック</param>
            public override void
            OnEntry(Action<IThinkBase> entryCallback) {
                // The base entry fills the act IDs and runs the callback that sets rangeGroup,
                // which the next line requires.
                base.OnEntry(entryCallback);

                // The glide length comes from the first Attack01 parameter of the range band
                // chosen by the lottery.
                glidingLengthRemain = ai.RangeParameter(rangeGroup).Attack01Params[0];
                glidingVelocity = 0.0f;
                glideLastPosition = ai.myPosition;
            }

            //
            // OnExit
            //
            public override void
            OnExit() {
                // The velocity manager is restored and the act velocity zeroed on every exit, so
                // an interrupted glide does not leave gravity off or keep the body sliding.
                ai.actor.SetVelocityManager(true);
                ai.actor.actPlayback.actVelocity = Vector3.zero;
                base.OnExit();
            }

            // 初回以外共通各アクション向けのアップデート
            protected override void UpdateInternal(float deltatime) {

                // 滑空
                if (IsActiveAct(ActionType.Gliding)) {
                    // The current act velocity is the default starting point for the blend below.
                    Vector3 currentVelocity = ai.actor.actPlayback.actVelocity;

                    // On the first Gliding update, the velocity manager is switched off and the
                    // speed is captured once.
                    if (IsTriggerAct()) {
                        // AIの重力を滑空にするために、Controllerの重力
                        ai.actor.SetVelocityManager(false);
                        // Only the magnitude is kept. The glide then travels along the current
                        // forward direction at that constant speed.
                        glidingVelocity = ai.actor.controller.velocityManager.Update(1e-10f).magnitude;
                        // The blend starts from the rigidbody's actual velocity, so the switch
                        // does not cause a jump.
                        currentVelocity = ai.actor.unityRigidbody.velocity;
                    } else {
                        // 距離監視用計算
                        glidingLengthRemain -= ai.actor.actPlayback.actVelocity.magnitude * deltatime;

                        // For example, with 20 units remaining at a speed of 10 and 60 frames per
                        // second, about 0.17 units are removed per update, so End is requested
                        // after about 120 updates.
                        if (glidingLengthRemain <= 0.0f) {
                            // 終了アクションへの移行
                            ai.RequestAttackAct(ActID(ActionType.End));
                        }
                    }

                    // 滑空移動
                    ai.actor.actPlayback.actVelocity = Vector3.Lerp(currentVelocity, ai.myForward * glidingVelocity, Mathf.Clamp01(deltatime*30));

                    // This records the position after each glide update.
                    glideLastPosition = ai.myPosition;
                }

                // 滑空終了行動
                if (IsActiveAct(ActionType.End)) {
                    // On the first End update, gravity control goes back to the velocity manager.
                    // The velocity then decays by a factor of about one third per update at 60
                    // frames per second.
                    if (IsTriggerAct()) {
                        // Controllerの重力に戻す
                        ai.actor.SetVelocityManager(true);
                    }
                    // 滑走停止
                    ai.actor.actPlayback.actVelocity = Vector3.Lerp(ai.actor.actPlayback.actVelocity, Vector3.zero, Mathf.Clamp01(deltatime * 20));
                }
            }
        }

        /// <summary>SPにおける通常攻撃抽象クラス</summary>
        private abstract class ThinkAttackSP_Base : ThinkAttackCustomBase {
            /// <summary>
            /// These two values size the ID array and index it: Start is 0 and Attack is 1.
            /// </summary>
            protected enum ActionType {
                Start,
                Attack,
            }
            /// <summary>
            /// The number of enum values sets the array length, so only the first two entries of
            /// the table row are used.
            /// </summary>
            protected ThinkAttackSP_Base(App.AICore.ThinkMode mode) : base(mode, typeof(ActionType).GetEnumValues().Length) {
            }
        }
        /// <summary>SPカラス手裏剣攻撃</summary>
        private class ThinkAttackSP_Shuriken : ThinkAttackSP_Base {
            /// <summary>
            /// This relies on the base flow: it queues the Start act, and the state ends when
            /// neither of its acts is active.
            /// </summary>
            public ThinkAttackSP_Shuriken(App.AICore.ThinkMode mode) : base(mode) {
            }

            protected override void UpdateInternal(float deltatime) {
                // 行動が開始された
                if (IsTriggerActiveAct(ActionType.Attack)) {
                }
            }
        }
        /// <summary>SP毒雨攻撃</summary>
        private class ThinkAttackSP_Poison : ThinkAttackSP_Base {
            /// <summary>
            /// The base flow handles this attack the same way, with the mode number selecting its
            /// table row.
            /// </summary>
            public ThinkAttackSP_Poison(App.AICore.ThinkMode mode) : base(mode) {
            }

            protected override void UpdateInternal(float deltatime) {
                // 行動が開始された
                if (IsTriggerActiveAct(ActionType.Attack)) {
                }
            }
        }
        /// <summary>SPカラス召喚攻撃</summary>
        private class ThinkAttackSP_Summon : ThinkAttackSP_Base {
            public ThinkAttackSP_Summon(App.AICore.ThinkMode mode) : base(mode) {
            }

            // SPカラス召喚のウェーブ、負の値なら召喚されない
            int summonWave;

            /// <summary>
            /// The wave is captured after the base entry and before the owner's request is cleared,
            /// so the value survives the clear.
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback) {
                // The base entry loads the two act IDs that are later passed to the summon call.
                base.OnEntry(entryCallback);

                // 現在の残り召喚数 ← 値ごとAIの管理するカラス召喚数(次に召喚するカラスがいる波)
                summonWave = ai.requestSummonWave;

                // 召喚数をクリア
                ai.ClearRequestSummon();
            }

            /// <summary>
            /// The summon call is made once, on the first update the Attack act (index 1) is
            /// active.
            /// </summary>
            protected override void UpdateInternal(float deltatime) {
                // 行動が開始された
                if (IsTriggerActiveAct(ActionType.Attack)) {
                    if (summonWave >= 0) {
                        // The full ID array is passed along with the wave captured on entry.
                        ai.CallSummonTask(ai, summonWave, actIdArray);
                    }
                }
            }
        }
    }
}
