/*
 * A drop-down pane whose visibility is tied to a lock offset: shown means unlocked, and hidden
 * means locked, which slides it by the offset. Showing always activates the GameObject. An instant
 * hide snaps the pane to its place and deactivates it, while an animated hide leaves it active.
 */
using UnityEngine;

/// <summary>
/// ドロップダウンメニューのいち屏
/// </summary>
public class UXLockRectPane : UXFormattedComponent
{
    [SerializeField] private UXLockRectOffset m_lockRectOffset = null;

    // 自身のアクティブ状態取得と設定.
    private bool IsActive {
        set { gameObject.SetActive(value); }
        get { return gameObject.activeSelf; }
    }

	// 表示中か.
    public bool IsShowing {
        set
        {
            SetShowing(value, false);
        }
        get
        {
            // Reads the requested lock target, so it changes as soon as a show or hide is
            // requested.
            return !m_lockRectOffset.IsLocked;
        }
    }

    // 表示中か(インスタント).
    public bool IsShowingInstant
    {
        set
        {
            SetShowing(value, true);
        }
        get
        {
            return IsShowing;
        }
    }

    private void SetShowing(bool _bShowing, bool _bInstant)
    {
        // The lock target has to be set before Finish, so Finish snaps to the new state.
        m_lockRectOffset.IsLocked = !_bShowing;

        if (_bInstant)
        {
            // ロック更新を適用.
            m_lockRectOffset.Finish();

            // 非表示の場合はコンポーネント自体を非アクティブ化.
            if (!_bShowing)
            {
                IsActive = false;
            }
        }

        // 表示をする場合はコンポーネント自体をアクティブ化.
        if (_bShowing)
        {
            // Also runs on an animated show, so the pane is visible while it slides in.
            IsActive = true;
        }
    }

    protected override bool RunCreateOnAwake { get { return false; } }

    protected override void OnCreate()
    {
        base.OnCreate();

        // ロック中のオフセットの作成.
        m_lockRectOffset.Create();
    }

    protected override void DoDispose()
    {
        if(null != m_lockRectOffset)
        {
            // The owned offset component is disposed before the base teardown.
            m_lockRectOffset.Dispose();
            m_lockRectOffset = null;
        }

        base.DoDispose();
    }
}
