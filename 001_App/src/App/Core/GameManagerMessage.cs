/*
 * Passes game-progress messages to subscribers through a UniRx Subject: Send pushes a Packet, and
 * every current subscriber of the observable from Reciver receives it. A Packet carries a message
 * ID plus optional int, vector and two untyped reference arguments.
 */
using System;
using UnityEngine;
using Rensaren.GameFrame;
using UniRx;

namespace App.Core
{
    /// <summary>
    /// ゲーム進行のメッセンジャー 非同期でやってきます
    /// </summary>
    public class GameManagerMessage
    {
        public struct Packet
        {
            public DataTableMessage.ID id;

            public int argInt;
            public Vector3 argVector3;
            public object argReference0;
            public object argReference1;

            /// <summary>
            /// 戦闘終了 ウェーブクリア
            /// </summary>
            /// <param name="id"></param>
            public Packet(DataTableMessage.ID id, int argInt = 0)
            {
                // The short form defaults the vector to zero and both references to null.
                this.id = id;

                this.argInt = argInt;
                this.argVector3 = Vector3.zero;
                this.argReference0 = null;
                this.argReference1 = null;
            }
            public Packet(DataTableMessage.ID id, int argInt, Vector3 argVector3, object argReference0 = null, object argReference1 = null)
            {
                this.id = id;

                this.argInt = argInt;
                this.argVector3 = argVector3;
                this.argReference0 = argReference0;
                this.argReference1 = argReference1;
            }

        }
        /// <summary>
        /// A Subject delivers synchronously to the subscribers present at Send time; packets sent
        /// before someone subscribes are not replayed to them.
        /// </summary>
        private readonly Subject<Packet> m_subject = new Subject<Packet>();

        public void Send(Packet packet)
        {
            m_subject.OnNext(packet);
        }
        public IObservable<Packet> Reciver()
        {
            return m_subject;
        }
    }
}
