/*
 * Declares the difficulty-level base shared by the layout gimmick components, a bit set of target
 * groups, and many gimmick components that mostly carry serialized inspector settings. Most
 * subclasses add only a nested Data class, or nothing at all. Three keep state that changes at run
 * time: the message relay decrements its receive counters, the item box tracks whether it sent or
 * saw a take of its contents, and the switch counts down its ON and OFF sends. The item box and
 * the switch override WriteLayoutParameter to reset that state after the base write.
 */
using System;
using System.Collections.Generic;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.Core;
using UnityEngine;

namespace App
{
    /// <summary>
    /// ギミックのレイアウトパラメーター：ギミック難易度のレベル指定
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmick")]
    public class LayoutParameterGimmick : LayoutParameterBase
    {
        /// <summary>
        /// 強制するレベル（NONE ならミッションのレベル + levelOffset）
        /// </summary>
        [EnumHierachy] public DataTableGimmickDifficulty.ID forceLevel = DataTableGimmickDifficulty.ID.NONE;

        /// <summary>
        /// ミッションのレベルに足すレベル
        /// </summary>
        public int levelOffset = 0;
    }

    /// <summary>
    /// 当たる相手のグループ
    /// </summary>
    [Flags]
    public enum LayoutLayerGroupBit
    {
        /// <summary>
        /// One bit per group (1, 2, 4 and 8), so any set of groups fits in one value; all four
        /// together make 15.
        /// </summary>
        Player = 1 << 0,
        Buddy = 1 << 1,
        Enemy = 1 << 2,
        Gimmick = 1 << 3,
    }

    /// <summary>
    /// 当たる相手の設定
    /// </summary>
    [Serializable]
    public class LayoutTargetLayerGroupSetting
    {
        /// <summary>
        /// All default to true, so a new setting targets every group.
        /// </summary>
        public bool targetPlayer = true;
        public bool targetBuddy = true;
        public bool targetEnemy = true;
        public bool targetGimmick = true;

        /// <summary>
        /// ORs in one bit per enabled flag. Example: with targetPlayer and targetEnemy on and the
        /// others off, the result is 1 | 4 = 5; with all four off it is 0, meaning no group.
        /// </summary>
        public LayoutLayerGroupBit GetTargetLayerGroupBit()
        {
            LayoutLayerGroupBit bit = 0;
            if (targetPlayer) { bit |= LayoutLayerGroupBit.Player; }
            if (targetBuddy) { bit |= LayoutLayerGroupBit.Buddy; }
            if (targetEnemy) { bit |= LayoutLayerGroupBit.Enemy; }
            if (targetGimmick) { bit |= LayoutLayerGroupBit.Gimmick; }
            return bit;
        }
    }

    /// <summary>
    /// プレイヤーのスポーン（復活）位置
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterPlayerSpawn")]
    public class LayoutParameterPlayerSpawn : LayoutParameterBase
    {
        /// <summary>
        /// 復活位置の優先度（大きいほど先に進んだ位置、非負）
        /// </summary>
        [SerializeField] private int m_reviveValue = 0;

        /// <summary>
        /// Read-only view; only the inspector-serialized field sets the value.
        /// </summary>
        public int ReviveValue => m_reviveValue;
    }

    /// <summary>
    /// 境界：受信メッセージの位置 0 で子を隠し、それ以外で出す
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterBorder")]
    public class LayoutParameterBorder : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// チェックポイント
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickCheckPoint")]
    public class LayoutParameterGimmickCheckPoint : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// 目的地マーカー
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickMarker")]
    public class LayoutParameterGimmickMarker : LayoutParameterGimmick
    {
        [Serializable]
        public class Data
        {
            /// <summary>
            /// メッセージを受けてから出すまでの時間
            /// </summary>
            public float delayStartTime = 0.0f;
            /// <summary>
            /// 出してから消すまでの時間
            /// </summary>
            public float delayEndTime = 0.0f;
        }

        public Data data = new Data();
    }

