/*
 * Adds a one-slot buffer on top of the addressable image: requests that arrive while a load is
 * running are remembered, and when that load completes the newest remembered address is loaded
 * next. The image is hidden while a different address is pending and shown again once no load is
 * running.
 */
using UnityEngine;

public class UXBufferedAddressableSpriteImage : UXAddressableSpriteImage
{
    private static readonly string s_sUncachedBufferedAssetAddress = string.Empty;

    /// <summary>
    /// Always holds the most recent requested address, even when it could not be loaded yet.
    /// </summary>
    private string m_sBufferedAssetAddress = s_sUncachedBufferedAssetAddress;

    /// <summary>
    /// 요청받은 에셋에 대해 버퍼를 적용합니다.
    /// </summary>
    /// <param name="_bAllowVisibleDuringLoad">로딩 중 해당 이미지를 표시할 것인지.</param>
    public bool LoadSpriteAtAddressBuffered(string _sBufferedAssetAddress, bool _bAllowVisibleDuringLoad = false)
    {
        if (m_sBufferedAssetAddress == _sBufferedAssetAddress)
            return true;

        m_sBufferedAssetAddress = _sBufferedAssetAddress;


        // The old sprite stays on screen only when the caller allows it and a sprite is already
        // shown; otherwise the image hides if the new address differs from the one loaded.
        if (!_bAllowVisibleDuringLoad || !ImageHasSprite)
        {
            if (CachedAssetAddress != m_sBufferedAssetAddress)
                IsImageVisibleInternal = false;
        }

        // While a load is running this returns true without starting anything, because
        // OnLoadComplete picks up the buffered address.
        return IsLoading || LoadSpriteAtAddress(m_sBufferedAssetAddress);
    }

    protected override void OnLoadComplete()
    {
        base.OnLoadComplete();

        // For example, with A loading, requests for B then C leave C buffered; when A finishes, C
        // loads and B is never loaded.
        if (CachedAssetAddress != m_sBufferedAssetAddress)
            LoadSpriteAtAddress(m_sBufferedAssetAddress);

        if (!IsLoading)
            IsImageVisibleInternal = true;
    }

    protected override void DoOnRequestRelease()
    {
        base.DoOnRequestRelease();

        // 강제 릴리즈 대상은 감당하지 못함. 명시적으로 호출한 경우에만 사용 가능.
        m_sBufferedAssetAddress = s_sUncachedBufferedAssetAddress;
    }

    #region 라이프사이클 콜백

    protected override void DoDispose()
    {
        m_sBufferedAssetAddress = null;

        base.DoDispose();
    }

    #endregion 라이프사이클 콜백
}
