using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Cysharp.Threading.Tasks;

public static class AddressableUtils
{
    //default values
    public const Transform DefaultParent = null;
    public const bool DefaultInstantiateInWorldSpace = false;
    public const bool DefaultForceInactive = false;

    #region AssetLoading (Base)

    /// <summary>
    /// Loads an asset of type T from an address.
    /// _sAddress is the key for the addressable asset that we want to load.
    /// 
    /// You should really be caching the returned Tuple and using it to 
    /// release the returned AsyncOperationHandle later when you are done 
    /// with them.
    /// </summary>
    public static async UniTask<(T, AsyncOperationHandle<T>)> LoadAsset<T>(string _sAddress) where T : UnityEngine.Object
    {
        // Keep this handle. The asset stays loaded until the handle is released, and every later
        // copy made from the asset depends on it.
        AsyncOperationHandle<T> operationHandle = Addressables.LoadAssetAsync<T>(_sAddress);
        T asset = await operationHandle; //Await the Task/Coroutine
        return (asset, operationHandle);
    }

    /// <summary>
    /// The same as LoadAsset above but using an AssetReference instead, likely 
    /// for the case where we want to load something that we know for sure is of 
    /// a certain type.
    /// </summary>
    public static async UniTask<(T, AsyncOperationHandle<T>)> LoadAsset<T>(AssetReference _assetReference) where T : UnityEngine.Object
    {
        AsyncOperationHandle<T> operationHandle = Addressables.LoadAssetAsync<T>(_assetReference);
        T asset = await operationHandle; //Await the Task/Coroutine
        return (asset, operationHandle);
    }

    #endregion

    #region GameObject/Prefab Loading (Base)

    /// <summary>
    /// Base case for loading a prefab (possibly without a specific component attached).
    /// </summary>
    public static async UniTask<(GameObject, AsyncOperationHandle<GameObject>)> LoadGameObject(string _sAddress)
    {
        return await LoadAsset<GameObject>(_sAddress);
    }

    /// <summary>
    /// Base case for loading a prefab (possibly without a specific component attached).
    /// </summary>
    public static async UniTask<(GameObject, AsyncOperationHandle<GameObject>)> LoadGameObject(AssetReference _assetReference)
    {
        return await LoadAsset<GameObject>(_assetReference);
    }

    #endregion

    #region Load and instantiate GameObject

    /// <summary>
    /// This is the base case for loading a GameObject from an address and 
    /// instantiating it. Use the overload with the function below to tweak 
    /// exactly where a successfully loaded asset (only a static hierarchical 
    /// placement for now).
    /// 
    /// This version ensures that a non-prefab object does not have a missing component, 
    /// so loading a non-prefab GameObject was do-able but means nothing.
    /// </summary>
    public static async UniTask<(GameObject, AsyncOperationHandle<GameObject>)> LoadAndInstantiatePrefab(string _sAddress, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, bool _bForceInactive = DefaultForceInactive)
    {
        (GameObject asset, AsyncOperationHandle<GameObject> op) = await LoadGameObject(_sAddress);
        // A null parent places the copy at the scene root; with a parent, the world-space flag
        // decides whether the prefab's world pose is kept or its local pose is reused under the
        // parent.
        GameObject instance = GameObject.Instantiate(asset, _parent, _bInstantiateInWorldSpace);
        if (_bForceInactive)
        {
            // Deactivation happens after Instantiate, so the copy starts out active if the prefab
            // is active, and its Awake and OnEnable have already run by this point.
            instance.SetActive(false); 
        }
        return (instance, op);
    }

    /// <summary>
    /// The address is loaded once, and every copy comes from that load. The single handle returned
    /// covers the whole array.
    /// </summary>
    public static async UniTask<(GameObject[], AsyncOperationHandle<GameObject>)> LoadAndInstantiatePrefabArray(string _sAddress, int _nCount, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, bool _bForceInactive = DefaultForceInactive)
    {
        (GameObject asset, AsyncOperationHandle<GameObject> op) = await LoadGameObject(_sAddress);
        return (InstantiatePrefabArray(asset, _nCount, _parent, _bInstantiateInWorldSpace, _bForceInactive), op);
    }

