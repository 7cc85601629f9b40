/*
 * Once per LateUpdate, writes ScreenLog's content to the game frame's debugScreenUIText and then
 * calls ScreenLog.Clear, so the output is refreshed after every frame's Update logic has run.
 */
using System;
using UnityEngine;
using UniRx;
using Rensaren.Core;

namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// ログ操作用カートリッジ.
    /// </summary>
    public class ScreenLogUpdater : CartridgeBase<ScreenLogUpdater>
    {
        #region CartridgeBase

        /// <summary>
        /// エントリーポイント
        /// </summary>
        /// <param name="gameFrame"></param>
        public override void Entry(GameFrame gameFrame)
        {
            gameFrame.entryPoints.onLateUpdate.Subscribe(dt =>
            {
                ScreenLog.OutPutToUnityText(gameFrame.debugScreenUIText);
                ScreenLog.Clear();
            });
            SetReady();
        }

        public override void Remove()
        {
     
        }
        #endregion CartridgeBase
    }
}
