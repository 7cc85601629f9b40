/*
 * Defines the per-placement enemy settings edited on layout objects. They cover a difficulty
 * level, either forced or offset from the mission's, and a formation attack whose subclass carries
 * soldier-specific options. Summoning bosses or leaders also get conditions, wave tables, a
 * cooldown, a limit and boss form settings. The formation attack is stored with SerializeReference
 * so a bow, spear or sword variant keeps its type. Each variant's copy constructor takes the
 * shared fields from any source but its own fields only from a matching one, and the typed
 * accessors return null for a different variant.
 */
using System;
using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;

namespace App
{
    /// <summary>
    /// 敵のレイアウトパラメーター：敵難易度のレベル指定と、隊列攻撃（配置された雑魚の攻め方）
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterEnemy")]
    public class LayoutParameterEnemy : LayoutParameterBase
    {
        /// <summary>
        /// 隊列攻撃の設定（種類毎の設定は派生クラス、AI が最初に自分の種類に作り直す）
        /// </summary>
        [Serializable]
        public class FormationAttack
        {
            /// <summary>
            /// 動き方
            /// </summary>
            public enum MovementPattern
            {
                /// <summary>
                /// すぐに隊列攻撃する
                /// </summary>
                Normal,
                /// <summary>
                /// 相手が startRange に入るまで待ってから隊列攻撃する
                /// </summary>
                UntilApproaching,
                /// <summary>
                /// 隊列攻撃せずにすぐ AI で動く
                /// </summary>
                ImmedidateToAI,
            }

            /// <summary>
            /// 脅威レベル（脅威レベルパラメーターテーブルの列）
            /// </summary>
            public enum ThreatLevel
            {
                /// <summary>
                /// Unity stores enums by numeric value, so Lv1 is saved as 0. Inserting or
                /// reordering members changes what saved layouts mean.
                /// </summary>
                Lv1,
                Lv2,
                Lv3,
                Lv4,
                Lv5,
            }

            /// <summary>
            /// These defaults are what a new component, or a copy made from a null source, ends up
            /// with.
            /// </summary>
            public MovementPattern movementPattern = MovementPattern.Normal;
            public ThreatLevel threatLevel = ThreatLevel.Lv1;
            /// <summary>
            /// 攻撃を始める相手との距離
            /// </summary>
            public float startRange = 0.0f;
            /// <summary>
            /// 攻撃を始めるまでの時間
            /// </summary>
            public float delayTime = 0.0f;
            /// <summary>
            /// 攻撃の回数
            /// </summary>
            public int numAttacks = 1;

            public FormationAttack()
            {
            }

            /// <summary>
            /// 共通の設定を引き継いで作る
            /// </summary>
            public FormationAttack(FormationAttack src)
            {
                // A null source leaves every field at its default instead of throwing.
                if (src == null)
                {
                    return;
                }

                // Copies only the shared fields; each subclass constructor adds its own.
                movementPattern = src.movementPattern;
                threatLevel = src.threatLevel;
                startRange = src.startRange;
                delayTime = src.delayTime;
                numAttacks = src.numAttacks;
            }
        }

        /// <summary>
        /// 弓兵の隊列攻撃
        /// </summary>
        [Serializable]
        public class FormationAttackBow : FormationAttack
        {
            public enum ShootPattern
            {
                /// <summary>
                /// 相手を狙う
                /// </summary>
                Target,
                /// <summary>
                /// 前方 ShootRange の所を狙う
                /// </summary>
                RangeOfForward,
                /// <summary>
                /// 斜めに撃つ
                /// </summary>
                Diagonal,
            }

            public ShootPattern Pattern = ShootPattern.Target;
            public float ShootRange = 10.0f;

            public FormationAttackBow() { }
            /// <summary>
            /// Shared fields always come from src, but Pattern and ShootRange are copied only from
            /// another bow setting. Converting a spear setting therefore keeps the shared values
            /// and resets these to Target and 10.
            /// </summary>
            public FormationAttackBow(FormationAttack src) : base(src)
            {
                if (src is FormationAttackBow bow)
                {
                    Pattern = bow.Pattern;
                    ShootRange = bow.ShootRange;
                }
            }
        }

        /// <summary>
        /// 槍兵の隊列攻撃
        /// </summary>
        [Serializable]
        public class FormationAttackSpear : FormationAttack
        {
            /// <summary>
            /// 突進の仕方（槍兵の突進パターンの並び）
            /// </summary>
            public enum RushPattern
            {
                GoPlayer,
                Tracking,
                GoStraight,
                WhileTurning,
            }

            public RushPattern Pattern = RushPattern.GoPlayer;
            /// <summary>
            /// 向きを変える速さ（度/秒）
            /// </summary>
            public float DegreePerSec = 180.0f;
            /// <summary>
            /// 追いかけるのをやめる距離
            /// </summary>
            public float TrackingRange = 2.0f;

