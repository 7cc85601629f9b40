/*
 * Base for an AI think routine that holds its own local state machine, starting at kNoneState and
 * stepped by integer index from subclasses. The hosting AI calls InternalEntry, InternalUpdate and
 * InternalExit, while subclasses supply OnEntry, OnUpdate and OnExit.
 */
using System;
using UnityEngine;
using Rensaren.Core;
using Rensaren.GameFrame;
using Cysharp.Threading.Tasks;
using App.ActorCartridge;
using UniRx;
using UnityEngine.Profiling;

namespace App.AICore
{
    public abstract class ThinkBase<TAICLass> : App.AICore.IThinkBase where TAICLass : AIBase
    {
        public const int kNoneState = -1;
        StateMachine m_localState = new StateMachine(kNoneState);

        public TAICLass ai { get; private set; }

        public int localStateActive { get { return m_localState.activeState; } }
        public float localStateTime { get { return m_localState.stateTime; } }
        /// <summary>
        /// True only while the state time is exactly zero.
        /// </summary>
        public bool isLocalStateFirst { get { return m_localState.stateTime == 0f; } }

        public void RequestLocalState(int state) { m_localState.Request(state); }
        public void RequestNextLocalState() { m_localState.Request(m_localState.activeState + 1); }

        /// <summary>
        /// The 'as' cast leaves ai null when the passed object is not a TAICLass. The machine is
        /// then reinitialized and state 0 requested, so every entry restarts the local sequence at
        /// 0.
        /// </summary>
        public void InternalEntry(IAIBase ai)
        {
            this.ai = ai as TAICLass;

            m_localState.ReInitialize();
            m_localState.Request(0);
        }
        public abstract void OnEntry(Action<IThinkBase> entryCallback);

        public void InternalExit()
        {

        }
        public abstract void OnExit();

        public void InternalUpdate(float deltaTime)
        {
            m_localState.Update(deltaTime);
        }
        public abstract void OnUpdate(float deltaTime);
    }
}
