/*
 * A UI image that loads a sprite by addressable address through a SingleAssetLoader, then puts the
 * loaded sprite on its own image and on every slave image set in the inspector. The last requested
 * address is cached, so asking again for the same address starts no new load. RequestRelease
 * clears the sprite, asks the loader to release and resets that cache. OnCreate must run before
 * any load or release, because it builds the loader and wires its completion listener. Subclasses
 * react through the DoOnRequestRelease and OnLoadComplete hooks.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using App;



/// <summary>
/// 어드레서블 에셋을 인스펙터에서 컨트롤 가능하게 할 클래스.
/// </summary>
public class UXAddressableSpriteImage : UXFormattedImage
{
    /// <summary>
    /// Null until OnCreate builds it, and null again after DoDispose.
    /// </summary>
    private SingleAssetLoader<Sprite> m_singleAssetLoader;

    /// <summary>
    /// Slave images get the same sprite as this image on each load completion; this component
    /// creates them and also disposes them.
    /// </summary>
    [SerializeField]
    private UXFormattedImage[] m_slaveImageArray;

    #region 릴리즈, 해제

    /// <summary>
    /// The sprite is cleared before the loader is asked to release, so the image no longer shows
    /// the asset being let go.
    /// </summary>
    public void RequestRelease()
    {
        if (null != Image)
            Sprite = null;

        m_singleAssetLoader.RequestRelease();

        // Resetting the cache means a later request for the previous address really reloads,
        // instead of returning early as a match.
        m_sCachedAssetAddress = string.Empty;

        DoOnRequestRelease();
    }

    public CommonEvents.BasicEvent OnLoadCompleteEvent
    {
        get { return m_singleAssetLoader.OnLoadCompleteEvent; }
    }

    protected virtual void DoOnRequestRelease() { }

    #endregion 릴리즈, 해제

    #region 로딩 상태

    public bool IsLoading
    {
        get
        {
            // With no loader yet (before OnCreate), this counts as loading, so LoadSpriteAtAddress
            // refuses requests until creation.
            if (m_singleAssetLoader == null)
                return true;
            else
                return m_singleAssetLoader.IsLoading;
        }
    }

    #endregion 로딩 상태

    #region 로드 메서드

    private string m_sCachedAssetAddress = string.Empty;

    /// <summary>
    /// 캐시된 에셋 주소 문자열.
    /// </summary>
    protected string CachedAssetAddress
    {
        get { return m_sCachedAssetAddress; }
    }

    /// <summary>
    /// 에셋을 로드합니다.
    /// </summary>
    /// <returns>
    /// <br/>false : 추가 로드가 필요함.
    /// <br/>true : 로드 불필요
    /// </returns>
    public bool LoadSpriteAtAddress(string _sAssetAddress)
    {
        // Checked before the loading test, so repeating the address already in flight returns true
        // without logging an error.
        if (m_sCachedAssetAddress == _sAssetAddress)
            return true;

        // A different address during a load is rejected with false; the caller must ask again
        // later, as the buffered subclass does from OnLoadComplete.
        if (IsLoading)
        {
            Debug.LogError("Requested load during loading!");
            return false;
        }

        CacheReferences();
        // The address is cached before the load starts, so a repeated request while this load runs
        // hits the match check above.
        m_sCachedAssetAddress = _sAssetAddress;
        m_singleAssetLoader.LoadAssetAtAddress(m_sCachedAssetAddress);

        return true;
    }

    protected virtual void OnLoadComplete() { }

    #endregion 로드 메서드

    #region 슬레이브 이미지

    /// <summary>
    /// A null array and an empty array both count as having no slaves.
    /// </summary>
    private bool HasSlaveImageArray
    {
        get
        {
            if (m_slaveImageArray == null)
                return false;
            else
                return m_slaveImageArray.Length > 0;
        }
    }

    #endregion 슬레이브 이미지

    #region 기타

    public bool IsActive
    {
        // activeSelf reflects only this object's own flag, so this can be true while a parent is
        // inactive.
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    #endregion 기타

    #region 라이프사이클 콜백

    protected override void OnCreate()
    {
        base.OnCreate();

        m_singleAssetLoader = new SingleAssetLoader<Sprite>();

        // The asset is applied to this image and the slaves first, and the OnLoadComplete hook
        // runs last, so overrides see the new sprite already in place.
        m_singleAssetLoader.OnLoadCompleteEvent.AddListener(() =>
                                                            {
                                                                Sprite spriteAsset = m_singleAssetLoader.GetAsset();
                                                                Sprite = spriteAsset;

                                                                if (HasSlaveImageArray)
                                                                {
                                                                    for (int i = 0; i < m_slaveImageArray.Length; i++)
                                                                        m_slaveImageArray[i].Sprite = spriteAsset;
                                                                }

                                                                OnLoadComplete();
                                                            });

        if (HasSlaveImageArray)
        {
            for (int i = 0; i < m_slaveImageArray.Length; i++)
                m_slaveImageArray[i].Create();
        }
    }

    /// <summary>
    /// Teardown order: clear the sprite, dispose and drop each slave, dispose the loader, then let
    /// the base class finish.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != Image)
            Sprite = null;

        if (m_slaveImageArray != null)
        {
            for (int i = 0; i < m_slaveImageArray.Length; i++)
            {
                if (null == m_slaveImageArray[i])
                    continue;

                m_slaveImageArray[i].Dispose();
                m_slaveImageArray[i] = null;
            }

            m_slaveImageArray = null;
        }

        if (m_singleAssetLoader != null)
        {
            m_singleAssetLoader.Dispose();
            m_singleAssetLoader = null;
        }

        m_sCachedAssetAddress = null;

        base.DoDispose();
    }

    #endregion 라이프사이클 콜백
}
