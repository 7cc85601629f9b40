/*
 * Captures the current screen into a texture through a helper MonoBehaviour. TakeScreen creates
 * that helper under the game frame on first use and starts a capture. IsTaken turns true once the
 * pixels are read, WaitTaking awaits that flag, and Dispose destroys the helper.
 */
using System;
using System.Collections;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.Core
{
    internal class ScreenCaptureUtility
    {
        #region Fields

        CaptureController capture;

        #endregion

        #region Properties

        /// <summary>
        /// Reads through the helper, so it must not be used before the first TakeScreen.
        /// </summary>
        public Texture2D texture => capture.tex;
        public bool IsTaken => capture.isTaken;

        #endregion

        #region Public Methods

        public void TakeScreen()
        {
            if ( capture == null )
            {
                var go = new GameObject("ScreenCaptureController");
                go.transform.SetParent(SingletonBehaviour<GameFrame>.instance.transform);
                capture = go.AddComponent<CaptureController>();
            }

            capture.TakeScreen();
        }

        public async UniTask<bool> WaitTaking()
        {
            // When no capture was ever started there is nothing to wait for, so it reports done at
            // once.
            if ( capture == null )
                return true;

            await UniTask.WaitUntil(() => capture.isTaken);

            return true;
        }

        public void Dispose()
        {
            if ( capture != null )
            {
                capture.tex = null;
                capture.gameObject.SafeDestroy();
            }
            capture = null;
        }

        #endregion

        class CaptureController : MonoBehaviour
        {
            #region Fields

            public Texture2D tex;
            public bool isTaken;

            #endregion

            #region Public Methods

            public void TakeScreen()
            {
                // Each call allocates a new texture sized to the current screen and resets the
                // flag, so IsTaken stays false until this capture completes.
                tex = new Texture2D(Screen.width, Screen.height);
                isTaken = false;

                StartCoroutine(_TakeScreen());
            }

            #endregion

            #region Private Methods

            IEnumerator _TakeScreen()
            {
                if ( isTaken )
                    yield break;

                // Waiting for the end of the frame lets ReadPixels copy the fully rendered frame
                // from the screen.
                yield return new WaitForEndOfFrame();

                tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                tex.Apply();

                isTaken = true;
            }

            #endregion
        }
    }
}
