/*
 * Creates the Steam platform manager on entry and reports ready only once that manager says its
 * setup is done. Entry starts SetUpTask without awaiting it. The task checks IsSetUp, yielding to
 * the Update loop between checks.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;

namespace App.Core
{
    public sealed class PlatformSpecificGF : CartridgeBase<PlatformSpecificGF> 
    {
        private SteamManager m_steamManager = null;
        
        public override void Entry(GameFrame _gameFrame)
        {
            SetUpTask(_gameFrame, GameFrame.appCoreCancelToken).Forget();
        }

        private async UniTaskVoid SetUpTask(GameFrame _gameFrame, CancellationToken _ctoken)
        {
            PlatformSpecificManager manager = m_steamManager = PlatformSpecificManager.FactoryCreate<SteamManager>(_gameFrame);
            while (!manager.IsSetUp)
            {
                await UniTask.DelayFrame(0, PlayerLoopTiming.Update);
            }
            
            SetReady();
        }

        public override void Remove()
        {
        }

        public SteamManager SteamManager => m_steamManager;
        /// <summary>
        /// Returns the same object as SteamManager, typed as the general platform manager.
        /// </summary>
        public PlatformSpecificManager GenericManager => m_steamManager;
        public static bool IsDLCEntitlementStateKnown
        {
            get
            {
                // Before an instance exists, this reports false without touching Instance.
                if (!isInstancing)
                {
                    return false;
                }
                return Instance.GenericManager.IsDLCEntitlementStateKnown;
            }
        }
    }
}
