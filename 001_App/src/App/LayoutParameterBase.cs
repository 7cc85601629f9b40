/*
 * Connects a placed layout object to the game-wide message stream of GameManager.
 * WriteLayoutParameter first copies the serialized guid and message IDs from the layout position's
 * own parameter. One of the three StartRecive calls then subscribes to GameManager.Reciver() with
 * a filter of its own. The component holds at most one subscription at a time in m_reciver, tied
 * to an actor's lifetime through m_reciverActor, and InnerRemoveMessageReciver is the single place
 * that ends it. Sending goes the other way through GameManager.Send, and derived classes narrow or
 * extend reception through the protected virtual hooks.
 */
using System;
using System.Collections.Generic;
using App.ActorCartridge;
using App.Core;
using Rensaren.Core;
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;

namespace App
{
    /// <summary>
    /// レイアウトパラメーター
    /// レイアウトの配置位置とアクターのプレハブに同じ種類で付き、配置時に位置の値がアクターへ書き込まれる（WriteLayoutParameter）。
    /// ミッションのメッセージ（GameManager のメッセージ）を受けてアクターのブレインに知らせ、ブレインの求めでメッセージを送る。
    /// </summary>
    [AddComponentMenu("App/Layout/LayoutParameterBase")]
    public class LayoutParameterBase : GameFrameBehaviour, ILayoutParameter
    {
        #region serialize
        /// <summary>
        /// 配置物の識別番号（同じ番号の配置物は GUID メッセージでつながる）
        /// </summary>
        [SerializeField] private int m_guid = 0;

        /// <summary>
        /// 受信するメッセージ
        /// </summary>
        [EnumHierachy, SerializeField] private DataTableMessage.ID m_reciveMessageID = DataTableMessage.ID.NONE;

        /// <summary>
        /// 複数受信するメッセージ（StartReciveMessages では受信した位置を知らせる）
        /// </summary>
        [SerializeField] private List<DataTableMessage.ID> m_reciveMessageIDs = new List<DataTableMessage.ID>();

        /// <summary>
        /// 送信するメッセージ
        /// </summary>
        [EnumHierachy, SerializeField] private DataTableMessage.ID m_sendMessageID = DataTableMessage.ID.NONE;
        #endregion

        /// <summary>
        /// 受信の購読（アクターが消えたら解除）
        /// </summary>
        private IDisposable m_reciver = null;
        /// <summary>
        /// Callback handed to StartReciveMessage. It runs at most once: only when a live
        /// subscription is disposed, and it is cleared before it runs.
        /// </summary>
        private Action m_onRemoveReciver = null;
        /// <summary>
        /// The actor whose onRemoveActor event this component is hooked to, kept so that the
        /// handler can be unhooked again.
        /// </summary>
        private Actor m_reciverActor = null;

        public int guid => m_guid;
        public DataTableMessage.ID reciveMessageID => m_reciveMessageID;
        public List<DataTableMessage.ID> reciveMessageIDs => m_reciveMessageIDs;
        public DataTableMessage.ID sendMessageID => m_sendMessageID;

        /// <summary>
        /// 配置位置のパラメーターをこのパラメーターに書き込む（シリアライズされる値をすべて上書き）
        /// </summary>
        public virtual void WriteLayoutParameter(UnityEngine.Object srcObject)
        {
            // A null source gives nothing to copy, and copying this object onto itself would
            // change nothing, so both return at once.
            if (srcObject == null || srcObject == this)
            {
                return;
            }

            // JsonUtility round-trips the source's serialized fields by name. Fields the source's
            // JSON lacks keep their values. The subscription fields are not serialized, so a
            // running reception is left as it is.
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(srcObject), this);
        }

        #region 受信

        /// <summary>
        /// 受信するメッセージが届いたら reciver を呼ぶ
        /// </summary>
        /// <param name="actor">受信するアクター（消えたら受信をやめる）</param>
        /// <param name="reciver">受信時の処理</param>
        /// <param name="isOnce">一度受信したら受信をやめる</param>
        /// <param name="onRemove">受信をやめたときの処理</param>
        public void StartReciveMessage(Actor actor, Action reciver, bool isOnce = false, Action onRemove = null)
        {
            // Every packet from GameManager reaches this lambda, and the filtering happens inside
            // it. A packet passes only if it matches the single m_reciveMessageID and the derived
            // IsReciveTarget accepts it.
            StartReciver(actor, onRemove, packet =>
            {
                if (packet.id != m_reciveMessageID || !IsReciveTarget(packet))
                {
                    return;
                }

                // The subscription is dropped before reciver runs, so any onRemove runs first. If
                // reciver starts a new reception, that new subscription is not torn down
                // afterwards.
                if (isOnce)
                {
                    InnerRemoveMessageReciver(actor, false);
                }

                reciver?.Invoke();
            });
        }

        /// <summary>
        /// 複数の受信メッセージのどれかが届いたら、その位置で reciver を呼ぶ
        /// </summary>
        public void StartReciveMessages(Actor actor, Action<int> reciver)
        {
            // No ID check is made up front. A list with repeats, such as [A, B, A], calls back
            // twice for one packet A: OnReciveMessageAt(0) and reciver(0), then
            // OnReciveMessageAt(2) and reciver(2).
            StartReciver(actor, null, packet =>
            {
                if (!IsReciveTarget(packet))
                {
                    return;
                }

                // The count is read once per packet through the virtual ReciveMessageCount, so a
                // derived class may supply another list. ReciveMessageIDAt must then accept every
                // index from 0 to count-1.
                for (int i = 0, count = ReciveMessageCount; i < count; i++)
                {
                    if (ReciveMessageIDAt(i) == packet.id)
                    {
                        OnReciveMessageAt(i);
                        reciver?.Invoke(i);
                    }
                }
            });
        }

