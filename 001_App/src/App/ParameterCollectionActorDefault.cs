/*
 * Keeps an actor's HP as two RatioParameter values. Its IActorParameter methods are explicit
 * implementations, reachable only through that interface. Initialize stores the actor, seeds hp
 * from the row's hp and sets hpMax to 1.0. ReStartInitialize calls Full on hp, and Update does
 * nothing.
 */
using System;
using UnityEngine;

namespace App
{
    /// <summary>
    /// アクタのデフォルトパラメーター
    /// </summary>
    [Serializable]
    public class ParameterCollectionActorDefault : IActorParameter
    {
        void IActorParameter.Initialize(ActorCartridge.Actor actor, in DataTableActorParameter.DataPack data)
        {
            this.actor = actor;

            hp.Initialize(data.hp);
            hpMax.Initialize(1.0f);
        }

        void IActorParameter.ReStartInitialize()
        {
            hp.Full();
        }

        void IActorParameter.Update(float deltaTime)
        {
        }

        public RatioParameter hp
        {
            get
            {
                return this.m_hp;
            }
        }

        public RatioParameter hpMax
        {
            get
            {
                return this.m_hpMax;
            }
        }

        private ActorCartridge.Actor actor { get; set; }

        [SerializeField]
        private RatioParameter m_hp = new RatioParameter();

        [SerializeField]
        private RatioParameter m_hpMax = new RatioParameter();
    }
}
