/*
 * Plays one of the stage telops (start, game over or clear) through the multi-type animator base
 * and runs a single completion action when it ends. PlayWithOnCompleteAction stores the action and
 * starts the chosen animation. When the Animator enters the end state, OnAnimationEnd deactivates
 * the object, the base fires OnCompleteEvent, and OnCompleteEventAction clears and runs the stored
 * action. The async init hooks that event, then starts every localized sprite image and waits for
 * each one to finish loading.
 */
using System;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using App.Core;
using Rensaren.GameFrame.Cartridge;
using App;

/// <summary>
/// 状況毎の掛け声演出制御。
/// </summary>
public sealed class UXBTelopController : UXMultiTypeAutoHide<UXBTelopController.AnimType>
{
    /// <summary>
    /// Stageは開始、クリア、ゲームオーバーのみ
    /// </summary>
    public enum AnimType
    {
        /// <summary>
        /// ステージ開始
        /// </summary>
        Start,

        /// <summary>
        /// ゲームオーバー
        /// </summary>
        GameOver,

        /// <summary>
        /// ステージクリア
        /// </summary>
        Clear
    }

    /// <summary>
    /// 完了時に呼ばれる処理
    /// </summary>
    private Action m_onCompleteAction;
    /// <summary>
    /// This counts the enum values, giving 3 here. The base uses it to name states 0 to 2 and to
    /// place the End state at index 3, so each new enum value needs an Animator state with the same
    /// name.
    /// </summary>
    protected override int AnimTypeCount
    {
        get
        {
            return Enum.GetValues(typeof(AnimType)).Length;
        }
    }

    /// <summary>
    /// アニメーション終了時
    /// </summary>
    protected override void OnAnimationEnd()
    {
        // The base hook runs first. Hiding the object then fires OnCompleteEvent, which is what
        // triggers the stored action.
        base.OnAnimationEnd();

        // 表示を自動で終了
        IsActive = false;
    }

    private bool HasOnCompleteAction { get { return null != m_onCompleteAction; } }

    #region メインスレッド呼び出し想定の公開メンバ

    /// <summary>
    /// 状況毎の掛け声を表示
    /// </summary>
    public void PlayWithOnCompleteAction(AnimType _eAnimType, Action _onCompleteAction)
    {
        // A pending action means an earlier telop has not ended. The call is refused with an error
        // log, so the new telop is not shown and its action never runs.
        if (HasOnCompleteAction)
        {
            Debug.LogError("Already has m_onCompleteAction queued!");
            return;
        }

        m_onCompleteAction = _onCompleteAction;
        StartAnim(_eAnimType);
    }

    #endregion メインスレッド呼び出し想定の公開メンバ

    /// <summary>
    /// m_onCompleteActionの呼び出し元
    /// </summary>
    private void OnCompleteEventAction()
    {
        // OnCompleteEvent fires on any deactivation, so when no action is pending this is a no-op.
        if (HasOnCompleteAction == false)
        {
            return;
        }

        // Cleared before the call, so an action that starts a new telop from inside itself is
        // accepted.
        Action onCompleteAction = m_onCompleteAction;
        m_onCompleteAction = null;
        onCompleteAction();
    }

    //---------------------------------------------		
    // 生成	
    //---------------------------------------------	

    /// <summary>本オブジェクトのセットアップ用</summary>
    protected override System.Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc
    {
        get
        {
            // The completion event is hooked before any telop can play. All images start loading
            // together and are then awaited in order; nItr is read inside the wait lambda, and
            // each wait finishes before the index advances.
            return async (_cancellationToken) =>
            {
                // コンプリート通知登録
                OnCompleteEvent.AddListener(OnCompleteEventAction);

                // 画像起動
                for (int nItr = 0; nItr < m_localizedSpriteImageArray.Length; ++nItr)
                {
                    m_localizedSpriteImageArray[nItr].Create();
                }
                // 画像完了待ち
                for (int nItr = 0; nItr < m_localizedSpriteImageArray.Length; ++nItr)
                {
                    // The null check comes first, because DoDispose may null the array while this
                    // wait is pending.
                    await UniTask.WaitUntil(() => { return null == m_localizedSpriteImageArray || !m_localizedSpriteImageArray[nItr].IsLoading; });
                    // Disposal (destruction too) clears the image array; the loading ends there.
                    if (null == m_localizedSpriteImageArray)
                    {
                        return;
                    }
                }
            };
        }
    }

    //---------------------------------------------		
    // 解放				
    //---------------------------------------------	

    /// <summary>
    /// 終了処理。継承先で必要ならオーバーライド。
    /// </summary>
    protected override void DoDispose()
    {
        // Each image is disposed and its slot nulled before the array is dropped. A pending action
        // is discarded without being called.
        if (m_localizedSpriteImageArray != null)
        {
            for (int nItr = 0; nItr < m_localizedSpriteImageArray.Length; ++nItr)
            {
                if (null != m_localizedSpriteImageArray[nItr])
                {
                    m_localizedSpriteImageArray[nItr].Dispose();
                    m_localizedSpriteImageArray[nItr] = null;
                }
            }
            m_localizedSpriteImageArray = null;
        }
        m_onCompleteAction = null;

        base.DoDispose();
    }

    #region シリアライズフィールド

    /// <summary>
    /// 日本語と英語の差し替え画像参照
    /// </summary>
    [SerializeField]
    private UXLocalizedAddressableSpriteImage[] m_localizedSpriteImageArray;

    #endregion シリアライズフィールド
}
