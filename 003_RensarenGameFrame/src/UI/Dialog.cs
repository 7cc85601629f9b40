/*
 * Runs a modal dialog each time its object is enabled. OnEnable resets the result, locks the
 * buttons and starts an async task. The task plays the popup animation, unlocks the buttons, waits
 * for OK or Cancel, plays the same clip backwards, stores the choice and deactivates the object.
 * The button callbacks only record the choice and lock the buttons; the task picks it up on its
 * next Update-timed check. Disabling the object cancels the task through its token.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace Rensaren.GameFrame.UI
{
    /// <summary>
    /// ダイアログ
    /// </summary>
    public class Dialog : MonoBehaviour
    {
        /// <summary>
        /// 返り値
        /// </summary>
        public enum Result
        {
            /// <summary>待機中</summary>
            WAIT,

            /// <summary>OKボタン押下</summary>
            OK,

            /// <summary>キャンセルボタン押下</summary>
            CANCEL
        }

        /// <summary>
        /// OKボタン
        /// </summary>
        [SerializeField]
        private Button buttonOK;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        [SerializeField]
        private Button buttonCancel;

        /// <summary>
        /// Found in Awake; setAnimationState changes the popup state's time and speed before each
        /// Play.
        /// </summary>
        private Animation m_animation;
        private AnimationState m_animationState;
        /// <summary>
        /// Created fresh on every enable, so each showing has its own cancellation.
        /// </summary>
        private CancellationTokenSource m_cancel_token;
        /// <summary>
        /// Set as soon as a button is pressed, which ends the wait for input.
        /// </summary>
        private Result m_tempResult = Result.WAIT;
        /// <summary>
        /// Copied from m_tempResult only after the closing animation, so it stays WAIT while the
        /// dialog is still on screen.
        /// </summary>
        private Result m_result = Result.WAIT;

        //--------------------------------------------------------
        /**
         * 起動
         */
        private void Awake()
        {
            // Animationコンポーネントを取得する
            m_animation = GetComponent<Animation>();

            // 表示アニメーションを取得する
            m_animationState = m_animation["DialogAnimation_popupScale"];
        }

        //--------------------------------------------------------
        /**
         * 初期化
         */
        private void initialize()
        {
            // ボタンを操作不可に設定する
            interactableAllButton(false);

            // 返り値を初期化する
            m_tempResult = m_result = Result.WAIT;

            // キャンセル用トークン初期化
            m_cancel_token = new CancellationTokenSource();
        }

        //--------------------------------------------------------
        /**
         * スクリプト有効化
         */
        private void OnEnable()
        {
            initialize();
            // The empty handler passed to Forget discards any exception the task ends with,
            // including one raised by cancellation from OnDisable.
            DialogTask(m_cancel_token.Token).Forget(err => { });
        }

        //--------------------------------------------------------
        /**
         * スクリプト無効化
         */
        private void OnDisable()
        {
            if (m_cancel_token != null)
            {
                // Stops whichever wait the task is in. When the task itself deactivates the object
                // at its end, this cancels a task that has already finished.
                m_cancel_token.Cancel();
            }
        }

        //--------------------------------------------------------
        /**
         * ダイアログタスク
         */
        private async UniTask DialogTask(CancellationToken token)
        {
            // アニメーションを表示方向に設定する
            setAnimationState(false);

            // ダイアログを表示する
            m_animation.Play();

            // アニメーションが終了するまで待機する
            await UniTask.WaitWhile(() => m_animation.isPlaying, PlayerLoopTiming.Update, token);

            // ボタンを操作可能に設定する
            interactableAllButton(true);

            // ボタンが押されるまで待機する
            await UniTask.WaitWhile(() => m_tempResult == Result.WAIT, PlayerLoopTiming.Update, token);

            // アニメーションを非表示方向に設定する
            setAnimationState(true);

            // ダイアログを非表示にする
            m_animation.Play();

            // アニメーションが終了するまで待機する
            await UniTask.WaitWhile(() => m_animation.isPlaying, PlayerLoopTiming.Update, token);

            // ボタンが押された時の返り値を設定する
            m_result = m_tempResult;

            // ダイアログを無効化する
            gameObject.SetActive(false);
        }

        //--------------------------------------------------------
        /**
         * OKボタン押下
         */
        public void buttonCallbackOK()
        {
            // 返り値をOKに設定する
            m_tempResult = Result.OK;

            // ボタンを操作不可に設定する
            interactableAllButton(false);
        }

        //--------------------------------------------------------
        /**
         * キャンセルボタン押下
         */
        public void buttonCallbackCancel()
        {
            // 返り値をキャンセルに設定する
            m_tempResult = Result.CANCEL;

            // ボタンを操作不可に設定する
            interactableAllButton(false);
        }

        //--------------------------------------------------------
        /**
         * 全ボタンの操作設定
         */
        private void interactableAllButton(bool interactable)
        {
            // OKボタンの設定をする
            if (buttonOK != null)
            {
                // Either button may be left unassigned; a missing one is skipped.
                buttonOK.interactable = interactable;
            }

            // キャンセルボタンの設定をする
            if (buttonCancel != null)
            {
                buttonCancel.interactable = interactable;
            }
        }

        //--------------------------------------------------------
        /**
         * アニメーション状態の設定
         * @param  reverse   反転しているか
         */
        private void setAnimationState(bool reverse)
        {
            // Reversing starts at the clip's end with speed -1, so the next Play runs the popup
            // backwards to its first frame.
            if (reverse == true)
            {
                // アニメーション状態を、最後の状態に設定する
                m_animationState.time = m_animationState.length;

                // アニメーション再生速度を、逆再生に設定する
                m_animationState.speed = -1.0f;
            }
            else
            {
                // アニメーション状態を、最初の状態に設定する
                m_animationState.time = 0.0f;

                // アニメーション再生速度を、通常再生に設定する
                m_animationState.speed = 1.0f;
            }
        }
    }
}
