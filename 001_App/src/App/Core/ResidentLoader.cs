/*
 * Requests the resident sound-effect sheets once boot finishes. Entry starts an unawaited task
 * that waits for the minimal boot load and for the DataTable, SoundPlayerGF and WorldObjects
 * instances. It then asks SoundPlayerGF for five SE sheets and marks itself ready.
 */
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using System.Threading;

namespace App.Core {
    public class ResidentLoader : CartridgeBase<ResidentLoader> {
        public override void Entry(GameFrame gameFrame) {
            AsyncLoadSetting( GameFrame.appCoreCancelToken ).Forget();
        }
        public override void Remove() {
        }

        private async UniTaskVoid AsyncLoadSetting(CancellationToken ctoken) {
            await UniTask.WaitUntil( () => PersistentUIControllerGF.IsBootMinimalLoadComplete, PlayerLoopTiming.LastUpdate );
            await UniTask.WaitUntil( () => CartridgeBase<DataTable>.isInstancing && CartridgeBase<SoundPlayerGF>.isInstancing && CartridgeBase<WorldObjects>.isInstancing, PlayerLoopTiming.LastUpdate );

            CartridgeBase<SoundPlayerGF>.Instance.RequestLoadSESheets( new DataTableSESheet.ID[] {
                DataTableSESheet.ID.SE_SYSTEMUI,
                DataTableSESheet.ID.SE_BATTLE,
                DataTableSESheet.ID.SE_ENV,
                DataTableSESheet.ID.VOICE,
                DataTableSESheet.ID.VCE_UI,
            } );
            
            // The sheet request is not awaited, so readiness is signalled as soon as that call
            // returns.
            base.SetReady();
        }

        public void Update( float deltaTime ) {
        }
    }
}