    /// <summary>
    /// メッセージの中継：受信設定の回数を満たしたら送信設定のメッセージを送る
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickMessage")]
    public class LayoutParameterGimmickMessage : LayoutParameterGimmick
    {
        /// <summary>
        /// A struct, so reading an element of receiveMessageSettings gives a copy; any change must
        /// be written back into the list, as OnReciveMessageAt does.
        /// </summary>
        [Serializable]
        public struct ReceiveMessageSetting
        {
            [EnumHierachy] public DataTableMessage.ID receiveMessageID;
            /// <summary>
            /// あと何回受信するか（受信毎に減り、0 で満たす）
            /// </summary>
            public int receiveTimes;
        }

        /// <summary>
        /// Also a struct, but elementReceiveElementIds is a reference, so copies of one setting
        /// share the same list.
        /// </summary>
        [Serializable]
        public struct SendMessageSetting
        {
            [EnumHierachy] public DataTableMessage.ID sendMessageID;
            /// <summary>
            /// 満たす必要のある受信設定の位置
            /// </summary>
            public List<int> elementReceiveElementIds;
            /// <summary>
            /// 送信済み
            /// </summary>
            public bool isSendedMessage;
        }

        [Serializable]
        public class Data
        {
            /// <summary>
            /// Both lists start empty, so with nothing set in the inspector ReciveMessageCount is
            /// 0.
            /// </summary>
            public List<ReceiveMessageSetting> receiveMessageSettings = new List<ReceiveMessageSetting>();
            public List<SendMessageSetting> sendMessageSettings = new List<SendMessageSetting>();
        }

        public Data data = new Data();

        /// <summary>
        /// Both this and ReciveMessageIDAt read receiveMessageSettings, so an index valid for
        /// ReciveMessageIDAt indexes the same setting in OnReciveMessageAt.
        /// </summary>
        protected override int ReciveMessageCount => data.receiveMessageSettings.Count;

        protected override DataTableMessage.ID ReciveMessageIDAt(int index) => data.receiveMessageSettings[index].receiveMessageID;

        /// <summary>
        /// Counts down the remaining receives for one setting and stops at 0. Example: receiveTimes
        /// 2 becomes 1, then 0, and further calls leave it at 0; a setting that starts at 0 or
        /// below is never changed.
        /// </summary>
        protected override void OnReciveMessageAt(int index)
        {
            var setting = data.receiveMessageSettings[index];
            if (setting.receiveTimes > 0)
            {
                setting.receiveTimes--;
                // The decrement changed only the local copy; assigning it back to the list is what
                // makes it stick.
                data.receiveMessageSettings[index] = setting;
            }
        }
    }

    /// <summary>
    /// 宝箱
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickItemBox")]
    public class LayoutParameterGimmickItemBox : LayoutParameterGimmick
    {
        [Serializable]
        public class Data
        {
            /// <summary>
            /// ミッションの宝箱リストの位置（-1 は空）
            /// </summary>
            public int itemboxId = -1;
            /// <summary>
            /// 中身がお金のときの金額（ミッションが配置時に決める、0 ならアイテム）
            /// </summary>
            public int moneyNum = 0;
        }

        public Data data = new Data();

        /// <summary>
        /// Runtime flags, not serialized because they are private without SerializeField: whether
        /// this box sent the take message itself, and whether another placement took the same
        /// contents.
        /// </summary>
        private bool m_isGottenItem = false;
        private bool m_isSendGetItem = false;

        /// <summary>
        /// 同じ宝箱の中身を別の配置（同じ識別番号の宝箱）が取った
        /// </summary>
        public bool IsGottenItem => m_isGottenItem;