    public static GameObject[] InstantiatePrefabArray(GameObject _target, int _nCount, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, bool _bForceInactive = DefaultForceInactive)
    {
        // A null prefab returns null, not an empty array.
        if (null == _target)
        {
            return null;
        }

        // A count of zero gives an empty array, and a negative count throws here.
        GameObject[] assets = new GameObject[_nCount];
        for (int i = 0; i < _nCount; ++i)
        {
            assets[i] = GameObject.Instantiate(_target, _parent, _bInstantiateInWorldSpace);
        }
        // Copies are only deactivated after all of them exist, so each one is active while it is
        // being instantiated.
        if (_bForceInactive)
        {
            for (int i = 0; i < _nCount; ++i)
            {
                assets[i].SetActive(false);
            }
        }
        return assets;
    }

    #endregion

    #region Load and instantiate GameObject and attach specific Component

    /// <summary>
    /// The component is looked up on the loaded prefab itself, not on a copy. When it is missing,
    /// the handle is still returned so the caller can release the load.
    /// </summary>
    public static async UniTask<(T, AsyncOperationHandle<GameObject>)> LoadPrefabWithComponent<T, U>(string _sAddress) where T : U where U : Component
    {
        (GameObject asset, AsyncOperationHandle<GameObject> op) = await LoadGameObject(_sAddress);
        T assetT = asset.GetComponent<T>();
        if (null == assetT)
        {
            Debug.LogError($"Asset at _sAddress: {_sAddress} was missing a {typeof(U).ToString()}-derived component!");
            return (default(T), op);
        }
        return (assetT, op);
    }

    public static async UniTask<(T, AsyncOperationHandle<GameObject>)> LoadPrefabWithComponent<T>(string _sAddress) where T : Component
    {
        return await LoadPrefabWithComponent<T, T>(_sAddress);
    }

