/*
 * Paces frames to the configured rate by blocking at the end of each frame until a real-time
 * deadline, in place of vSync or Unity's own frame cap. When the setting's rate is not positive,
 * Entry only marks itself ready.
 */
using UnityEngine;
using UniRx;
using System.Threading;


namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// 描画レート強制
    /// </summary>
    public class ForceRenderRate : CartridgeBase<ForceRenderRate>
    {
        // フレームレート
        private float frameRate = 60.0f;

        // 現在のフレーム時間
        private float currentFrameTime = -1;

        //--------------------------------------------------------
        /**
         * エントリー
         */
        public override void Entry(GameFrame gameFrame)
        {
            if (gameFrame.setting.frameRate > 0.0f)
            {
                gameFrame.entryPoints.onPostLateUpdate.Subscribe(WaitNextFrame);
                gameFrame.entryPoints.onApplicationQuit.Subscribe(AppQuit);
                QualitySettings.vSyncCount = 0;
                // Set far above the target so Unity never waits itself, leaving WaitNextFrame to
                // set the pace.
                Application.targetFrameRate = 9999;
                currentFrameTime = Time.realtimeSinceStartup;
                Time.fixedDeltaTime = gameFrame.setting.fixedDeltaTime;
                frameRate = gameFrame.setting.frameRate;
            }
            SetReady();
        }

        //--------------------------------------------------------
        /**
         * 削除
         */
        public override void Remove()
        {

        }

        //--------------------------------------------------------
        /**
         * アプリケーション終了
         */
        private void AppQuit(Unit a)
        {
            // float.MinValue puts the deadline in the far past, so any wait after quit returns at
            // once.
            currentFrameTime = float.MinValue;
        }

        //--------------------------------------------------------
        /**
         * 次のフレームまで待つましょう
         */
        private void WaitNextFrame(float deltaTime)
        {
            currentFrameTime += 1.0f / frameRate;
            var time    = Time.realtimeSinceStartup;
            // Sleeps until 10 ms short of the deadline, then spins the rest. At 60 fps the step is
            // about 16.7 ms; with 12 ms left it sleeps 2 ms.
            var sleepTime = currentFrameTime - time - 0.01f;
 
            if (sleepTime > 0)
            {
                Thread.Sleep((int)(sleepTime * 1000));
            }
 
            while (time < currentFrameTime)
            {
                time = Time.realtimeSinceStartup;
            }
        }
    }
}
