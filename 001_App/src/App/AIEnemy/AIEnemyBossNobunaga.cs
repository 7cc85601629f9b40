/*
 * Boss AI that, on initialization, swaps in its own Wait and Attack04 think modes; while waiting
 * it watches for an idle shift and, when a summon is allowed, moves to Attack04.
 */
using App.AICore;
using System;
using UnityEngine;

namespace App.AIEnemy
{
    [System.Serializable]
    public class AIEnemyBossNobunaga : AIEnemyBossBase
    {

        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);

            /***** Thinkモード設定 *****/
            if (fromPool == false)
            {
                // Skipped when fromPool is true, so these overrides are installed only on a
                // non-pooled initialization.
                OverrideThinkMode(ThinkMode.Wait, new ThinkWait());
                OverrideThinkMode(ThinkMode.Attack04, new ThinkAttack04Summon());
            }
        }

        protected class ThinkWait : ThinkBase<AIEnemyBossNobunaga>
        {
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {

            }

            public override void OnExit()
            {

            }

            public override void OnUpdate(float deltaTime)
            {

                // Each update exits here until isIdleShift is set.
                if (ai.isIdleShift == false) { return; }


                if (ai.checkEnableSummon() == true)
                {
                    // The summon flag is cleared before requesting Attack04, and the method
                    // returns.
                    ai.clearSummonFlag();
                    ai.RequestThinkMode(ThinkMode.Attack04, null);
                    return;
                }
            }
        }
    }
}