            public FormationAttackSpear() { }
            /// <summary>
            /// Same rule as the bow: spear fields carry over only from a spear source. Otherwise
            /// the defaults GoPlayer, 180 and 2 apply.
            /// </summary>
            public FormationAttackSpear(FormationAttack src) : base(src)
            {
                if (src is FormationAttackSpear spear)
                {
                    Pattern = spear.Pattern;
                    DegreePerSec = spear.DegreePerSec;
                    TrackingRange = spear.TrackingRange;
                }
            }
        }

        /// <summary>
        /// 剣士の隊列攻撃
        /// </summary>
        [Serializable]
        public class FormationAttackSword : FormationAttack
        {
            public FormationAttackSword() { }
            /// <summary>
            /// Adds no fields, so converting to a sword setting keeps only the shared values.
            /// </summary>
            public FormationAttackSword(FormationAttack src) : base(src) { }
        }

        /// <summary>
        /// 強制するレベル（NONE ならミッションのレベル + levelOffset）
        /// </summary>
        [EnumHierachy] public DataTableEnemyDifficulty.ID forceLevel = DataTableEnemyDifficulty.ID.NONE;

        /// <summary>
        /// ミッションのレベルに足すレベル
        /// </summary>
        public int levelOffset = 0;

        /// <summary>
        /// 隊列攻撃
        /// </summary>
        [SerializeReference] public FormationAttack formationAttack = new FormationAttack();

        /// <summary>
        /// Uses an as cast, so it is null when formationAttack holds another variant or is null,
        /// and callers must check before use.
        /// </summary>
        public FormationAttackBow formationAttackBow => formationAttack as FormationAttackBow;
        public FormationAttackSpear formationAttackSpear => formationAttack as FormationAttackSpear;
        public FormationAttackSword formationAttackSword => formationAttack as FormationAttackSword;
    }

    /// <summary>
    /// 召喚する敵（ボス・隊長）のレイアウトパラメーター：召喚の条件と召喚するウェーブ
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterEnemySummon")]
    public class LayoutParameterEnemySummon : LayoutParameterEnemy
    {
        /// <summary>
        /// 召喚するウェーブ
        /// </summary>
        [Serializable]
        public class SummonWaveIndex
        {
            /// <summary>
            /// ポジショニングのグループのウェーブ番号
            /// </summary>
            public int waveNo = 0;
            /// <summary>
            /// そのウェーブ（確認用）
            /// </summary>
            public MissionActorWave wave = null;
        }

        /// <summary>
        /// n 回目の召喚の設定（回数がテーブル数を超えたら最初から繰り返す）
        /// </summary>
        [Serializable]
        public class SummonWaveTable
        {
            /// <summary>
            /// この中からランダムで 1 つ召喚する
            /// </summary>
            public List<SummonWaveIndex> waveIndex = new List<SummonWaveIndex>();
            /// <summary>
            /// 召喚を決めてから召喚するまでの時間
            /// </summary>
            public float delayTime = 0.0f;
        }

        /// <summary>
        /// 召喚の条件
        /// </summary>
        public List<SummonCondition> conditionTable = new List<SummonCondition>();

        /// <summary>
        /// 召喚のテーブル
        /// </summary>
        public List<SummonWaveTable> summonWaveTable = new List<SummonWaveTable>();

        /// <summary>
        /// 召喚してから次に召喚できるまでの時間
        /// </summary>
        public float coolTime = 10.0f;

        /// <summary>
        /// 召喚できる回数
        /// </summary>
        public int limitSummon = 1;

        /// <summary>
        /// ボスの設定
        /// </summary>
        public EnemyBossParameter bossParameter = new EnemyBossParameter();
    }

    /// <summary>
    /// 召喚の条件
    /// </summary>
    [Serializable]
    public class SummonCondition
    {
        /// <summary>
        /// Stored by numeric value, in order hitpoint 0, zako 1, zakoratio 2.
        /// </summary>
        public enum CONDITION_TYPE
        {
            /// <summary>
            /// 体力が value % 以下
            /// </summary>
            hitpoint,
            /// <summary>
            /// 生き残っている部下が value 体以下
            /// </summary>
            zako,
            /// <summary>
            /// 生き残っている部下が value % 以下
            /// </summary>
            zakoratio,
        }

        public CONDITION_TYPE type = CONDITION_TYPE.hitpoint;
        /// <summary>
        /// One field serves all condition types, so its unit depends on type: 50 means 50% for
        /// hitpoint but 50 survivors for zako.
        /// </summary>
        public float value = 0.0f;

        /// <summary>
        /// 成立済み（体力の条件は一度だけ）
        /// </summary>
        [NonSerialized] public bool isChecked = false;
    }

    /// <summary>
    /// ボスの設定
    /// </summary>
    [Serializable]
    public class EnemyBossParameter
    {
        /// <summary>
        /// 始める形態（行動レベル）
        /// </summary>
        public int formLevel = 0;
        /// <summary>
        /// 形態を変える体力の割合
        /// </summary>
        public float hpRatio = 0.5f;
    }
}