        /// <summary>
        /// 同じ識別番号の配置物からの GUID メッセージだけを受信する
        /// </summary>
        public void StartGuidOnlyReciveMessage(Actor actor, Action reciver)
        {
            StartReciver(actor, null, packet =>
            {
                // Only Mission_GimmickUsed packets whose argInt equals this m_guid count. A
                // GimmickUsed packet with another guid goes to OnOtherMessage like any other
                // packet. IsReciveTarget is not consulted on this path.
                if (packet.id == DataTableMessage.ID.Mission_GimmickUsed && packet.argInt == m_guid)
                {
                    reciver?.Invoke();
                }
                else
                {
                    OnOtherMessage(packet);
                }
            });
        }

        /// <summary>
        /// 受信をやめる
        /// </summary>
        public void InnerRemoveMessageReciver(Actor actor, bool isSystemRemove)
        {
            // The actor is unhooked first, so its later removal cannot call back into a reception
            // that has already ended. When nothing is running, the method does nothing.
            if (m_reciverActor != null)
            {
                m_reciverActor.onRemoveActor -= OnRemoveReciverActor;
                m_reciverActor = null;
            }

            if (m_reciver != null)
            {
                m_reciver.Dispose();
                m_reciver = null;

                // The field is taken and cleared before the callback runs. An onRemove that starts
                // a new reception therefore keeps its own callback instead of having it wiped.
                var onRemove = m_onRemoveReciver;
                m_onRemoveReciver = null;
                onRemove?.Invoke();
            }
        }

        /// <summary>
        /// Shared by all three receive modes. Starting any of them ends the previous subscription
        /// and runs that subscription's onRemove, so two receptions never overlap on one component.
        /// </summary>
        private void StartReciver(Actor actor, Action onRemove, Action<GameManagerMessage.Packet> onPacket)
        {
            // 受信し直すときは前の受信をやめる（プールから再利用されたとき）
            InnerRemoveMessageReciver(actor, true);

            // These fields are set only after the old reception has been removed. In the other
            // order, the new onRemove would be called at once.
            m_onRemoveReciver = onRemove;
            m_reciverActor = actor;
            // With a null actor nothing is hooked, and the subscription lasts until
            // InnerRemoveMessageReciver is called directly.
            if (actor != null)
            {
                actor.onRemoveActor += OnRemoveReciverActor;
            }

            // GameManager broadcasts every sent packet to all subscribers, so this component sees
            // traffic from every sender and relies on onPacket to filter it.
            m_reciver = CartridgeBase<GameManager>.Instance.Reciver().Subscribe(packet => onPacket(packet));
        }

        private void OnRemoveReciverActor(Actor actor, bool isSystemRemove)
        {
            InnerRemoveMessageReciver(actor, isSystemRemove);
        }

        /// <summary>
        /// 受信するパケットか（派生で絞り込む）
        /// </summary>
        protected virtual bool IsReciveTarget(in GameManagerMessage.Packet packet)
        {
            // The base accepts every packet.
            return true;
        }

        /// <summary>
        /// StartReciveMessages で受信するメッセージの数
        /// </summary>
        protected virtual int ReciveMessageCount => m_reciveMessageIDs.Count;

        /// <summary>
        /// StartReciveMessages で受信するメッセージ
        /// </summary>
        protected virtual DataTableMessage.ID ReciveMessageIDAt(int index) => m_reciveMessageIDs[index];

        /// <summary>
        /// StartReciveMessages でメッセージを受信した（reciver の前に呼ばれる）
        /// </summary>
        protected virtual void OnReciveMessageAt(int index) { }

        /// <summary>
        /// GUID 受信中に届いた GUID 以外のメッセージ
        /// </summary>
        protected virtual void OnOtherMessage(in GameManagerMessage.Packet packet) { }

        #endregion

        #region 送信

        /// <summary>
        /// 送信メッセージを送る
        /// </summary>
        public void SendMessage()
        {
            // Because the field defaults to NONE, this sends nothing unless a message ID has been
            // set.
            SendMessage(m_sendMessageID);
        }

        /// <summary>
        /// メッセージを送る（NONE は送らない）
        /// </summary>
        public void SendMessage(DataTableMessage.ID messageID)
        {
            // NONE stands for no message configured, so the default sends nothing.
            if (messageID == DataTableMessage.ID.NONE)
            {
                return;
            }

            CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(messageID));
        }

        /// <summary>
        /// 使ったことを同じ識別番号の配置物に知らせる（ミッションはリスポーン時に送り直す）
        /// </summary>
        public void SendGUIDMessage()
        {
            // argInt carries m_guid and reaches every StartGuidOnlyReciveMessage subscriber with
            // the same guid, this component included. No NONE-style check is made here, so a guid
            // of 0 is sent as it is.
            CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.Mission_GimmickUsed, m_guid));
        }

        /// <summary>
        /// 送信メッセージを変える
        /// </summary>
        public void ChangeSendMessageId(DataTableMessage.ID messageID)
        {
            // This only changes what the parameterless SendMessage sends. A later
            // WriteLayoutParameter overwrites it with the source's value.
            m_sendMessageID = messageID;
        }

        #endregion
    }
}
