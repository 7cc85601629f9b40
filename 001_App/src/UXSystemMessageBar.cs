/*
 * Shows localized system text chosen by DataTableText ID. OnCreate clears the text and starts an
 * asynchronous initialization that keeps the component disabled until the data tables are ready,
 * then applies any ID set in the meantime. SetMessageTextFromID always caches the ID, but only
 * applies it right away once that initialization has finished.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using TMPro;
using UnityEngine;
using App;

/// <summary>
/// システムメッセージを表示するテキストバー。
/// </summary>
public class UXSystemMessageBar : UXFormattedComponent 
{
    // メンバ変数.
    [SerializeField] TextMeshProUGUI m_messageText;
    App.DataTableText.ID m_eCachedTextID = App.DataTableText.ID.NONE;
    bool m_bIsAsyncInit=false;

    /// <summary>
    /// キャッシュしうるTextID を反映する。
    /// </summary>
    void ReflectCachedTextID()
    {
        if (App.DataTableText.ID.NONE == m_eCachedTextID)
        {
            return;
        }
        var text = m_eCachedTextID.GetLocalizedText();
        // When no text is found, an error is logged and the bar keeps its current text.
        if (null == text)
        {
            Debug.LogError(string.Format("Failed to obtain text from DataTableText.ID: {0}!", m_eCachedTextID));
            return;
        }

        m_messageText.text = m_eCachedTextID.GetLocalizedText();
    }

    public void SetMessageTextFromID(App.DataTableText.ID _eTextID)
    {
        // ClearMessageText does not reset the cached ID, so after a clear, setting the same ID
        // again does not bring the text back.
        if (m_eCachedTextID == _eTextID)
        {
            // 変化がないときは処理しない
            return;
        }

        m_eCachedTextID = _eTextID;

        // Before initialization the ID is only cached; AsyncInitialize applies it once the tables
        // are ready.
        if (false == IsAsyncInit)
        {
            return;
        }

        ReflectCachedTextID();
    }

    /// <summary>
    ///テキストを消す。
    /// </summary>
    public void ClearMessageText()
    {
        m_messageText.text = string.Empty;
    }

    /// <summary>
    /// 非同期初期化を行ったか。
    /// </summary>
    public bool IsAsyncInit { get { return m_bIsAsyncInit; } }

    #region Overrides of UXFormattedComponent
    /// <summary>
    /// 生成時処理。
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        ClearMessageText();

        //初期化非同期チェック
        AsyncInitialize(GameFrame.appCancelToken).Forget();
    }
    async UniTask AsyncInitialize(System.Threading.CancellationToken _cancellationToken)
    {
        // 初期化完了まで無効化する
        this.enabled = false;

        // データテーブルの準備完了を待つ
        await DataTableExtensions.AwaitDataTableReady();

        // This applies the last ID set while the tables were loading, if there was one.
        ReflectCachedTextID();

        // 初期化完了後に有効化する
        this.enabled = true;

        // The flag is set only after the component has been re-enabled, so later calls apply their
        // ID immediately.
        m_bIsAsyncInit = true;
    }

    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();
        m_messageText = null;
    }
    #endregion // UXFormattedComponent methods
}