    public static async UniTask<(T, AsyncOperationHandle<GameObject>)> LoadAndInstantiatePrefabWithComponent<T, U>(string _sAddress, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<U, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : U where U : Component
    {
        (T assetT, AsyncOperationHandle<GameObject> op) = await LoadPrefabWithComponent<T, U>(_sAddress);
        // If the component is missing, nothing is instantiated, but the load handle is still
        // passed back for release.
        if (null == assetT)
        {
            return (default(T), op);
        }
        T instance = InstantiatePrefabWithComponent<T, U>(assetT, _parent, _bInstantiateInWorldSpace, _instantiateFunc, _bForceInactive);
        return (instance, op);
    }

    #endregion

    #region Instantiate prefab with specific component attached

    /// <summary>
    /// Instantiates one of the asset, with the asset being an asset that connects 
    /// a specific component (asset typed T with the component being typed U) to 
    /// a prefab GameObject.
    /// 
    /// Hence, we just instantiate T, since its GameObject will have U attached as 
    /// a component too.
    /// </summary>
    /// <param name="_instantiateFunc">If you have an asset typed T connecting U then you can use this function pointer to instead instantiate with the parent being 
    /// T::U (the asset's attached U-derived component)</param>
    public static T InstantiatePrefabWithComponent<T, U>(T _assetT, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<U, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : U where U : Component
    {
        if (null == _assetT)
        {
            Debug.LogError($"{nameof(_assetT)} is necessary!");
            return null;
        }
        // The callback gets the prefab's component, not a copy, and its result replaces the
        // _parent argument.
        if (null != _instantiateFunc)
        {
            //Set the parent of assetT (overrides whatever we got from settings in the outer function)
            _parent = _instantiateFunc.Invoke(_assetT);
        }
        GameObject instance = GameObject.Instantiate(_assetT.gameObject, _parent, _bInstantiateInWorldSpace);
        if (_bForceInactive)
        {
            instance.SetActive(false);
        }
        // The copy is searched for T, the same type the prefab was checked for, so a miss here
        // would mean the copy differs from its prefab.
        T assetT = instance.GetComponent<T>();
        if (null == assetT)
        {
            //This will never be reached ... but keeping it just in case.
            Debug.LogError($"Prefab with name: {_assetT.name} was missing a {typeof(T).ToString()}-derived component!");
            return null;
        }
        return instance.GetComponent<T>();
    }

    /// <summary>
    /// The case where now we assume that the GameObject _gameObject does not 
    /// have a missing component, yet we also do not have a strict type that it 
    /// should be expected to be.
    /// </summary>
    public static T InstantiatePrefabWithComponent<T>(this GameObject _gameObject, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, bool _bForceInactive = DefaultForceInactive) where T : Component
    {
        if (null == _gameObject)
        {
            Debug.LogError($"{nameof(_gameObject)} is necessary!");
            return null;
        }
        GameObject instance = GameObject.Instantiate(_gameObject.gameObject, _parent, _bInstantiateInWorldSpace);
        if (_bForceInactive)
        {
            instance.SetActive(false);
        }
        T assetT = instance.GetComponent<T>();
        if (null == assetT)
        {
            //This will never be reached ... but keeping it just in case.
            Debug.LogError($"Prefab with name: {_gameObject.name} was missing a {typeof(T).ToString()}-derived component!");
            return null;
        }
        return instance.GetComponent<T>();
    }

    #endregion

    #region Load and instantiate Prefab with specific component attached

    public static async UniTask<(T, AsyncOperationHandle<GameObject>)> LoadAndInstantiatePrefabWithComponent<T>(string _sAddress, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<T, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : Component
    {
        return await LoadAndInstantiatePrefabWithComponent<T, T>(_sAddress, _parent, _bInstantiateInWorldSpace, _instantiateFunc, _bForceInactive);
    }

    /// <summary>
    /// Instantiates multiple GameObjects - these are assumed to have a component 
    /// U connect to a prefab, with the prefab connected a component derived 
    /// from that type U (so T : U).
    /// </summary>
    public static T[] InstantiatePrefabArrayWithComponent<T, U>(T _target, int _nCount, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<U, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : U where U : Component
    {
        if (null == _target)
        {
            return null;
        }

        // The callback runs once, before the loop, so every copy in the batch shares the same
        // parent.
        if (null != _instantiateFunc)
        {
            //Set the parent of _target (overrides whatever we got from settings in the outer function)
            _parent = _instantiateFunc.Invoke(_target);
        }

        T[] assets = new T[_nCount];
        for (int ii = 0; ii < _nCount; ii++)
        {
            GameObject instance = GameObject.Instantiate(_target.gameObject, _parent, _bInstantiateInWorldSpace);
            assets[ii] = instance.GetComponent<T>();
            if (null == assets[ii])
            {
                //This will never be reached ... but keeping it just in case.
                Debug.LogError($"Prefab with name: {_target.gameObject.name} was missing a {typeof(U).ToString()}-derived component!");
                return null;
            }
        }
        if (_bForceInactive)
        {
            for (int ii = 0; ii < _nCount; ii++)
            {
                assets[ii].SetActive(false);
            }
        }
        return assets;
    }

    public static T[] InstantiatePrefabArrayWithComponent<T>(T _target, int _nCount, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<T, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : Component
    {
        return InstantiatePrefabArrayWithComponent<T, T>(_target, _nCount, _parent, _bInstantiateInWorldSpace, _instantiateFunc, _bForceInactive);
    }

    public static async UniTask<(T[], AsyncOperationHandle<GameObject>)> LoadAndInstantiatePrefabArrayWithComponent<T, U>(string _sAddress, int _nCount, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<U, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : U where U : Component
    {
        (T assetT, AsyncOperationHandle<GameObject> op) = await LoadPrefabWithComponent<T, U>(_sAddress);
        // If the prefab lacked the component, assetT is null and this call returns null, not an
        // empty array.
        T[] assets = InstantiatePrefabArrayWithComponent(assetT, _nCount, _parent, _bInstantiateInWorldSpace, _instantiateFunc, _bForceInactive);
        return (assets, op);
    }
    
    public static async UniTask<(T[], AsyncOperationHandle<GameObject>)> LoadAndInstantiatePrefabArrayWithComponent<T>(string _sAddress, int _nCount, Transform _parent = DefaultParent, bool _bInstantiateInWorldSpace = DefaultInstantiateInWorldSpace, System.Func<T, Transform> _instantiateFunc = null, bool _bForceInactive = DefaultForceInactive) where T : Component
    {
        return await LoadAndInstantiatePrefabArrayWithComponent<T, T>(_sAddress, _nCount, _parent, _bInstantiateInWorldSpace, _instantiateFunc, _bForceInactive);
    }

    #endregion

    #region Utils

    public static bool IsAssetReferenceValid(AssetReference _assetReference)
    {
        // A reference with no GUID assigned points at no asset, so it counts as invalid.
        if (null == _assetReference ||
            string.Empty == _assetReference.AssetGUID)
        {
            return false;
        }
        return true;
    }

    #endregion
}