        /// <summary>
        /// 中身のアイテムを取る（中身がお金なら何もしない）
        /// </summary>
        public void SendGetItemMessage()
        {
            // Money contents send nothing and leave both flags unchanged.
            if (data.moneyNum > 0)
            {
                return;
            }

            // Set before sending, so a later InGame_ItemGetTBOX packet for this itemboxId is not
            // read by this box as another placement's take.
            m_isSendGetItem = true;
            // The packet carries itemboxId as its integer argument, which is what OnOtherMessage
            // compares against.
            CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_ItemGetTBOX, data.itemboxId));
        }

        /// <summary>
        /// Marks the contents as taken elsewhere when a take packet names this box's itemboxId and
        /// this box did not send one. Example: placements A and B both have itemboxId 3; after A
        /// calls SendGetItemMessage, B seeing the packet sets its IsGottenItem, while A's own
        /// IsGottenItem stays false.
        /// </summary>
        protected override void OnOtherMessage(in GameManagerMessage.Packet packet)
        {
            if (packet.id == DataTableMessage.ID.InGame_ItemGetTBOX && packet.argInt == data.itemboxId && !m_isSendGetItem)
            {
                m_isGottenItem = true;
            }
        }

        public override void WriteLayoutParameter(UnityEngine.Object srcObject)
        {
            base.WriteLayoutParameter(srcObject);
            // 取得の状態は書き込んだ配置から数え直す（プールから再利用されたとき）
            m_isGottenItem = false;
            m_isSendGetItem = false;
        }
    }

    /// <summary>
    /// 門：受信メッセージの位置 0 で B、1 で A の動作
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickGate")]
    public class LayoutParameterGimmickGate : LayoutParameterGimmick
    {
        [Serializable]
        public class Data
        {
            /// <summary>
            /// 最初は A の状態
            /// </summary>
            public bool isDefaultGateActionA = false;
        }

        public Data data = new Data();
    }

    /// <summary>
    /// 回復の壺
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickRecoveryJar")]
    public class LayoutParameterGimmickRecoveryJar : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// バディ B の鉤縄をかける所
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickGrabPoint")]
    public class LayoutParameterGimmickGrabPoint : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// 爆弾
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickBom")]
    public class LayoutParameterGimmickBom : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// 弾
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickBullet")]
    public class LayoutParameterGimmickBullet : LayoutParameterGimmick
    {
        /// <summary>
        /// Mirrors LayoutLayerGroupBit value for value, so a cast between the two keeps every bit.
        /// </summary>
        public enum LayerGroupBit
        {
            Player = LayoutLayerGroupBit.Player,
            Buddy = LayoutLayerGroupBit.Buddy,
            Enemy = LayoutLayerGroupBit.Enemy,
            Gimmick = LayoutLayerGroupBit.Gimmick,
        }

        [Serializable]
        public class BulletGimmickSetting : LayoutTargetLayerGroupSetting
        {
            /// <summary>
            /// Hides rather than overrides the base method: through a LayoutTargetLayerGroupSetting
            /// reference the base version runs and returns LayoutLayerGroupBit. The cast keeps
            /// combinations; for example, 5 stays 5, which is Player and Enemy.
            /// </summary>
            public new LayerGroupBit GetTargetLayerGroupBit() => (LayerGroupBit)base.GetTargetLayerGroupBit();
        }

        /// <summary>
        /// Created inline, so a new bullet targets all four groups until the inspector changes it.
        /// </summary>
        public BulletGimmickSetting bulletGimmickSetting = new BulletGimmickSetting();
    }

    /// <summary>
    /// 壊れる物：メッセージを受けると壊れ、壊れると送信メッセージを送る
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickBrokenObjects")]
    public class LayoutParameterGimmickBrokenObjects : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// 転がる玉の罠
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickTrapBall")]
    public class LayoutParameterGimmickTrapBall : LayoutParameterGimmick
    {
    }

    /// <summary>
    /// ダメージ床：中にいる間、間隔毎にプレイヤーの体力を割合で減らす（または状態異常）
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickTrapDamageArea")]
    public class LayoutParameterGimmickTrapDamageArea : LayoutParameterGimmick
    {
        public enum DamageType
        {
            Normal,
            Stun,
            Fire,
            Ice,
            Electric,
        }

        [Serializable]
        public class Data
        {
            public DamageType dmgType = DamageType.Normal;
            /// <summary>
            /// ダメージの間隔（秒）
            /// </summary>
            public float consumeIntervalTime = 1.0f;
            /// <summary>
            /// 間隔毎のダメージ（最大値に対する割合）
            /// </summary>
            public float intervalRecoveryRatio = 0.1f;
        }

        public Data data = new Data();
    }

    /// <summary>
    /// スイッチ：ON/OFF でメッセージを送る
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterSwitchGimmick")]
    public class LayoutParameterSwitchGimmick : LayoutParameterGimmick
    {
        /// <summary>
        /// The same mirror of LayoutLayerGroupBit as the bullet's, here for the switch's targets.
        /// </summary>
        public enum LayerGroupBit
        {
            Player = LayoutLayerGroupBit.Player,
            Buddy = LayoutLayerGroupBit.Buddy,
            Enemy = LayoutLayerGroupBit.Enemy,
            Gimmick = LayoutLayerGroupBit.Gimmick,
        }

        /// <summary>
        /// Adds the auto-off flag, the ON and OFF message IDs and the send limits to the shared
        /// target groups.
        /// </summary>
        [Serializable]
        public class SwitchGimmickSetting : LayoutTargetLayerGroupSetting
        {
            /// <summary>
            /// 離れると OFF に戻る
            /// </summary>
            public bool m_autoOffSwitch = false;
            /// <summary>
            /// Both message IDs default to NONE.
            /// </summary>
            [EnumHierachy] public DataTableMessage.ID m_ONSendMessageID = DataTableMessage.ID.NONE;
            [EnumHierachy] public DataTableMessage.ID m_OFFSendMessageID = DataTableMessage.ID.NONE;
            /// <summary>
            /// ON で送る回数（0 は無制限）
            /// </summary>
            public int m_ONSendMessageStopNum = 0;
            /// <summary>
            /// OFF で送る回数（0 は無制限）
            /// </summary>
            public int m_OFFSendMessageStopNum = 0;

            /// <summary>
            /// Hides the base method the same way the bullet setting does.
            /// </summary>
            public new LayerGroupBit GetTargetLayerGroupBit() => (LayerGroupBit)base.GetTargetLayerGroupBit();
        }

        public SwitchGimmickSetting switchGimmickSetting = new SwitchGimmickSetting();

        /// <summary>
        /// -1 means not loaded yet: the counters take their limits from switchGimmickSetting lazily
        /// on first read, so a limit changed before that read is picked up.
        /// </summary>
        private int m_ONSendMessageStopNum = -1;
        private int m_OFFSendMessageStopNum = -1;

        /// <summary>
        /// ON であと何回送るか
        /// </summary>
        public int ONSendMessageStopNum
        {
            // Example: with a setting of 3, the first read copies 3, and callers then set 2, 1, 0.
            // Any negative value set here makes the next read reload the setting.
            get { if (m_ONSendMessageStopNum < 0) { m_ONSendMessageStopNum = switchGimmickSetting.m_ONSendMessageStopNum; } return m_ONSendMessageStopNum; }
            set => m_ONSendMessageStopNum = value;
        }

        /// <summary>
        /// OFF であと何回送るか
        /// </summary>
        public int OFFSendMessageStopNum
        {
            // Same lazy load as ONSendMessageStopNum, for the OFF counter.
            get { if (m_OFFSendMessageStopNum < 0) { m_OFFSendMessageStopNum = switchGimmickSetting.m_OFFSendMessageStopNum; } return m_OFFSendMessageStopNum; }
            set => m_OFFSendMessageStopNum = value;
        }

        /// <summary>
        /// ON の回数を送り切った
        /// </summary>
        public bool isEndONSendMessage => switchGimmickSetting.m_ONSendMessageStopNum > 0 && ONSendMessageStopNum == 0;

        /// <summary>
        /// OFF の回数を送り切った
        /// </summary>
        public bool isEndOFFSendMessage => switchGimmickSetting.m_OFFSendMessageStopNum > 0 && OFFSendMessageStopNum == 0;

        /// <summary>
        /// どちらかを送り切った（スイッチはもう動かない）
        /// </summary>
        public bool isEndSendMessage => isEndONSendMessage || isEndOFFSendMessage;

        public override void WriteLayoutParameter(UnityEngine.Object srcObject)
        {
            base.WriteLayoutParameter(srcObject);
            // 回数は書き込んだ設定から数え直す
            m_ONSendMessageStopNum = -1;
            // Because a limit above 0 is reloaded as a nonzero counter, isEndONSendMessage and
            // isEndOFFSendMessage read false again after this reset until a counter reaches 0
            // anew.
            m_OFFSendMessageStopNum = -1;
        }
    }

    /// <summary>
    /// レバーのスイッチ
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickSwitchLever")]
    public class LayoutParameterGimmickSwitchLever : LayoutParameterSwitchGimmick
    {
    }

    /// <summary>
    /// 踏むスイッチ
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterGimmickSwitchPanel")]
    public class LayoutParameterGimmickSwitchPanel : LayoutParameterSwitchGimmick
    {
    }
}
