/*
 * Holds fixed values for counts, gauge thresholds, starting weapon, clothes and buddy-item ids,
 * condition timings, lock-on, camera and photo-mode settings, along with three helpers built on
 * such data. Constants converts buddy ids to buddy types and back, and scales
 * kBubbyAttackPointBaseValue by a per-type ratio. BattleOffenseParameterHelper reduces the fire,
 * ice and electric attack values of an offense parameter to one element type.
 * GimmickDifficultyParameter combines a gimmick actor's chain of difficulty rows with the current
 * mission level to produce interpolated attack and hit-point values. It reads the game manager and
 * data tables through their shared cartridge instances. Values declared static readonly are read
 * at run time, while const values are compiled into each place that uses them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    /// <summary>
    /// ゲーム内で用いる固定の値を保存しておくクラスです。
    /// </summary>
    public static class Constants
    {
        #region Main
        /// <summary>
        /// バディキャラクターのキャラクター数
        /// </summary>
        public const int BattleCharacterCount = 4;

        /// <summary>
        /// 所持金の最大値
        /// </summary>
        public const int kMoneyMax = 10000000;
        #endregion

        #region バディアクションゲージ
        /// <summary>
        /// バディアクションLv1が発動できるポイント
        /// </summary>
        public const float kBuddyAttackNeedPointLv1 = 100.0f;

        /// <summary>
        /// バディアクションLv2が発動できるポイント
        /// </summary>
        public const float kBuddyAttackNeedPointLv2 = 300.0f;

        /// <summary>
        /// バディアクションLv1+が発動できるポイント
        /// </summary>
        public const float kBuddyAttackNeedPointLv1Plus = 200.0f;

        /// <summary>
        /// バディアクションLv2+が発動できるポイント
        /// </summary>
        public const float kBuddyAttackNeedPointLv2Plus = 300.0f;

        /// <summary>
        /// 地面がない場所で降下し始めるまでの時間
        /// </summary>
        public const float kNoGroundFallTimer = 20.0f;

        /// <summary>
        /// プレイヤーの傾きの保管速度
        /// </summary>
        public const float kPlayerTiltDrag = 0.03f;
        #endregion

        #region バディデータ
        /// <summary>
        /// バディ数
        /// </summary>
        public const int BuddyMax = 3;

        /// <summary>
        /// 無しを含むバディ属性数
        /// </summary>
        public const int BuddyTypeWithNoneCount = 4;

        /// <summary>
        /// バディアクション最小発動ゲージ段階
        /// </summary>
        public const int BuddyAttackGaugeMinBarCount = 1;

        /// <summary>
        /// バディアクション最大発動ゲージ段階
        /// </summary>
        public const int BuddyAttackGaugeMaxBarCount = 3;

        /// <summary>
        /// バディアクション最小消費ゲージタイプ
        /// </summary>
        public const BuddyAttackType MinCostBuddyAttackType = BuddyAttackType.Lv1;

        /// <summary>
        /// バディアクション・装備品合算発動可能数
        /// </summary>
        public const int BuddyOrActionCount = 2;

        /// <summary>
        /// バディ装備アイテム所持上限
        /// </summary>
        public const int BuddyMaxEquippableItemCount = 3;

        /// <summary>
        /// バディ装備アイテム初期スロット
        /// </summary>
        public const int InitialActiveBuddyItemIndex = 0;

        /// <summary>
        /// バディアイテムデフォルト所持数
        /// </summary>
        public const int BuddyItemDefaultHeldCount = 99;

        /// <summary>
        /// バディアイテム取得時の増加使用回数
        /// </summary>
        public const int BuddyItemUseCountGainPerTreasureBox = 1;

        /// <summary>
        /// バディ変更時動作抑止フレーム
        /// </summary>
        public const int kBuddyChangeWait = 30;

        /// <summary>
        /// バディ好感度の下限
        /// </summary>
        public const int BuddyMinAffectionLevel = 0;
        #endregion

        #region 武器
        /// <summary>
        /// 武器レベル下限
        /// </summary>
        public const int WeaponMinLevel = 1;

        /// <summary>
        /// 武器レベル上限
        /// </summary>
        public const int WeaponMaxLevel = 30;

        /// <summary>
        /// 武器が保有できるスキル数
        /// </summary>
        public const int WeaponMaxSkillCount = 4;

        /// <summary>
        /// 武器が保有できるバディアクションスキル数
        /// </summary>
        public const int WeaponBuddyActionSkillCount = 2;

        /// <summary>
        /// プレイヤーのデフォルト武器
        /// </summary>
        public const DataTableWeapon.ID DefaultPlayerWeaponID = DataTableWeapon.ID.HamanoKen;

        /// <summary>
        /// プレイヤーのデフォルト武器のレベル
        /// </summary>
        public const DataTableWeaponLevel.ID DefaultPlayerWeaponLevel = DataTableWeaponLevel.ID.HamanoKen_Level01;

        /// <summary>
        /// バディAのデフォルト武器
        /// </summary>
        public const DataTableWeapon.ID DefaultBuddyAWeaponID = DataTableWeapon.ID.KasenKunai;

        /// <summary>
        /// バディAのデフォルト武器のレベル
        /// </summary>
        public const DataTableWeaponLevel.ID DefaultBuddyAWeaponLevel = DataTableWeaponLevel.ID.KasenKunai01;

        /// <summary>
        /// バディBのデフォルト武器
        /// </summary>
        public const DataTableWeapon.ID DefaultBuddyBWeaponID = DataTableWeapon.ID.DenkaTekkou;

        /// <summary>
        /// バディBのデフォルト武器のレベル
        /// </summary>
        public const DataTableWeaponLevel.ID DefaultBuddyBWeaponLevel = DataTableWeaponLevel.ID.DenkaTekkou01;

        /// <summary>
        /// バディCのデフォルト武器
        /// </summary>
        public const DataTableWeapon.ID DefaultBuddyCWeaponID = DataTableWeapon.ID.SekkaTuti;

        /// <summary>
        /// バディCのデフォルト武器のレベル
        /// </summary>
        public const DataTableWeaponLevel.ID DefaultBuddyCWeaponLevel = DataTableWeaponLevel.ID.SekkaTuti01;
        #endregion

        #region 衣装
        /// <summary>
        /// プレイヤーのデフォルト衣装
        /// </summary>
        public const DataTableClothes.ID DefaultPlayerClothesID = DataTableClothes.ID.Tsumugi_Uniform_White;

        /// <summary>
        /// バディAのデフォルト衣装
        /// </summary>
        public const DataTableClothes.ID DefaultBuddyAClothesID = DataTableClothes.ID.Iyo_OdaClanOutfit_Black;

        /// <summary>
        /// バディBのデフォルト衣装
        /// </summary>
        public const DataTableClothes.ID DefaultBuddyBClothesID = DataTableClothes.ID.Hagane_ShogunateOutfit_Black;

        /// <summary>
        /// バディCのデフォルト衣装
        /// </summary>
        public const DataTableClothes.ID DefaultBuddyCClothesID = DataTableClothes.ID.Komimi_Kimono_White;

        #endregion

        #region バディ装備品
        /// <summary>
        /// バディのデフォルト装備スロット1
        /// </summary>
        public const DataTableBuddyItem.ID DefaultBuddyItemSlot0 = DataTableBuddyItem.ID.TimeBomb;

        /// <summary>
        /// バディのデフォルト装備スロット2
        /// </summary>
        public const DataTableBuddyItem.ID DefaultBuddyItemSlot1 = DataTableBuddyItem.ID.NONE;

        /// <summary>
        /// バディのデフォルト装備スロット3
        /// </summary>
        public const DataTableBuddyItem.ID DefaultBuddyItemSlot2 = DataTableBuddyItem.ID.NONE;
        #endregion

        #region 好感度
        /// <summary>
        /// 好感度解放スキルの状態数
        /// </summary>
        public const int AffectionSkillStateCount = 3;

        /// <summary>
        /// 好感度解放スキルの条件数上限
        /// </summary>
        public const int AffectionSkillMaxConditionCount = 4;

        /// <summary>
        /// 好感度解放スキル数上限
        /// </summary>
        public const int AffectionSkillPerBuddyMaxCount = 12;

        /// <summary>
        /// スペシャルスキルによる好感度増加量
        /// </summary>
        public const int kAffectionAddValueSpecial = 1;
        #endregion

        /// <summary>
        /// 奥義スキルの利用可否判定に利用するスキル
        ///
        /// 【仕様】炎：ヘンシンモード
        /// </summary>
        public const DataTableSkill.ID LoyaltySkillAvailableBasisSkill = DataTableSkill.ID.FireLv1_HenshinMode;

        #region スペシャルゲージ
        /// <summary>
        /// スペシャルゲージの最大値
        /// </summary>
        public const float kSpecialSkillMaxCharge = 1000.0f;

        /// <summary>
        /// スペシャルゲージ使用後のPCの攻撃力増加割合
        /// </summary>
        public const float kSpecialSkillAddPlayerAttack = 7.5f;

        /// <summary>
        /// スペシャルゲージ使用後のバディの攻撃力増加割合
        /// </summary>
        public const float kSpecialSkillAddBuddyAttack = 1.5f;
        #endregion

        /// <summary>
        /// メインキャンペーンの最初のミッションID
        /// </summary>
        public const DataTableMission.ID MainCampaignInitialMissionID = DataTableMission.ID.MISSION_0001;
        /// <summary>
        /// メインキャンペーンの最後のミッションID
        /// </summary>
        public const DataTableMission.ID MainCampaignFinalMissionID = DataTableMission.ID.MISSION_0027;
        /// <summary>
        /// プロローグ会話IDを格納
        /// </summary>
        public const DataTableTalkEvent.ID MainCampaignPrologueTalkEventID = DataTableTalkEvent.ID.Main00A;
        /// <summary>
        /// 反転した呪い解放会話IDを格納
        /// </summary>
        public const DataTableTalkEvent.ID MainCampaignInvertedCurseUnlockTalkEventID = DataTableTalkEvent.ID.Main15A;
        /// <summary>
        /// エピローグ会話IDを格納
        /// </summary>
        public const DataTableTalkEvent.ID MainCampaignEpilogueTalkEventID = DataTableTalkEvent.ID.Main28A;

        /// <summary>
        /// 泡の世界出現会話ID
        /// </summary>
        public const DataTableTalkEvent.ID FoamSpaceAppearanceTalkEventID = DataTableTalkEvent.ID.Sub00A;
        /// <summary>
        /// 初期難易度を定義（通常0）
        /// </summary>
        public const DataTableDifficulty.ID InitialDifficultyID = DataTableDifficulty.ID.Normal;

        #region バディの攻撃力仕様変更関連
        /// <summary>
        /// 泡ゲージSPスキル値　PC奥義を使った時に加算する値
        /// </summary>
        public static readonly float kBubbyAttackPointBaseValue = kSpecialSkillAddPlayerAttack;

        /// <summary>
        /// 泡ゲージSPスキル値　ジャスガをパリィした時に加算する値
        /// </summary>
        public static readonly float kBubbyAttackPointParryValue = 10;

        /// <summary>
        /// 泡ゲージSPスキル値　ジャスガをガードした時に加算する値
        /// </summary>
        public static readonly float kBubbyAttackPointGuardValue = 10;

        /// <summary>
        /// 泡ゲージSPスキル値　雑魚呪いを倒した時に加算する値
        /// </summary>
        public static readonly float kBubbyAttackPointEnemyDieValue = 0;

        /// <summary>
        /// 泡ゲージSPスキル値　バディの攻撃が当たった時に加算する値の、バディの攻撃力に対する比率（Ratio）
        /// </summary>
        public static readonly float kBubbyAttackPointBuddyAttackRatio = 0;

        /// <summary>
        /// 泡ゲージSPスキル値　ガードインパルス後に泡ゲージを削る速度のRatio
        /// </summary>
        public static readonly float kBubbyAttackPointSubRatio = 0.75f;

        /// <summary>
        /// バディキャラクターごとの攻撃力の比率。
        /// </summary>
        private static readonly float[] kBuddyAttackPointRatio = new float[] { 1, 1, 1 };

        /// <summary>
        /// バディの攻撃力値から実際に泡に加算される値を得ることができます
        /// </summary>
        public static float BuddyAttackPointBase(BuddyType bt)
        {
            // Indexes the three-entry ratio table by the buddy type's integer value, so the cast
            // must fall in 0 to 2 or the lookup throws IndexOutOfRangeException. Every ratio is 1,
            // so the result equals kBubbyAttackPointBaseValue. That field is copied from
            // kSpecialSkillAddPlayerAttack when the class is initialised, giving 1 × 7.5 = 7.5 for
            // each buddy.
            return kBuddyAttackPointRatio[(int)bt] * kBubbyAttackPointBaseValue;
        }
        #endregion
        #region ギミックデバッグダメージ数値専用
        /// <summary>
        /// ギミック→プレイヤーに向かって技を当てる時に使われるデフォルトの数値セット①
        /// </summary>
        public const float kGimmickToPlayerBasicAttack1 = 12;
        /// <summary>
        /// ギミック→プレイヤーに向かって技を当てる時に使われるデフォルトの数値セット②
        /// </summary>
        public const float kGimmickToPlayerBasicAttack2 = 14;

        /// <summary>
        /// ギミック→プレイヤーに向かって技を当てる時に使われるデフォルトの数値セット①ハードモード用
        /// </summary>
        public const float kGimmickToPlayerBasicAttack1_HardMode = 14;

        /// <summary>
        /// ギミック→プレイヤーに向かって技を当てる時に使われるデフォルトの数値セット②ハードモード用
        /// </summary>
        public const float kGimmickToPlayerBasicAttack2_HardMode = 16;
        #endregion


        /// <summary>
        /// ゲームパッドの入力コンテンツ最大数
        /// </summary>
        public const int MaxGamePadInputContentCount = 2;

        /// <summary>
        /// ゲームパッドのデフォルトのプリセットID
        /// </summary>
        public const DataTableGamePadPreset.ID DefaultGamePadPresetID = DataTableGamePadPreset.ID.PresetA;

        /// <summary>
        /// 衣装・武器を解放するのに必要な金額
        /// </summary>
        public const int MoneyNeededForGuideReinforcingWeapons = 1500;

        /// <summary>
        /// DLCを開放した時の一度に表示するダイアログの最大化
        /// </summary>
        public const int MaxDLCEntitlementUnlockDialogCount = 2;

        /// <summary>
        /// スタン状態の継続時間――PC版
        /// </summary>
        public static readonly float kConditionStunTimePlayer = 5.0f;

        /// <summary>
        /// スタン状態の継続時間――敵版
        /// </summary>
        public static readonly float kConditionStunTimeEnemy = 5.0f;

        /// <summary>
        /// スタン状態が回復するまでの時間――PC版
        /// </summary>
        public static readonly float kConditionStunTimePlayerRecovery = 0.5f;

        /// <summary>
        /// 炎状態の継続時間――PC版
        /// </summary>
        public static readonly float kConditionFireTimePlayer = 15.0f;

        /// <summary>
        /// 炎状態の継続時間――敵版
        /// </summary>
        public static readonly float kConditionFireTimeEnemy = 15.0f;

        /// <summary>
        /// 炎状態の1ゲーム秒（ゲーム内時間、ゲーム外時間ではない）あたりのダメージ
        /// </summary>
        public static readonly float kConditionFireDamagePerSec = 2.0f;

        /// <summary>
        /// 炎状態の1ゲーム秒（ゲーム内時間、ゲーム外時間ではない）あたりの実HPに対する固定ダメージ割合
        /// </summary>
        public static readonly float kConditionFireDamageRatioPerSec = 0.01f;

        /// <summary>
        /// 炎状態が回復するまでの時間――PCが回避に入った時点で炎状態中の敵に発生させる分
        /// </summary>
        public static readonly float kConditionFireDodgeRecovery = 8.0f;

        /// <summary>
        /// 雷状態の継続時間――PC版
        /// </summary>
        public static readonly float kConditionElectricTimePlayer = 15.0f;

        /// <summary>
        /// 雷状態の継続時間――敵版
        /// </summary>
        public static readonly float kConditionElectricTimeEnemy = 15.0f;

        /// <summary>
        /// 雷状態のスタンダメージ
        /// </summary>
        public static readonly float kConditionElectricStunDamage = 35.0f;

        /// <summary>
        /// 氷状態の継続時間――PC版
        /// </summary>
        public static readonly float kConditionIceTimePlayer = 15.0f;

        /// <summary>
        /// 氷状態の継続時間――敵版
        /// </summary>
        public static readonly float kConditionIceTimeEnemy = 15.0f;

        /// <summary>
        /// 氷状態のダメージ倍率
        /// </summary>
        public static readonly float kConditionIceDamageRatio = 1.2f;

        /// <summary>
        /// targetLockOnStart（ロックオン開始）が有効になるターゲットとの距離
        /// </summary>
        public static readonly float kStartLockOnRange = 30.0f;

        /// <summary>
        /// targetLockOnCancel（ロックオンを強制的に途切れさせる）が有効になるターゲットとの距離
        /// </summary>
        public static readonly float kMaintainLockOnRange = 80.0f;

        /// <summary>
        /// ロックオンを有効化する時に判別する、マウスの移動ベクトルの長さ
        /// </summary>
        public static readonly float kLockOnMouseDeltaLength = 35.0f;

        /// <summary>
        /// フォトモードで画面を移動させる速さ①
        /// </summary>
        public const float kPhotoCameraMoveWeight = 5.0f;

        /// <summary>
        /// フォトモードで画面を移動させる速さ②
        /// </summary>
        public const float kPhotoCameraRotateWeight = 60.0f;

        /// <summary>
        /// フォトモードでの画面移動に関する操作速度の倍率①
        /// </summary>
        public const float kPhotoCameraControllWeightBase = 1.0f;

        /// <summary>
        /// フォトモードでの画面移動に関する操作速度の倍率②
        /// </summary>
        public const float kPhotoCameraControllWeightMin = 0.1f;

        /// <summary>
        /// フォトモードでの画面移動に関する操作速度の倍率③
        /// </summary>
        public const float kPhotoCameraControllWeightMax = 2.0f;

        /// <summary>
        /// フォトモードでの画面移動に関する操作速度の倍率の変動幅
        /// </summary>
        public const float kPhotoCameraControllWeightAddValue = 0.1f;

        /// <summary>
        ///フォトモードでのフォトモードカメラの活動区域
        /// </summary>
        public const float kPhotoCameraActivityRange = 10.0f;

        /// <summary>
        /// フォトカメラの衝突判定の半径
        /// </summary>
        public const float kPhotoCameraCollisionRadius = 0.25f;

        /// <summary>
        /// Fall damage as a percentage of max HP, by difficulty: [0] Normal, [1] Hard, [2] Demonic.
        /// A negative entry makes the fall fatal.
        /// </summary>
        public static readonly float[] kFallDamageNormal = new float[3] { 10f, 20f, 30f };

        /// <summary>
        /// The same layout as kFallDamageNormal.
        /// </summary>
        public static readonly float[] kFallDamageHard = new float[3] { 20f, 30f, 50f };
        /// <summary>
        /// Has one entry per difficulty, in the same layout as kFallDamageNormal. Its last entry,
        /// -1, is the only negative value in the three fall-damage tables.
        /// </summary>
        public static readonly float[] kFallDamageLava = new float[3] { 30f, 50f, -1f };

        /// <summary>
        /// Half a second. It is static readonly rather than const, so callers read the value at run
        /// time instead of compiling it in.
        /// </summary>
        public static readonly float kRespawnSeconds = 0.5f;

        /// <summary>
        /// 連続行動時に掴み失敗をする割合
        /// </summary>
        public const int kLastBossGraspDisableRatio = 10;

        /// <summary>
        /// バディAアクションLv1ガイドの長さ
        /// </summary>
        public static readonly float kBuddyAActionGuideLength = kNoGroundFallTimer;

        /// <summary>
        /// バディAアクションLv1下向きガイドの長さ
        /// </summary>
        public static readonly float kBuddyAActionGuideDownLength = kNoGroundFallTimer;

        /// <summary>
        /// バディAアクションLv1ガイドの長さ最小
        /// </summary>
        public static readonly float kBuddyAActionGuideLengthMin = 3.5f;

        /// <summary>
        /// ギミックデコイの寿命
        /// </summary>
        public static readonly float kGimmickDecoyLifeTime = 30.0f;

        /// <summary>
        /// スタン状態時のダメージ倍率
        /// </summary>
        public static readonly float kStunDamageBuffRatio = 10.0f;

        /// <summary>
        /// 雑魚呪い爆発時に設定するパーセント
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<DataTableActor.ID, float> kDeadBombPercentDictionary = new System.Collections.Generic.Dictionary<DataTableActor.ID, float> {
            {DataTableActor.ID.ENEMY_ZAKO_0002_A_LV1, 0.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_A_LV2, 0.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_A_LV3, 1.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_B_LV1, 0.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_B_LV2, 0.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_B_LV3, 1.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_C_LV1, 0.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_C_LV2, 0.0f},
            {DataTableActor.ID.ENEMY_ZAKO_0002_C_LV3, 1.0f},
        };

        /// <summary>
        /// Summonの掛け声を再生するタイミングのデフォルト値
        /// </summary>
        public static readonly float kSummonStartTimeDefault = 0.25f;

        /// <summary>
        /// Summonの掛け声を再生するタイミング・てんぐの場合
        /// </summary>
        public static readonly float kSummonStartTimeTengu = 7.0f;

        /// <summary>
        /// Summonの掛け声を再生するタイミング・有機物の場合
        /// </summary>
        public static readonly float kSummonStartTimeOrga = 2.2f;
        /// <summary>
        /// プレイヤーとターゲットの基本距離
        /// </summary>
        public const float kCameraDefaultTargetDistance = 4.4f;
        /// <summary>
        /// 視点の基本の高さ位置
        /// </summary>
        public const float kCameraDefaultAtYOffset = 1.2f;

        /// <summary>
        /// プレイヤーとターゲットの基本距離に戻る補完の時間①
        /// </summary>
        public const float kCameraDistanceDefaultInterpolateDuration = 0.5f;
        /// <summary>
        /// ロックオンまたはロックオン解除時の遷移時間
        /// </summary>
        public const float kCameraLockOnTransitionDuration = 0.25f;

        /// <summary>
        /// 岩盤などの隙間からカメラを戻さす補完速度
        /// </summary>
        public const float kCameraRecoverFromCollisionSpeed = 10.0f;

        /// <summary>
        /// バディAアクション時のカメラの遷移時間
        /// </summary>
        public const float kCameraBuddyAActionTransitionDuration = 0.5f;
        /// <summary>
        /// バディBアクション時のカメラの遷移時間
        /// </summary>
        public const float kCameraBuddyBActionTransitionDuration = 0.2f;
        /// <summary>
        /// バディCアクション時のカメラの遷移時間
        /// </summary>
        public const float kCameraBuddyCActionTransitionDuration = 0.2f;

        /// <summary>
        /// 中ボス戦でプレイヤーが攻撃を仕掛けられるチケットの無料回数
        /// </summary>
        public const int MaxMidbossAttackTicketCount = 2;

        /// <summary>
        /// スペシャルスキル使用後のカメラアニメーションを定義
        /// </summary>
        public static readonly CameraControllerAnimPack[] kPostSpecialSkillCamaraAnimation = new[] {
            new CameraControllerAnimPack(0.000f,  0.00f, -3.814f, 1.330f, 0.55166f),
            new CameraControllerAnimPack(0.2666f, 0.00f, -3.814f, 1.32614f, 0.56872f),
            new CameraControllerAnimPack(0.900f,  0.00f, -0.844f, 1.22136f, 0.97946f),
            new CameraControllerAnimPack(1.100f,  0.00f, -0.473f, 1.21426f, 1.14220f),
        };

        /// <summary>
        /// ボス撃破時のカメラアニメーションを定義（A）
        /// </summary>
        public static readonly CameraControllerAnimPack[] kKillBossCamaraAnimationA = new[] {
            new CameraControllerAnimPack(0.00f, 210.0f, -15.996f, 1.030f, 1.08042f),
            new CameraControllerAnimPack(0.50f, 210.0f, -15.503f, 1.02658f, 1.91447f),
        };

        /// <summary>
        /// ボス撃破時のカメラアニメーションを定義（B）
        /// </summary>
        public static readonly CameraControllerAnimPack[] kKillBossCamaraAnimationB = new[] {
            new CameraControllerAnimPack(0.00f, 165.0f, -15.996f, 1.030f, 1.08042f),
            new CameraControllerAnimPack(0.50f, 165.0f, -15.503f, 1.02658f, 1.91447f),
        };
        /// <summary>
        /// キルカメラ用の共通処理、カメラアニメーション実行時間
        /// </summary>
        public static readonly float kKillBossCamaraTime = 0.5f;
        /// <summary>
        /// キルカメラ用の共通処理、TimeScale設定
        /// </summary>
        public static readonly float kKillBossCamaraTimeScale = 0.1f;

        /// <summary>
        /// バディBアクションの巻き取りギミックの速さ
        /// </summary>
        public static readonly float kBuddyBActionWindingGimmickSpeed = 2.0f;

        /// <summary>
        /// バディCアクションの回転速度
        /// </summary>
        public static readonly float kBuddyCActionRotationSpeed = 360.0f;

        /// <summary>
        /// バディCアクションの最小掴み距離
        /// </summary>
        public static readonly float kBuddyCActionMinimumGrabRange = 0.25f;

        /// <summary>
        /// フォトモードで、主人公とバディの距離を定める
        /// </summary>
        public static readonly float kPhotoModeDistance = 2.4f;

        /// <summary>
        /// ミッションクリア時に表示を遅らせる秒数
        /// </summary>
        public const float kMissionCompleteDelayDuration = 4.0f;

        /// <summary>
        /// バディキャラクターのBuddyIDをBuddyTypeに変換
        /// </summary>
        public static BuddyType BuddyIDToBuddyType(DataTableBuddy.ID _eBuddyID)
        {
            // Iyo gives A, Komimi gives C and Hagane gives B. These pairs are the exact inverse of
            // BuddyTypeToBuddyID, so changing one mapping means changing both.
            if (_eBuddyID == DataTableBuddy.ID.Iyo)
            {
                return BuddyType.A;
            }
            else if (_eBuddyID == DataTableBuddy.ID.Komimi)
            {
                return BuddyType.C;
            }
            else if (_eBuddyID == DataTableBuddy.ID.Hagane)
            {
                return BuddyType.B;
            }

            // Every other id is logged as an error and falls back to type A instead of throwing,
            // so after the log a bad id carries on with A's mapping.
            UnityEngine.Debug.LogError($"Unsupported _eBuddyID: {_eBuddyID}");
            return BuddyType.A;
        }

        /// <summary>
        /// バディキャラクターのBuddyTypeをBuddyIDに変換
        /// </summary>
        public static DataTableBuddy.ID BuddyTypeToBuddyID(BuddyType _eBuddyType)
        {
            // The switch has no default: A, B and C return directly, and any other value drops out
            // of the switch to the error log below.
            switch (_eBuddyType)
            {
                case BuddyType.A:
                    {
                        return DataTableBuddy.ID.Iyo;
                    }

                case BuddyType.B:
                    {
                        return DataTableBuddy.ID.Hagane;
                    }

                case BuddyType.C:
                    {
                        return DataTableBuddy.ID.Komimi;
                    }
            }

            // An unsupported type is logged and mapped to Iyo, matching the type A fallback in
            // BuddyIDToBuddyType.
            UnityEngine.Debug.LogError($"Unsupported _eBuddyType: {_eBuddyType}");
            return DataTableBuddy.ID.Iyo;
        }
    }

    /// <summary>
    /// Picks one dominant element from an attacker's three elemental attack values.
    /// </summary>
    public static class BattleOffenseParameterHelper
    {

        /// <summary>
        /// The order must match the attackPoints array built in ElementType: index 0 is fire, 1 is
        /// ice and 2 is electric.
        /// </summary>
        private static readonly DamageProcessing.ElementType[] kElementTypes =
        {
            DamageProcessing.ElementType.Fire,
            DamageProcessing.ElementType.Ice,
            DamageProcessing.ElementType.Electric
        };

        /// <summary>
        /// Returns the element with the largest positive attack value. For example, fire 5, ice 8,
        /// electric 3 gives Ice, and all three at 0 gives Normal.
        /// </summary>
        public static DamageProcessing.ElementType ElementType(IBattleOffenseParameter param)
        {
            float[] attackPoints = { param.attackFire, param.attackIce, param.attackElectric };

            // Because weight starts at 0, only values strictly above zero can win. index stays -1
            // when every value is zero or negative.
            float weight = 0.0f;
            int index = -1;

            for (int i = 0; i < attackPoints.Length; i++)
            {
                // The strict comparison keeps the first of equal maxima. For example, fire 6, ice
                // 6, electric 2 gives Fire, and a tie between ice and electric gives Ice.
                if (weight < attackPoints[i])
                {
                    index = i;
                    weight = attackPoints[i];
                }
            }

            // With no positive elemental value, the attack counts as non-elemental.
            if(index == -1)
            {
                return DamageProcessing.ElementType.Normal;
            }

            // index is 0, 1 or 2 here and selects from kElementTypes in the same order as
            // attackPoints.
            return kElementTypes[index];
        }
    }

    /// <summary>
    /// ミッションのレベルから、ギミック難易度パラメータを計算して受け取る
    /// </summary>
    struct GimmickDifficultyParameter
    {
        /// <summary>
        /// ギミックのレベル上限
        /// </summary>
        private const int kGimmickAttackLevelMax = 99;

        /// <summary>
        /// All seven fields are zero when the struct is created with its parameterless constructor.
        /// CalculateWeapon returns that all-zero form when the owner chain is incomplete.
        /// </summary>
        public float attack;
        public float hitPoint;
        public float attackPhysicsPoint;
        public float attackStunPoint;
        public float attackFirePoint;
        public float attackIcePoint;
        public float attackElectricPoint;

        /// <summary>
        /// データからパラメータを初期化する
        /// </summary>
        public GimmickDifficultyParameter(in DataTableGimmickDifficulty.DataPack a)
        {
            // Copies one table row field by field with no scaling. It is used when a layout forces
            // a level and when the difficulty chain has no higher row.
            this.attack = a.attack;
            this.hitPoint = a.hitPoint;
            this.attackPhysicsPoint = a.attackPhysicsPoint;
            this.attackStunPoint = a.attackStunPoint;
            this.attackFirePoint = a.attackFirePoint;
            this.attackIcePoint = a.attackIcePoint;
            this.attackElectricPoint = a.attackElectricPoint;
        }

        /// <summary>
        /// 2つのデータを補間してパラメータを初期化する
        /// </summary>
        public GimmickDifficultyParameter(in DataTableGimmickDifficulty.DataPack a, in DataTableGimmickDifficulty.DataPack b, float t)
        {
            // Mathf.Lerp clamps t to 0..1, so each field lies between the two rows' values. For
            // example, a.attack 10, b.attack 30 and t 0.25 give 15.
            this.attack = UnityEngine.Mathf.Lerp(a.attack, b.attack, t);
            this.hitPoint = UnityEngine.Mathf.Lerp(a.hitPoint, b.hitPoint, t);
            this.attackPhysicsPoint = UnityEngine.Mathf.Lerp(a.attackPhysicsPoint, b.attackPhysicsPoint, t);
            this.attackStunPoint = UnityEngine.Mathf.Lerp(a.attackStunPoint, b.attackStunPoint, t);
            this.attackFirePoint = UnityEngine.Mathf.Lerp(a.attackFirePoint, b.attackFirePoint, t);
            this.attackIcePoint = UnityEngine.Mathf.Lerp(a.attackIcePoint, b.attackIcePoint, t);
            this.attackElectricPoint = UnityEngine.Mathf.Lerp(a.attackElectricPoint, b.attackElectricPoint, t);
        }

        /// <summary>
        /// 攻撃力数値をデバッグ出力
        /// </summary>
        [System.Diagnostics.Conditional("APP_DEBUG")]
        public void Puts(string name)
        {
        }

        /// <summary>
        /// 所有者アクタの攻撃パラメータからパラメータを割り出します。
        /// </summary>
        public static GimmickDifficultyParameter CalculateWeapon(ActorCartridge.Actor actor)
        {
            // Created with the default constructor, so every value stays zero if any link in the
            // owner chain is missing.
            GimmickDifficultyParameter param = new GimmickDifficultyParameter();

            // The actor itself is read directly and must be non-null. Only the owner, the owner's
            // parameter and the offense parameter are checked, and a missing one returns the
            // all-zero result.
            if (actor.ownerActor == null)
            {
                return param;
            }

            if (actor.ownerActor.parameter == null)
            {
                return param;
            }

            if(actor.ownerActor.parameter.battleOffenseParameter == null)
            {
                return param;
            }

            var ownerPram = actor.ownerActor.parameter.battleOffenseParameter;

            // Copies the owner's offense values one to one, so the result mirrors the owner's
            // values at the moment of the call.
            param.attack = ownerPram.attack;
            // hitPoint has no counterpart in the offense parameter and is fixed at 10.
            param.hitPoint = 10f;
            param.attackPhysicsPoint = ownerPram.attackPhysics;
            param.attackStunPoint = ownerPram.attackStun;
            param.attackFirePoint = ownerPram.attackFire;
            param.attackIcePoint = ownerPram.attackIce;
            param.attackElectricPoint = ownerPram.attackElectric;

            return param;
        }

        /// <summary>
        /// ミッションのレベルから、ギミック難易度パラメータを計算して受け取る
        /// </summary>
        public static GimmickDifficultyParameter Calculate(ActorCartridge.Actor actor, bool hasLayout = true)
        {
            // Reads the mission base level and both tables through the shared cartridge instances,
            // so the game manager and data table instances must exist before this runs.
            int missionLevel = Rensaren.GameFrame.CartridgeBase<Core.GameManager>.Instance.MissionBaseLevel;
            var tableActor = Rensaren.GameFrame.CartridgeBase<Core.DataTable>.Instance.GetTable<DataTableActor>();
            var tableGimmick = Rensaren.GameFrame.CartridgeBase<Core.DataTable>.Instance.GetTable<DataTableGimmickDifficulty>();

            // アクタの難易度IDを取得
            DataTableGimmickDifficulty.ID levelID = (DataTableGimmickDifficulty.ID)tableActor.Data(actor.actorID).difficultyID;

            // 不明な場合はLevel1としておく
            if (levelID == DataTableGimmickDifficulty.ID.NONE)
            {
                // The walk below starts from this row, so an actor without its own difficulty id
                // follows the chain that begins at GIMMICK_DUMMY_Level1.
                levelID = DataTableGimmickDifficulty.ID.GIMMICK_DUMMY_Level1;
            }

            //Actorがギミック専用パラメータを参照
            if (actor.layoutParameter != null && hasLayout)
            {
                // The as-cast yields null for any other layout type, and the next line
                // dereferences the result. A non-null layoutParameter must therefore be a
                // LayoutParameterGimmick when hasLayout is true.
                LayoutParameterGimmick layoutParameter = actor.layoutParameter as LayoutParameterGimmick;

                // A forced level overrides both the mission level and the offset. That row's
                // values are returned unchanged, with no interpolation.
                if (layoutParameter.forceLevel != DataTableGimmickDifficulty.ID.NONE)
                {
                    var dataForceLevel = tableGimmick.Data(layoutParameter.forceLevel);
                    return new GimmickDifficultyParameter(dataForceLevel);
                }

                // The offset shifts the level used for the lookup. For example, base level 40 with
                // offset 5 looks up 45, and base 97 with offset 5 gives 102, which is clamped to
                // 99. Only the upper bound is applied. A negative offset can lower the level
                // without limit, and the walk then settles on the starting row because t clamps to
                // 0.
                missionLevel += layoutParameter.levelOffset;

                // 最高レベル以下にクランプ
                if (missionLevel >= kGimmickAttackLevelMax)
                {
                    missionLevel = kGimmickAttackLevelMax;
                }
            }

            {
                // Walks the nextLevelID chain upward from the starting row. It stops at the first
                // span whose upper row's levelNumeric is at or above the mission level, or at the
                // top row.
                while (levelID != DataTableGimmickDifficulty.ID.NONE)
                {
                    var currentData = tableGimmick.Data(levelID);

                    // A row whose nextLevelID is NONE is the top of the chain.
                    if (currentData.nextLevelID != (int)DataTableGimmickDifficulty.ID.NONE)
                    {
                        // nextLevelID is stored in the row as an int and is cast back to the
                        // table's ID enum for the lookup.
                        var nextData = tableGimmick.Data((DataTableGimmickDifficulty.ID)currentData.nextLevelID);

                        // 上位レベルの想定レベル範囲に収まっているなら、補間したパラメータを返します
                        if (missionLevel <= nextData.levelNumeric)
                        {
                            // t is the mission level's position between the two rows' levelNumeric
                            // values, so the two rows need different levelNumeric values. For
                            // example, current 10, next 20 and mission 15 give t = 5 / 10 = 0.5.
                            // Mission 8 gives -0.2, which is clamped to 0, so levels below the
                            // starting row use that row's values.
                            float t = UnityEngine.Mathf.Clamp01((
                                (float)(missionLevel - currentData.levelNumeric) / ((float)(nextData.levelNumeric - currentData.levelNumeric)))
                            );

                            // Every field is interpolated separately with the same t.
                            return new GimmickDifficultyParameter(currentData, nextData, t);
                        }
                        else
                        {
                            // 次のレベルを検査
                            levelID = (DataTableGimmickDifficulty.ID)currentData.nextLevelID;
                            // The mission level lies above this span, so the walk moves up one row
                            // and tests the next pair. For example, with rows at 10, 20 and 30,
                            // mission 25 skips the 10–20 span and interpolates between 20 and 30
                            // with t 0.5.
                            continue;
                        }
                    }
                    else
                    {
                        // 上位レベルが存在しなければ、そのレベルを返します
                        return new GimmickDifficultyParameter(currentData);
                    }
                }
            }

            //ここに到達した場合は、空のパラメータを返却します。
            return new GimmickDifficultyParameter();
        }
    }
}
