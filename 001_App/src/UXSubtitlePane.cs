/*
 * Plays a voiced line and shows its localized text in a panel that slides in and out. Show checks
 * the ID, looks up the table row and starts the voice through SingleConcurrentSoundController. It
 * then caches the ID, sets the text and plays the slide-in. When the sound finishes, the
 * controller calls CompleteStatementVoice, which reverses the slide and runs the optional
 * completion action. Each update re-measures the text to resize the panel, and RequestRelocalize
 * rebuilds the text from the cached ID.
 */
using App;
using App.Core;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 音声と共に会話文を表示させるコンポーネント
/// </summary>
public sealed class UXSubtitlePane : UXCommonBase , IUXRelocalizable 
{
    /// <summary>
    /// 音声-喋っているセリフテキストテーブル。
    /// </summary>
    DataTableVoicedStatement m_voicedStatementTable;

    /// <summary>
    /// スライドイン、スライドアウトアニメーション。
    /// </summary>
    [SerializeField] UXPlayOnOffAnimator m_animator;

    SingleConcurrentSoundController m_singleVoiceController;

    /// <summary>
    /// 音声終了時行動コールバック。
    /// </summary>
    System.Action m_completeSoundAction;

    /// <summary>
    /// 今表示している発言ID。
    /// </summary>
    DataTableVoicedStatement.ID m_eCachedStatementID = DataTableVoicedStatement.ID.NONE;

    /// <summary>
    /// 現在使用中かどうかの判定。
    /// </summary>
    public bool IsInUse
    {
        get
        {
            // ないものは使用中扱い
            if (null == m_animator)
            {
                // A missing animator, such as after DoDispose, counts as in use, so Show refuses
                // to run.
                return true;
            }
            // スライド中か音声再生中かそれ以外か
            if (!m_singleVoiceController.IsSoundOver)
            {
                // The pane counts as in use while the voice plays, even if it is hidden. After
                // that, it stays in use while the animator object is still active, for example
                // during the slide out.
                return true;
            }
            return m_animator.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// 強制終了させる。
    /// </summary>
    public void ForceClose()
    {
        // This only hides the panel. If the voice is still playing, IsInUse stays true until the
        // sound ends.
        m_animator.gameObject.SetActive(false);
    }

    /// <summary>
    /// 音声終了時アクションを設定。
    /// </summary>
    public void SetCompleteSoundAction(Action _completeSoundAction)
    {
        m_completeSoundAction = _completeSoundAction;
    }

    /// <summary>
    /// 音声終了時アクションをクリアする。
    /// </summary>
    public void ClearCompleteSoundAction()
    {
        m_completeSoundAction = null;
    }

    /// <summary>
    /// 発言終了。
    /// </summary>
    void CompleteStatementVoice()
    {
        // 逆再生させることで最初の状態に戻させる
        m_animator.IsPlaying = false;

        // The completion action runs after the slide-out has started.
        if (null != m_completeSoundAction)
        {
            m_completeSoundAction();
        }
    }

    /// <summary>
    /// 現在のテキストIDを適応する。
    /// </summary>
    void RefreshStatmentTextFromCachedID()
    {
        m_statementText.SetTextBasic(m_eCachedStatementID.GetLocalizedText());
    }

    /// <summary>
    /// テキストの拡縮を再計算する。
    /// </summary>
    void RecalculateScaling()
    {
        Canvas.ForceUpdateCanvases();

        // Example: a preferred width of 420 with padding 40 gives a width of 460. The canvas
        // update first makes preferredWidth reflect the latest text.
        var titlePaneWidth = m_statementText.Text.preferredWidth + m_scaledTransformPadding;
        m_scaledTransform.SetWidth(titlePaneWidth);
    }

    /// <summary>
    /// 音声、テキストを表示する。
    /// </summary>
    public bool Show(DataTableVoicedStatement.ID _eStatementID, LipSyncController _lipSyncController = null)
    {
        if(DataTableVoicedStatement.ID.NONE == _eStatementID)
        {
            UnityEngine.Debug.LogError("Called with _eStatementID: NONE!");
            return false;
        }

        // On any failed check or a failed sound start, nothing is displayed and the cached ID is
        // left unchanged.
        if (IsInUse)
        {
            UnityEngine.Debug.LogError(string.Format("Tried to call while already in use! (_eStatementID: {0})", _eStatementID));
            return false;
        }

        var row = m_voicedStatementTable.Data(_eStatementID);

        // 音声再生開始に失敗した時は諦める
        if (false == m_singleVoiceController.StartPlayingSound((DataTableSE.ID)row.voiceSEID, _lipSyncController))
        {
            return false;
        }

        // 表示
        m_eCachedStatementID = _eStatementID;
        // The ID is cached before the text is set, so relocalizing later shows the same line.
        RefreshStatmentTextFromCachedID();
        m_animator.IsPlaying = true;

        return true;
    }

    /// <summary>
    /// 言語が変わった時に現在表示しているテキストを変える。
    /// </summary>
    public async UniTask RequestRelocalize(CancellationToken _cancellationToken)
    {
        // While the pane is not in use, the text is not refreshed; the next Show replaces it
        // anyway.
        if (false == IsInUse)
        {
            return;
        }

        RefreshStatmentTextFromCachedID();
    }


    /// <summary>
    /// セリフテキスト。
    /// </summary>
	[SerializeField] UXFormattedText m_statementText;

    /// <summary>
    /// テキスト幅に合わせて幅を変えるTransform。
    /// </summary>
	[SerializeField] RectTransform m_scaledTransform;

    /// <summary>
    /// 幅調整時の余白。
    /// </summary>
	[SerializeField] float m_scaledTransformPadding;



    /// <summary>
    /// 更新処理。
    /// </summary>
	protected override System.Action<float> UpdateAction { get { return _update; } }

    /// <summary>
    /// 更新処理。
    /// </summary>
    void _update(float _fDeltaTime)
    {
        // Runs on every update, even when the text has not changed.
        RecalculateScaling();
    }


    /// <summary>
    /// 生成時処理。
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        m_voicedStatementTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableVoicedStatement>();
        // The completion callback is fixed when the controller is constructed.
        m_singleVoiceController = new SingleConcurrentSoundController(CompleteStatementVoice);

        m_animator.Create();
        m_statementText.Create();
    }

    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        m_voicedStatementTable = null;
        m_animator = null;

        // The caller's action is dropped so it cannot run after disposal.
        ClearCompleteSoundAction();

        if (null != m_singleVoiceController)
        {
            m_singleVoiceController.Dispose();
            m_singleVoiceController = null;
        }

        if (null != m_statementText)
        {
            m_statementText.Dispose();
            m_statementText = null;
        }

        m_scaledTransform = null;

        base.DoDispose();
    }
}
