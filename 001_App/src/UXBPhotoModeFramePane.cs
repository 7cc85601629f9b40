using UnityEngine;
using Cysharp.Threading.Tasks;

/// <summary>
/// フォトモード用のフレームパネル
/// </summary>
public class UXBPhotoModeFramePane : UXFormattedComponent
{
    [SerializeField]
    private UXBufferedAddressableSpriteImage m_frameImage;
    [SerializeField]
    private GameObject m_copyrightParent;
    [SerializeField]
    private UXDataTableText m_copyrightText;

    /// <summary>
    /// アクティブ状態
    /// </summary>
    public bool IsActive
    {
        // activeSelf reports only this object's own flag, so it can be true while an inactive
        // parent hides the pane.
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }

    /// <summary>
    /// フレーム画像の読み込み
    /// </summary>
    public void LoadFrameSprite(string _sAssetAddress, bool _bAllowVisibleDuringLoad)
    {
        // The visible-during-load flag is passed through unchanged to the buffered image.
        m_frameImage.LoadSpriteAtAddressBuffered(_sAssetAddress, _bAllowVisibleDuringLoad);
    }

    /// <summary>
    /// クレジットがアクティブかどうか
    /// </summary>
    public bool IsCopyrightActive
    {
        get => m_copyrightParent.activeSelf;
        set => m_copyrightParent.SetActive(value);
    }

    /// <summary>
    /// 生成
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        m_frameImage.Create();
        m_copyrightText.Create();
    }

    /// <summary>
    /// 後始末
    /// </summary>
    protected override void DoDispose()
    {
        if(null != m_copyrightText)
        {
            m_copyrightText.Dispose();
            m_copyrightText = null;
        }
        m_copyrightParent = null;

        if(null != m_frameImage)
        {
            m_frameImage.Dispose();
            m_frameImage = null;
        }

        base.DoDispose();
    }
}
