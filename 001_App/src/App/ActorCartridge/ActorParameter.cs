/*
 * Gives each actor a set of parameter objects chosen by its actor type, and shares each object
 * across the role properties it fills: actor, player, enemy, buddy, gimmick, offense, defense and
 * detail effect. Setup runs in two stages. _initialize picks the objects. _interfaceInitialize
 * then loads one actor parameter table row into them and sets isReady; for a newly created actor
 * it waits until the game frame and the data table report ready. Condition gauges count as active
 * at zero. _fixedUpdate keeps the previous step's condition flags so the "recovered" properties
 * can detect the step a condition ends. The special skill methods drive the player object, the
 * buddy attack gauges and the sound selector label.
 */
using Actor = App.ActorCartridge.Actor;

namespace App.ActorCartridge
{
    [System.Serializable]
    [UnityEngine.DisallowMultipleComponent]
    public class ActorParameter : ActorCartridgeBase<ActorParameter>
    {
        //---------------------------------------------
        // member
        //---------------------------------------------

        //---------------------------------------------
        // ICartridge
        //---------------------------------------------
        public override void Register()
        {
            // イベントの登録
            // 原則変更しないでください
            Entry(
                fixedUpdate: _fixedUpdate,
                initialize: _initialize
            );
        }

        //---------------------------------------------
        // Event
        //---------------------------------------------
        void _initialize(bool fromPool)
        {
            // ドラマPVアクターの場合はパラメータを使用しない
            if (actor.dramaActor) return;

            // 親がドラマアクターの場合はパラメータを使わない
            if (actor.ownerActor != null && actor.ownerActor.dramaActor) return;
            
            // isReady is cleared before the objects are chosen, so callers see the actor as not
            // ready until _interfaceInitialize finishes, including while the deferred path is
            // waiting. The two drama returns above leave isReady and every role as they were.
            isReady = false;

            // Each case creates or fetches one object and assigns it to every role it fills. A
            // role a case does not assign keeps its earlier value, because nothing here clears it.
            // The one exception is detailEffectParameter for enemies, which is set either way.
            switch (actor.actorType)
            {
                // プレイヤー
                case App.DataTableActorType.ID.PLAYER:
                    {
                        // The player does not create a new collection. It uses the save data's
                        // playerData and assigns it to five roles, so all of them refer to that
                        // one object.
                        var parameter = Rensaren.GameFrame.GameFrame.GetCartridge<App.Core.SaveDataOrganizer>().saveData.playerData;
                        actorParameter = parameter;
                        playerParameter = parameter;
                        battleOffenseParameter = parameter;
                        battleDefenseParameter = parameter;
                        detailEffectParameter = parameter;
                    }
                    break;
                // エネミー
                case App.DataTableActorType.ID.ENEMY:
                    {
                        // Enemies fill the actor, enemy, offense and defense roles with one new
                        // object. They get the detail effect role only in the branch below.
                        var parameter = new ParameterCollectionEnemy();
                        actorParameter = parameter;
                        enemyParameter = parameter;
                        battleOffenseParameter = parameter;
                        battleDefenseParameter = parameter;

                        // ボスアクターのデータだけが格納不具合があるためのぞ
                        if (actor.actorID == DataTableActor.ID.ENEMY_BOSS_0003_A_LV1 || actor.actorID == DataTableActor.ID.ENEMY_BOSS_0004_A_LV1)
                        {
                            // Only these two boss actor IDs get a detail effect. For them,
                            // isWetZone and the detail effect Update and Initialize calls take
                            // effect.
                            detailEffectParameter = parameter;
                        }
                        else
                        {
                            // Every other enemy gets null explicitly, so a pooled enemy cannot
                            // keep the detail effect object from its previous use. isWetZone then
                            // reads false and ignores writes.
                            detailEffectParameter = null;
                        }
                    }
                    break;
                // ギミック
                // ギミックアタックウェポン
                case App.DataTableActorType.ID.GIMMICK_ATTACKWEAPON:
                    {
                        // Gimmick attack weapons and gimmick attacks fill the offense role but no
                        // defense role. For them, every condition property reads false and
                        // StartCondition and StartStun do nothing.
                        var parameter = new ParameterCollectionGimmickAttackWeapon();
                        actorParameter = parameter;
                        battleOffenseParameter = parameter;
                        gimmickParameter = parameter;
                    }
                    break;
                // ギミックアタック
                case App.DataTableActorType.ID.GIMMICK_ATTACK:
                    {
                        var parameter = new ParameterCollectionGimmickAttack();
                        actorParameter = parameter;
                        battleOffenseParameter = parameter;
                        gimmickParameter = parameter;
                    }
                    break;
                // ギミック
                case App.DataTableActorType.ID.GIMMICK:
                    {
                        var parameter = new ParameterCollectionGimmick();
                        actorParameter = parameter;
                        gimmickParameter = parameter;
                    }
                    break;
                // バディ
                case App.DataTableActorType.ID.BUDDY:
                    {
                        // A buddy coming back from the pool skips creation and keeps the objects
                        // assigned on its first initialization. _interfaceInitialize still reloads
                        // table data into them.
                        if (fromPool) break;

                        var parameter = new ParameterCollectionBuddy();
                        actorParameter = parameter;
                        buddyParameter = parameter;
                        battleOffenseParameter = parameter;
                        battleDefenseParameter = parameter;
                        detailEffectParameter = parameter;
                    }
                    break;
                // システムは直接参照しない
                case App.DataTableActorType.ID.SYSTEM:
                    {
                    }
                    // System actors get no object here. _interfaceInitialize also returns early
                    // for them, so isReady stays false after the reset above.
                    break;
                // その他
                default:
                    {
                        // Any other actor type fills only the actor role. Every player, buddy,
                        // gimmick and enemy property then falls back to its neutral value.
                        var parameter = new ParameterCollectionActorDefault();
                        actorParameter = parameter;
                    }
                    break;
            }

            // A pooled actor loads table data at once. A new actor defers it in a fire-and-forget
            // UniTask until GameFrame.IsAllReady and DataTable.IsReady both return true, so its
            // roles exist but hold no table data for that time.
            if (fromPool)
            {
                _interfaceInitialize(fromPool);
            }
            else
            {
                Cysharp.Threading.Tasks.UniTask.Void(async () =>
                {
                    await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => Rensaren.GameFrame.GameFrame.IsAllReady());
                    await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => App.Core.DataTable.Instance.IsReady());
                    _interfaceInitialize(fromPool);
                });
            }
        }

        /// <summary>
        /// The current condition flags are copied before any Update call, so after the updates the
        /// recovered properties compare the previous step's state with the new gauges. Where one
        /// object fills several roles, as with the player's five, it receives an Update call
        /// through each of those roles in the same step.
        /// </summary>
        void _fixedUpdate(float deltaTime)
        {
            // ドラマPVアクターの場合はパラメータを使用しない
            if (actor.dramaActor) return;

            // フレーム前の状態を取得
            lastConditionStun = isConditionStun;
            lastConditionFire = isConditionFire;
            lastConditionIce= isConditionIce;
            lastConditionElectric = isConditionElectric;
            
            // 各パラメータの更新
            actorParameter?.Update(deltaTime);
            // Roles left null by _initialize are skipped by the null-conditional calls. The order
            // runs from the actor role through detail effect.
            battleOffenseParameter?.Update(deltaTime);
            battleDefenseParameter?.Update(deltaTime);
            playerParameter?.Update(deltaTime);
            buddyParameter?.Update(deltaTime);
            gimmickParameter?.Update(deltaTime);
            enemyParameter?.Update(deltaTime);
            detailEffectParameter?.Update(deltaTime);
        }

        /// <summary>
        /// The actor ID is cast to the parameter table's ID enum, so an actor finds its own row
        /// only when both enums share that numeric value. The row's data pack is passed to every
        /// non-null role. The previous-step flags are then cleared and isReady is set, except on
        /// the early returns.
        /// </summary>
        public void _interfaceInitialize(bool fromPool)
        {
            // データテーブルの取得
            var actorParameterTable = App.Core.DataTable.Instance.GetTable<App.DataTableActorParameter>();
            // データテーブル検索用IDの型変えw
            var parameterID = (App.DataTableActorParameter.ID)actor.actorID;

            // パラメータを使用しない一部のアクター
            if (actor.actorType == App.DataTableActorType.ID.SYSTEM)
                return;

            // パラメータがない場合デフォルトパラメータに差し替え
            if (!actorParameterTable.ContainsKey(parameterID))
            {
                // Example: an actor ID whose cast value has no row in the table loads the DEFAULT
                // row instead of failing on the lookup.
                parameterID = DataTableActorParameter.ID.DEFAULT;
            }

            // データ取得
            var dataPack = actorParameterTable.Data(parameterID);

            // This call is not null-conditional. It relies on every non-system case assigning
            // actorParameter, or, for a pooled buddy, on the assignment kept from its first
            // initialization. Only this role also receives the actor.
            actorParameter.Initialize(actor, dataPack);
            battleOffenseParameter?.Initialize(dataPack);
            battleDefenseParameter?.Initialize(dataPack);
            playerParameter?.Initialize(dataPack);
            buddyParameter?.Initialize(dataPack);
            gimmickParameter?.Initialize(dataPack);
            enemyParameter?.Initialize(dataPack);

            // A pooled buddy re-initializes its detail effect only when GameManager reports the
            // flag for that buddy type, and the flag is then reset. Otherwise the detail effect
            // state from the earlier use carries over. All other cases re-initialize it every
            // time.
            if (fromPool && actor.actorType == App.DataTableActorType.ID.BUDDY)
            {
                var buddyType = App.BuddyType.NONE;

                // Maps the buddy actor ID to a buddy type for the GameManager flag.
                switch(actor.actorID)
                {
                    case DataTableActor.ID.BUDDY_A:
                        buddyType = App.BuddyType.A;
                        break;

                    case DataTableActor.ID.BUDDY_B:
                        buddyType = App.BuddyType.B;
                        break;

                    case DataTableActor.ID.BUDDY_C:
                        buddyType = App.BuddyType.C;
                        break;

                    // Any other buddy actor ID returns from the method here, before the condition
                    // flags are cleared and before isReady is set.
                    default: return;
                }

                // 詳細エフェクト用のデータを作る場合はフラグが立っている場合のみ
                if(App.Core.GameManager.Instance.IsBuddyDetailEffectClean(buddyType))
                { 
                    detailEffectParameter?.Initialize(dataPack);
                    App.Core.GameManager.Instance.ResetBuddyDetailEffectClean(buddyType);
                }
            }
            else 
            {
                detailEffectParameter?.Initialize(dataPack);
            }


            // Clearing the previous-step flags stops the first fixed step after a pooled
            // re-initialization from reporting a recovery carried over from the earlier use.
            lastConditionStun = false;
            lastConditionFire = false;
            lastConditionIce = false;
            lastConditionElectric = false;
            
            isReady = true;
        }

        //---------------------------------------------
        // property member
        //---------------------------------------------
        // スペシャルスキルの有無
        public bool isSpecialSkill
        {
            get
            {
                if (playerParameter == null) return false;

                // The skill counts as active while its timer is nonzero. StartSpecialSkill fills
                // the timer, so this reads true right after that call.
                return !playerParameter.specialSkillTimer.IsZero();
            }
        }

        // スペシャルスキルの属性
        public App.DamageProcessing.ElementType specialSkillElementType
        {
            get
            {
                // This and the next two getters give the neutral value (Normal, NONE, NONE) for
                // any actor without a player role.
                if (playerParameter == null) return App.DamageProcessing.ElementType.Normal;

                return playerParameter.specialSkillElementType;
            }
        }

        // スペシャルスキルのレベル
        public App.SpecialSkillLevel specialSkillLevel
        {
            get
            {
                if (playerParameter == null) return App.SpecialSkillLevel.NONE;

                return playerParameter.specialSkillLevel;
            }
        }

        // スペシャルスキルのバディ
        public App.BuddyType specialSkillBuddy
        {
            get
            {
                if (playerParameter == null) return App.BuddyType.NONE;

                return playerParameter.specialSkillBuddy;
            }
        }

        //---------------------------------------------
        // method
        //---------------------------------------------
        // 状態異常開始
        public void StartCondition(DamageProcessing.ElementType element)
        {
            // The chosen element's gauge is zeroed and the other two are filled, so at most one of
            // fire, electric and ice is active after the call. Example: Fire makes isConditionFire
            // true and isConditionIce false. Stun is not touched, and other element types such as
            // Normal change nothing.
            if (battleDefenseParameter == null) return;

            switch (element)
            {
                case DamageProcessing.ElementType.Fire:
                    {
                        battleDefenseParameter.conditionFire.Zero();
                        battleDefenseParameter.conditionElectric.Full();
                        battleDefenseParameter.conditionIce.Full();
                    }
                    break;
                case DamageProcessing.ElementType.Electric:
                    {
                        battleDefenseParameter.conditionFire.Full();
                        battleDefenseParameter.conditionElectric.Zero();
                        battleDefenseParameter.conditionIce.Full();
                    }
                    break;
                case DamageProcessing.ElementType.Ice:
                    {
                        battleDefenseParameter.conditionFire.Full();
                        battleDefenseParameter.conditionElectric.Full();
                        battleDefenseParameter.conditionIce.Zero();
                    }
                    break;
                default:
                    break;
            }
        }

        // 状態異常回復開始
        public void StartConditionHpRecover()
        {
            if (playerParameter == null) return;
            // isConditionHpRecover reads true while this timer is nonzero, so filling it starts
            // the recovery state.
            playerParameter.hpRecoverTimer.Full();
        }

        // スタン開始
        public void StartStun()
        {
            if (battleDefenseParameter == null) return;
            // A stun gauge already at zero is left as it is.
            if (battleDefenseParameter.conditionStun.IsZero()) return;
            battleDefenseParameter.conditionStun.Zero();
        }

        // スペシャルスキル開始
        public void StartSpecialSkill(App.BuddyType buddyType)
        {
            if (battleDefenseParameter == null) return;

            // Filling all four gauges ends every condition. If one was active in the previous
            // step, its recovered property reads true until the next fixed step copies the
            // now-false flags.
            battleDefenseParameter.conditionStun.Full();
            battleDefenseParameter.conditionFire.Full();
            battleDefenseParameter.conditionIce.Full();
            battleDefenseParameter.conditionElectric.Full();

            // The effect time starts at 1 and is replaced by arg00 of the highest effect-time
            // skill level available for the active buddy. Lv3 is checked first, then Lv2, then
            // Lv1. Example: with Lv1 and Lv2 available, Lv2's arg00 is used.
            var skillData = App.Core.DataTable.Instance.GetTable<App.DataTableSkill>();

            // プレイヤーだけが取得できるパラメータに対して処理
            playerParameter.EnableSpecialSkill();

            // スキル時間の取得
            var specialSkillEffectTime = 1f;
            // This reads the save data through SaveDataOrganizer.Instance, not through the
            // GameFrame cartridge lookup used for the player in _initialize.
            var playerBasic = App.Core.SaveDataOrganizer.Instance.saveData.playerBasic;

            // 切り替えているバディを取得
            App.ActorCartridge.Actor masterBuddy = null;
            var worldObjects = App.Core.WorldObjects.Instance;
            // The buddy whose HP is refilled and whose effect time is read comes from
            // GameManager.activeBuddy. The buddyType argument separately picks the recorded skill
            // buddy, the attack gauge and the sound label.
            switch (App.Core.GameManager.Instance.activeBuddy)
            {
                case BuddyType.A:
                    {
                        masterBuddy = worldObjects.buddyA;

                        if (playerBasic.IsSkillAvailable(DataTableSkill.ID.FireLv3_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.FireLv3_EffectTime).arg00;
                        }
                        else if (playerBasic.IsSkillAvailable(DataTableSkill.ID.FireLv2_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.FireLv2_EffectTime).arg00;
                        }
                        else if (playerBasic.IsSkillAvailable(DataTableSkill.ID.FireLv1_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.FireLv1_EffectTime).arg00;
                        }
                    }
                    break;

                case BuddyType.B:
                    {
                        masterBuddy = worldObjects.buddyB;

                        if (playerBasic.IsSkillAvailable(DataTableSkill.ID.ElectricLv3_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.ElectricLv3_EffectTime).arg00;
                        }
                        else if (playerBasic.IsSkillAvailable(DataTableSkill.ID.ElectricLv2_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.ElectricLv2_EffectTime).arg00;
                        }
                        else if (playerBasic.IsSkillAvailable(DataTableSkill.ID.ElectricLv1_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.ElectricLv1_EffectTime).arg00;
                        }
                    }
                    break;

                case BuddyType.C:
                    {
                        masterBuddy = worldObjects.buddyC;

                        if (playerBasic.IsSkillAvailable(DataTableSkill.ID.IceLv3_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.IceLv3_EffectTime).arg00;
                        }
                        else if (playerBasic.IsSkillAvailable(DataTableSkill.ID.IceLv2_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.IceLv2_EffectTime).arg00;
                        }
                        else if (playerBasic.IsSkillAvailable(DataTableSkill.ID.IceLv1_EffectTime))
                        {
                            specialSkillEffectTime = skillData.Data(DataTableSkill.ID.IceLv1_EffectTime).arg00;
                        }
                    }
                    break;
            }
    
            // スキルエフェクトの処理
            playerParameter.specialSkillBuddy = buddyType;
            // The charge is emptied. The timer is sized to the effect time and then filled, so
            // isSpecialSkill turns true from here.
            playerParameter.specialSkillCharge.Zero();
            playerParameter.specialSkillTimer.Initialize(specialSkillEffectTime);
            playerParameter.specialSkillTimer.Full();

            actor.actPlayback.RequestAct(DataTableAct.ID.SPECIAL_SKILL_START, false);

            // 属性に応じたサウンドセレクター変更
            App.DataTableSESelectorLabel.ID seSelecterType = App.DataTableSESelectorLabel.ID.NONE;

            // Each buddy type fills its own attack gauge and picks a matching attribute label. Any
            // other value leaves the label at NONE.
            switch (buddyType)
            {
                // バディA
                case App.BuddyType.A:
                    playerParameter.buddyAAttack.Full();
                    seSelecterType = App.DataTableSESelectorLabel.ID.AttackAttribute_Fire;
                    break;

                // バディB
                case App.BuddyType.B:
                    playerParameter.buddyBAttack.Full();
                    seSelecterType = App.DataTableSESelectorLabel.ID.AttackAttribute_Thunder;
                    break;

                // バディC
                case App.BuddyType.C:
                    playerParameter.buddyCAttack.Full();
                    seSelecterType = App.DataTableSESelectorLabel.ID.AttackAttribute_Ice;
                    break;
            }


            // ますはスキルを撃ったバディのHPが減る処理をなくす
            masterBuddy.parameter.actorParameter.hp.Full();

            // The label chosen above is sent even when it is still NONE. EndSpecialSkill later
            // puts it back to AttackAttribute_None.
            App.Core.SoundPlayerGF.Instance.RequestChangeSelectorLabel(seSelecterType);

            //SP終了時コールバック
            //プレイヤーのスキルタイマー経過時に実行される
            playerParameter.spSkillEndCallBack = EndSpecialSkill;

        }

        // スペシャルスキル終了
        public void EndSpecialSkill(App.BuddyType buddyType)
        {
            // This runs as the player object's skill-end callback set at the end of
            // StartSpecialSkill. It disables the skill on the player object and resets the sound
            // selector label.
            playerParameter.DisableSpecialSkill();

            App.Core.SoundPlayerGF.Instance.RequestChangeSelectorLabel(DataTableSESelectorLabel.ID.AttackAttribute_None);
        }

        // スタン中か
        public bool isConditionStun
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                // A gauge at zero means the condition is active. A full gauge, as StartCondition
                // and StartSpecialSkill set, means it is not.
                return battleDefenseParameter.conditionStun.IsZero();
            }
        }

        // 炎上状態か
        public bool isConditionFire
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                return battleDefenseParameter.conditionFire.IsZero();
            }
        }

        // 凍結状態か
        public bool isConditionIce
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                return battleDefenseParameter.conditionIce.IsZero();
            }
        }

        // 帯電状態か
        public bool isConditionElectric
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                return battleDefenseParameter.conditionElectric.IsZero();
            }
        }

        // 状態異常回復中か
        public bool isConditionHpRecover
        {
            get
            {
                if (playerParameter == null) return false;
                return !playerParameter.hpRecoverTimer.IsZero();
            }
        }

        // 「スタン中だったが、回復した」フレームか
        public bool isConditionRecoveredStun
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                // True only when the last fixed step recorded the stun as active and the gauge is
                // now nonzero. Example: stunned before the step and refilled during that step's
                // Update, so this reads true until the next fixed step.
                return lastConditionStun && !battleDefenseParameter.conditionStun.IsZero();
            }
        }

        // 「炎上状態だったが、回復した」フレームか
        public bool isConditionRecoveredFire
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                return lastConditionFire && !battleDefenseParameter.conditionFire.IsZero();
            }
        }

        // 「凍結状態だったが、回復した」フレームか
        public bool isConditionRecoveredIce
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                return lastConditionIce && !battleDefenseParameter.conditionIce.IsZero();
            }
        }

        // 「感電状態だったが、回復した」フレームか
        public bool isConditionRecoveredElectric
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                return lastConditionElectric && !battleDefenseParameter.conditionElectric.IsZero();
            }
        }

        // 前フレームの状態
        bool lastConditionStun { get; set; }
        /// <summary>
        /// Written at the start of every _fixedUpdate and cleared by _interfaceInitialize. The
        /// recovered properties read them.
        /// </summary>
        bool lastConditionFire { get; set; }
        bool lastConditionIce { get; set; }
        bool lastConditionElectric { get; set; }

        // 偽装スタン状態か
        public bool isFakeStun
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                // A plain pass-through to the defense role. Without that role it reads false and
                // writes are dropped.
                return battleDefenseParameter.fakeStun;
            }
            set
            {
                if (battleDefenseParameter != null)
                    battleDefenseParameter.fakeStun = value;
            }
        }

        // 強制スーパーアーマー状態か
        public bool isForceSuperArmor
        {
            get
            {
                if (battleDefenseParameter == null) return false;
                // Same pass-through rule as isFakeStun, for the forced super armor flag.
                return battleDefenseParameter.forceSuperArmor;
            }
            set
            {
                if (battleDefenseParameter != null)
                    battleDefenseParameter.forceSuperArmor = value;
            }
        }

        // ウェットゾーン状態か
        public bool isWetZone
        {
            get
            {
                if (detailEffectParameter == null) return false;
                // Stored on the detail effect role. Enemies other than the two bosses have none,
                // so this reads false for them and their writes are dropped.
                return detailEffectParameter.isWetZone;
            }
            set
            {
                if (detailEffectParameter != null)
                    detailEffectParameter.isWetZone = value;
            }
        }

        // セットアップ完了済み？
        public bool isReady { get; private set; }

        // リスタート用
        public void ReStartInitialize()
        {
            // Forwards the restart to every non-null role, starting with the player. An object
            // that fills several roles is called once per role. isReady and the previous-step
            // flags are not changed here.
            playerParameter?.ReStartInitialize();
            enemyParameter?.ReStartInitialize();
            buddyParameter?.ReStartInitialize();
            battleOffenseParameter?.ReStartInitialize();
            battleDefenseParameter?.ReStartInitialize();
            gimmickParameter?.ReStartInitialize();
            actorParameter?.ReStartInitialize();
            detailEffectParameter?.ReStartInitialize();

        }
        //---------------------------------------------
        // serialize field
        //---------------------------------------------
        // ディフェンスカテゴリ
        [UnityEngine.HeaderAttribute("ディフェンスタイプ")]
        [UnityEngine.SerializeField]
        DamageProcessing.DeffenceType m_deffenceType = DamageProcessing.DeffenceType.Middle;

        /// <summary>
        /// The four defence settings are serialized per component and exposed read-write. The
        /// defence type defaults to Middle, and the other three start at their enum's zero value
        /// until set in the inspector.
        /// </summary>
        public DamageProcessing.DeffenceType deffenceType
        {
            get { return m_deffenceType; }
            set { m_deffenceType = value; }
        }

        // ディフェンスソースタイプ
        [UnityEngine.SerializeField]
        [UnityEngine.HeaderAttribute("ディフェンスダメージソースタイプ")]
        DamageProcessing.DeffenceBodyType m_deffenceBodyType;

        public DamageProcessing.DeffenceBodyType deffenceBodyType
        {
            get { return m_deffenceBodyType; }
            set { m_deffenceBodyType = value; }
        }

        // ディフェンスノックバックタイプ
        [UnityEngine.HeaderAttribute("ディフェンスノックバックタイプ")]
        [UnityEngine.SerializeField]
        DamageProcessing.DeffenceKnockBackType m_deffenceKnockBackType;
        public DamageProcessing.DeffenceKnockBackType deffenceKnockBackType
        {
            get { return m_deffenceKnockBackType; }
            set { m_deffenceKnockBackType = value; }
        }


        // ディフェンスヒットタイプ
        [UnityEngine.SerializeField]
        [UnityEngine.HeaderAttribute("ディフェンスヒットタイプ")]
        DamageProcessing.DeffenceHitType m_deffenceHitType;
        public DamageProcessing.DeffenceHitType deffenceHitType
        {
            get { return m_deffenceHitType; }
            set { m_deffenceHitType = value; }
        }


        //---------------------------------------------
        // プロパティメンバ
        //---------------------------------------------
        public IPlayerParameter playerParameter { get; set; }
        /// <summary>
        /// Each role is null when the actor type does not fill it, and the members above check for
        /// null before using a role. Public setters let other code replace a role after _initialize
        /// has chosen it.
        /// </summary>
        public IEnemyParameter enemyParameter { get; set; }
        public IBuddyParameter buddyParameter { get; set; }
        public IBattleOffenseParameter battleOffenseParameter { get; set; }
        public IBattleDefenseParameter battleDefenseParameter { get; set; }
        public IGimmickParameter gimmickParameter { get; set; }
        public IActorParameter actorParameter { get; set; }
        public IDetailEffect detailEffectParameter { get; set; }
    }
}
