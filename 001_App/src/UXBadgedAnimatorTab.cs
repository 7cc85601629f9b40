using UnityEngine;

/// <summary>
/// タブコンポーネント。
/// </summary>
public class UXBadgedAnimatorTab : UXAnimatorTab
{
    /// <summary>
    /// 状態変化印の親。
    /// </summary>
    [SerializeField] GameObject m_changedMarkParent;

    /// <summary>
    /// 状態変化印有効。
    /// </summary>
    public bool IsChangedMarkActive 
    {
        // Reads activeSelf, so the mark reports true even under an inactive parent.
        get { return m_changedMarkParent.activeSelf; }
        set { m_changedMarkParent.SetActive(value); }
    }

    #region UXAnimatorTab methods.

    /// <summary>
    /// 生成時処理。
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();
    }
    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        // Cleared before base disposal; the property must not be used after Dispose.
        m_changedMarkParent = null;
        base.DoDispose();
    }
    #endregion // UXAnimatorTab methods.
}
