using UnityEngine;
using App;

/// <summary>
/// One sub-rank of a mission's result in the preview (clear time, money or defeats): its value
/// text and rank icon show only when the mission is cleared; otherwise the not-cleared object
/// shows.
/// </summary>
public class UXMissionSubRankElement : UXFormattedComponent
{
    [SerializeField]
    private UXFormattedText m_valueText;

    [SerializeField]
    private UXFormattedImage m_subRankImage;

    /// <summary>
    /// Shown while the mission is not cleared; may be left empty.
    /// </summary>
    [SerializeField]
    private GameObject m_notClearedParent;

    /// <summary>
    /// Holds the value text and icon; shown while the mission is cleared.
    /// </summary>
    [SerializeField]
    private GameObject m_clearedParent;

    public UXFormattedText ValueText
    {
        get { return m_valueText; }
    }

    public void SetIsCleared(bool _bIsCleared)
    {
        if (null != m_clearedParent)
        {
            m_clearedParent.SetActive(_bIsCleared);
        }

        if (null != m_notClearedParent)
        {
            m_notClearedParent.SetActive(!_bIsCleared);
        }
    }

    public void SetSubRankSprite(Sprite _sprite)
    {
        m_subRankImage.Sprite = _sprite;
    }

    /// <summary>
    /// Created by the preview pane once its sprite managers are ready.
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get { return false; }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_valueText.Create();
        m_subRankImage.Create();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        if (null != m_subRankImage)
        {
            m_subRankImage.Dispose();
            m_subRankImage = null;
        }

        if (null != m_valueText)
        {
            m_valueText.Dispose();
            m_valueText = null;
        }

        m_notClearedParent = null;
        m_clearedParent = null;
    }
}
