/*
 * Fallback setup that gives an actor no weapon: SetupTask only waits for the game frame to be all
 * ready, and the update and removal methods do nothing.
 */
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.Setup
{
    public class ActorSetupDefault : IActorSetup
    {
        #region Properties

        /// <summary>
        /// Never set here, so it stays false even while SetupTask waits.
        /// </summary>
        public bool isBusy { get; set; }
        public bool visibleWeapon { get; set; } = true;

        #endregion

        #region Private Methods

        public async UniTask SetupTask(Actor actor)
        {
            await UniTask.WaitUntil(()=>GameFrame.IsAllReady());
        }

        void IActorSetup.Update(float deltaTime)
        {
            
        }

        public void RemoveFromDramaActor( Actor actor )
        {
            
        }

        public void ClearEquip( Actor actor )
        {
            
        }

        #endregion
    }
}
