/*
 * Delivers enum-tagged packets through one UniRx Subject. Sender and Reciver hand out that same
 * object, so each OnNext on the sender reaches every current subscriber. argObject carries an
 * untyped payload and is null by default.
 */
using UnityEngine;
using UniRx;
using System;

namespace Rensaren.Core
{
    public class Message<TMessageID> where TMessageID : Enum
    {
        public struct Packet
        {
            public TMessageID	id;
            public object		argObject;

            public Packet(TMessageID _id, object argObject = null)
            {
                id					= _id;
                this.argObject		= argObject;
            }
        }

        public IObservable<Packet>	Reciver()
        {
            return m_subject;
        }

        public IObserver<Packet>	Sender()
        {
            return m_subject;
        }

        private Subject<Packet>		m_subject = new Subject<Packet>();
    }


}
