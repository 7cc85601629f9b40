using System;
using System.Collections.Generic;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Pool of instances loaded from one Addressable address; T must be GameObject or a Component type,
/// and every other T fails in StartLoading.
/// </summary>
public abstract class BaseCachedObject<T> where T : UnityEngine.Object
{
  public class ObjectMetadata
  {
    private T m_object;

    /// <summary>default-ctor, use for factory replacement situations</summary>
    public ObjectMetadata() { }

    /// <summary>basic ctor, just stores the reference & makes no attempt to pool</summary>
    public ObjectMetadata(T _object, string _sName = null)
    {
      m_object = _object;
      if (null != _sName)
      {
        m_object.name = _sName;
      }
    }

    /// <summary>getter/setter for the underlying cached object</summary>
    public T Object
    {
      get { return m_object; }
      set { m_object = value; }
    }

    /// <summary>convenience accessor, returns null if underlying object is null, or if it is not a game object or derived from one</summary>
    public GameObject ObjectAsGameObject
    {
      get
      {
        GameObject obj = null;
        if (typeof(T) == typeof(GameObject))
        {
          obj = m_object as GameObject;
        }
        else
        {
          var component = m_object as Component;
          if (null != component)
          {
            obj = component.gameObject;
          }
        }
        return obj;
      }
    }

    /// <summary>convenience accessor, just checks for object == null</summary>
    public bool IsObjectNull
    {
      get { return null == m_object; }
    }

    /// <summary>
    /// Only RequestCheckOut and RequestRecall change this flag, and each returns false rather than
    /// repeating its transition.
    /// </summary>
    private bool IsCheckedOut { get; set; }

    /// <summary>check if object is checked in and non-null</summary>
    public bool CanCheckOut
    {
      get { return !IsCheckedOut && !IsObjectNull; }
    }

    /// <summary> Returns true if the checkout is successful. </summary>
    public bool RequestCheckOut()
    {
      if (IsCheckedOut)
      {
        return false;
      }

      IsCheckedOut = true;
      return true;
    }

    /// <summary> Returns true if the recall is successful. </summary>
    public bool RequestRecall()
    {
      if (!IsCheckedOut)
      {
        return false;
      }

      IsCheckedOut = false;
      return true;
    }
  }

  /// <summary>
  /// One handle per load batch; the finalizer releases each valid handle so the loaded asset can be
  /// unloaded.
  /// </summary>
  private List<AsyncOperationHandle<GameObject>> m_addressableHandleList; // needed for *unloading* Addressable objects after instantiation
  private string m_sAddress;
  private string m_sBaseName = "";
  private Transform m_parent;
  private int m_nNameUseCount = 0;

  private bool m_bIsLoading = false;
  private Action<BaseCachedObject<T>, T> m_customObjectInitAction = null;
  /// <summary>Constructor for basic project-friendly object cacheing; this approach allows the use of Addressable assets.</summary>
  public BaseCachedObject(string _sAddress, Transform _parent, bool _bIsMasterPool, Action<BaseCachedObject<T>, T> _customObjectInitAction)
  {
    m_sAddress = _sAddress;
    m_parent = _parent;
    m_addressableHandleList = new List<AsyncOperationHandle<GameObject>>(32);
    m_sBaseName = StringUtils.CalcFNameWithoutExtension(_sAddress);
    m_bIsMasterPool = _bIsMasterPool;
    m_customObjectInitAction = _customObjectInitAction;
  }

  /// <summary>
  /// Runs on the finalizer thread at an unpredictable time, so the handles are released on the
  /// main loop's next update.
  /// </summary>
  ~BaseCachedObject()
  {
    UniTask.Post(() =>
    {
      if (null != m_addressableHandleList)
      {
        m_addressableHandleList.ForEach(x =>
        {
          if (x.IsValid())
          {
            Addressables.Release(x);
          }
        });
        m_addressableHandleList.Clear();
        m_addressableHandleList = null;
      }

      m_customObjectInitAction = null;
      m_parent = null;
    });
  }

  protected void TrackAddressableHandle(AsyncOperationHandle<GameObject> _handle)
  {
    m_addressableHandleList.Add(_handle);
  }

  /// <summary>Address on which this object was loaded.</summary>
  protected string Address
  {
    get { return m_sAddress; }
  }

  /// <summary>Parent object this was instantiated under.</summary>
  protected Transform Parent
  {
    get { return m_parent; }
  }

  /// <summary>Base name of instantiated objects (common 'type' of the object not its instance name).</summary>
  protected string BaseName
  {
    get { return m_sBaseName; }
  }

  /// <summary>Calculate good base/instance names (when applicable, using BaseName, which reflects common name of the instance object's 'type') and advance the name counter.</summary>
  protected string CalcAndAdvanceInstanceName()
  {
    if (!ShouldIncrementNames)
    {
      return BaseName;
    }

    // For example BaseName "Enemy" gives "Enemy 0", then "Enemy 1", and so on; the counter goes
    // back to zero only in ClearAllObjectsInternal.
    Utf16ValueStringBuilder sb = ZString.CreateStringBuilder();
    sb.Append(BaseName);
    sb.Append(" ");
    sb.Append(m_nNameUseCount);
    m_nNameUseCount++;
    string sNextInstanceName = sb.ToString();

    return sNextInstanceName;
  }

  /// <summary>Getter, is currently loading?</summary>
  public bool IsLoading => m_bIsLoading;

  /// <summary>Getter, false unless finished loading A-OK.</summary>
  public bool IsReady
  {
    get
    {
      if (m_bIsLoading)
      {
        return false;
      }

      if (IsAnyObjectNull)
      {
        return false;
      }
      return true;
    }
  }

  /// <summary>Get the currently expected maximum object count.</summary>
  public abstract int CurrentExpectedMaxObjectCount { get; }

  /// <summary>Whether should increment the object name or not.</summary>
  protected abstract bool ShouldIncrementNames { get; }

  /// <summary>
  /// The return value is UniTaskVoid, so callers cannot await the load; they have to poll IsLoading
  /// or IsReady.
  /// </summary>
  protected async UniTaskVoid StartLoading()
  {
    m_bIsLoading = true;

    if (typeof(T) == typeof(GameObject))
    {
      await LoadObjectAsGameObject();
    }
    else if (typeof(Component).IsAssignableFrom(typeof(T)))
    {
      await LoadObjectAsComponent();
    }
    else
    {
      Debug.LogError($"m_object type mismatch for Address {Address}: {typeof(T)}! (expected Component assignable)");
      m_bIsLoading = false;
      return;
    }

    // Not reached if a load throws, and then m_bIsLoading stays true, so RequestReload and
    // RequestClearAllObjects keep refusing.
    AssertObjectLoaded();

    m_bIsLoading = false;
  }

  /// <summary>Start async loading and set loading flag.</summary>
  protected void DoLoad()
  {
    StartLoading();
  }

  /// <summary>Reload object(s) if necessary, do nothing if object[not array](s) already present (check individually), do nothing if currently loading.</summary>
  public bool RequestReload()
  {
    if (IsLoading)
    {
      return false;
    }

    // Returning true here means the objects are already present; a reload that does start returns
    // TryReload's result instead.
    if (!IsAnyObjectNull)
    {
      return true;
    }

    return TryReload();
  }

  /// <summary>Call after creating each object.</summary>
  protected void CommonPerObjectInit(T _target)
  {
    if (IsMasterPool)
    {
      bool bSuccess = SetAsMasterPoolIndividual(_target);
      if (!bSuccess)
      {
        Debug.LogWarning($"SetAsMasterPool failed for Address {Address}! Target type: {typeof(T)} may not implement IPoolSlave?");
      }
    }

    if (null != m_customObjectInitAction)
    {
      m_customObjectInitAction(this, _target);
    }
  }

  /// <summary>Check with at least one free objects currently available.</summary>
  public bool CanCheckOutAnyObject => FreeObjectCount > 0;

  /// <summary>Get currently available free object count.</summary>
  public abstract int FreeObjectCount { get; }

  /// <summary>INTERNAL: Check-out free objects of given count.</summary>
  protected abstract T[] RequestCheckOutInternal(int _nRequestCount);

  /// <summary>Check-out free objects of given count if available.</summary>
  public T[] RequestCheckOut(int _nRequestCount)
  {
    if (_nRequestCount < 1)
    {
      Debug.LogError($"Bad _nRequestCount: {_nRequestCount}!");
      return null;
    }

    // Counting free objects walks the whole pool, so the result is kept in a local to avoid
    // counting twice.
    int nAvailableObjectCount = Mathf.Min(_nRequestCount, FreeObjectCount);

    if (nAvailableObjectCount < _nRequestCount)
    {
      Debug.LogWarning(
          $"Insufficent free objects available to full meet requested count ({nAvailableObjectCount}/{_nRequestCount})! " +
          "Consider using FreeObjectCount to check free count before making request.");
    }

    // A zero count gives null rather than an empty array, so callers need a null check.
    if (0 == nAvailableObjectCount)
    {
      return null;
    }

    // The full requested count is passed on, and the subclass clamps it to the free count again.
    return RequestCheckOutInternal(_nRequestCount);
  }

  /// <summary>INTERNAL: Check-out single free object.</summary>
  protected abstract T RequestCheckOutInternalSingle();

  /// <summary>Check-out single free object if available.</summary>
  public T RequestCheckOutSingle()
  {
    if (0 == FreeObjectCount)
    {
      Debug.Log("No free objects! " + BaseName);
      // default(T) is null for these reference types, so an empty pool gives null rather than
      // throwing.
      return default(T);
    }
    else
    {
      return RequestCheckOutInternalSingle();
    }
  }

  /// <summary>Recall all objects from all previous check-outs, bringing object availability back up to maximum.</summary>
  public void RequestRecallAll()
  {
    RecallAllInternal();
  }

  private void RecallAllInternal()
  {
    if (typeof(T) == typeof(GameObject))
    {
      RecallAllAsGameObject();
    }
    else
    {
      RecallAllAsComponent();
    }
  }

  /// <summary>INTERNAL: Recall all.</summary>
  protected abstract void RecallAllAsGameObject();

  /// <summary>INTERNAL: Recall single targeted object, does nothing if target not found or is already recalled.</summary>
  protected abstract bool RecallTargetAsGameObject(T _target);

  /// <summary>INTERNAL: Recall all.</summary>
  protected abstract void RecallAllAsComponent();

  /// <summary>INTERNAL: Recall single targeted object, does nothing if target not found or is already recalled.</summary>
  protected abstract bool RecallTargetAsComponent(T _target);

  /// <summary>Recall targeted object, returns whether object was valid to recall.</summary>
  public bool RequestRecallTarget(T _target)
  {
    return RecallTargetInternal(_target);
  }

  private bool RecallTargetInternal(T _target)
  {
    if (typeof(T) == typeof(GameObject))
    {
      return RecallTargetAsGameObject(_target);
    }
    else
    {
      return RecallTargetAsComponent(_target);
    }
  }

  private static void CommitObjectRecall(ObjectMetadata _metadata)
  {
    if (null == _metadata)
    {
      return;
    }

    _metadata.RequestRecall();
  }

  protected static readonly Action<ObjectMetadata, Transform> s_RecallAsGameObjectIndividualDelegate = RecallAsGameObjectIndividual;
  protected static void RecallAsGameObjectIndividual(ObjectMetadata _metadata, Transform _parent)
  {
    if (null == _metadata)
    {
      return;
    }

    GameObject gameObject = _metadata.Object as GameObject;
    if (null == gameObject)
    {
      return;
    }
    // Deactivate and reparent before clearing the flag, so an object is never free while it is
    // still active under a caller's parent.
    gameObject.SetActive(false);
    gameObject.transform.SetParent(_parent);

    CommitObjectRecall(_metadata);
  }

  protected static readonly Action<ObjectMetadata, Transform> s_RecallAsComponentIndividualDelegate = RecallAsComponentIndividual;
  protected static void RecallAsComponentIndividual(ObjectMetadata _metadata, Transform _parent)
  {
    if (null == _metadata)
    {
      return;
    }

    Component component = _metadata.Object as Component;
    if (null == component)
    {
      return;
    }
    component.SetActive(false);
    component.transform.SetParent(_parent);

    CommitObjectRecall(_metadata);
  }

  /// <summary>Destroy all internal objects (also recalled) and make ready for re-load.</summary>
  public bool RequestClearAllObjects()
  {
    if (IsLoading)
    {
      Debug.LogWarning($"Requested object clear during loading: {Address}");
      return false;
    }

    ClearAllObjectsInternal();
    return true;
  }

  private void ClearAllObjectsInternal()
  {
    if (typeof(T) == typeof(GameObject))
    {
      ClearAllObjectsAsGameObject();
    }
    else
    {
      ClearAllObjectsAsComponent();
    }

    // Clearing resets the counter, so objects loaded afterwards reuse names starting again from 0.
    m_nNameUseCount = 0;
  }

  /// <summary>INTERNAL: ClearAll.</summary>
  protected abstract void ClearAllObjectsAsGameObject();

  /// <summary>INTERNAL: ClearAll.</summary>
  protected abstract void ClearAllObjectsAsComponent();

  protected static void ClearObjectAsGameObjectIndividual(T _obj)
  {
    GameObject gameObject = _obj as GameObject;
    if (null == gameObject)
    {
      return;
    }

    GameObject.Destroy(gameObject);
  }

  protected static void ClearObjectAsComponentIndividual(T _obj)
  {
    Component component = _obj as Component;
    if (null == component)
    {
      return;
    }

    GameObject.Destroy(component.gameObject);
  }

  /// <summary>Whether this is a master pool.</summary>
  protected bool IsMasterPool
  {
    get { return m_bIsMasterPool; }
  }
  private bool m_bIsMasterPool = false;

  /// <summary>INTERNAL: Make cached objects into cloned objects.</summary>
  protected abstract bool SetAsMasterPoolInternal();

  /// <summary>INTERNAL: Try to set individual _gameObject as master pool, returns whether successful.</summary>
  protected bool SetAsMasterPoolIndividual(T _target)
  {
    // Objects that do not implement IPoolSlave are left unlinked, and the caller only logs a
    // warning.
    IPoolSlave<T> sporeGenerator = _target as IPoolSlave<T>;
    if (null == sporeGenerator)
    {
      return false;
    }
    sporeGenerator.MasterPool = this;
    return true;
  }

  protected abstract bool IsAnyObjectNull { get; }

  protected abstract UniTask LoadObjectAsGameObject();

  protected abstract UniTask LoadObjectAsComponent();

  protected abstract void AssertObjectLoaded();

  /// <summary>Reload, returns whether Reload started without issue.</summary>
  protected abstract bool TryReload();
}
/// <summary>
/// Single-object pool: at most one instance, and its name is always BaseName with no counter.
/// </summary>
public class CachedObject<T> : BaseCachedObject<T>
  where T : UnityEngine.Object
{
  ObjectMetadata m_metadata;

  /// <summary>Constructor for basic project-friendly object cacheing; this approach allows the use of Addressable assets.</summary>
  public CachedObject(string _sAddress, Transform _parent, bool _bIsMasterPool, Action<BaseCachedObject<T>, T> _customObjectInitAction = null) :
      base(_sAddress, _parent, _bIsMasterPool, _customObjectInitAction)
  {
    m_metadata = new ObjectMetadata();

    DoLoad();
  }

  ~CachedObject()
  {
    UniTask.Post(() =>
    {
      RequestClearAllObjects();

      m_metadata = null;
    });
  }

  protected override bool ShouldIncrementNames => false;

  private T Object
  {
    get { return m_metadata.Object; }
    // The name is set before storing, so both load paths name the object through
    // CalcAndAdvanceInstanceName.
    set
    {
      if (null != (object)value)
      {
        value.name = CalcAndAdvanceInstanceName();
      }
      m_metadata.Object = value;
    }
  }

  protected override bool IsAnyObjectNull
  {
    get { return m_metadata.IsObjectNull; }
  }

  public override int CurrentExpectedMaxObjectCount => 1;

  protected override async UniTask LoadObjectAsGameObject()
  {
    var tple = await AddressableUtils.LoadAndInstantiatePrefab(Address, Parent);
    Object = tple.Item1 as T;
    CommonPerObjectInit(Object);

    TrackAddressableHandle(tple.Item2);
  }

  protected override async UniTask LoadObjectAsComponent()
  {
    var tple = await AddressableUtils.LoadAndInstantiatePrefabWithComponent<Component>(Address, Parent);
    Object = tple.Item1 as T;
    CommonPerObjectInit(Object);

    TrackAddressableHandle(tple.Item2);
  }

  protected override void AssertObjectLoaded()
  {
  }

  protected override bool TryReload()
  {
    DoLoad();
    // Loading always continues in the background, so this returns false, meaning the object is not
    // present yet.
    return false;
  }

  public override int FreeObjectCount
  {
    get
    {
      if (m_metadata.CanCheckOut)
      {
        return 1;
      }
      else
      {
        return 0;
      }
    }
  }

  protected override T[] RequestCheckOutInternal(int _nRequestCount)
  {
    // Only one object exists, so any requested count above one still gives an array of at most one
    // element.
    bool bSuccess = m_metadata.RequestCheckOut();
    if (!bSuccess)
    {
      return null;
    }
    return new[] { m_metadata.Object };
  }

  protected override T RequestCheckOutInternalSingle()
  {
    bool bSuccess = m_metadata.RequestCheckOut();
    if (!bSuccess)
    {
      return null;
    }
    return m_metadata.Object;
  }

  protected override void RecallAllAsGameObject()
  {
    RecallAsGameObjectIndividual(m_metadata, Parent);
  }

  protected override bool RecallTargetAsGameObject(T _target)
  {
    if (Object != _target)
    {
      return false;
    }
    RecallAsGameObjectIndividual(m_metadata, Parent);
    return true;
  }

  protected override void RecallAllAsComponent()
  {
    RecallAsComponentIndividual(m_metadata, Parent);
  }

  protected override bool RecallTargetAsComponent(T _target)
  {
    if (Object != _target)
    {
      return false;
    }
    RecallAsComponentIndividual(m_metadata, Parent);
    return true;
  }

  protected override void ClearAllObjectsAsGameObject()
  {
    ClearObjectAsGameObjectIndividual(Object);
    Object = null;
  }

  protected override void ClearAllObjectsAsComponent()
  {
    ClearObjectAsComponentIndividual(Object);
    Object = null;
  }

  protected override bool SetAsMasterPoolInternal()
  {
    bool bSuccess = SetAsMasterPoolIndividual(Object);
    return bSuccess;
  }
}
/// <summary>
/// Growable pool of named instances; PreparingCount is the number of instances still to be
/// instantiated on the next load.
/// </summary>
public class CachedObjectList<T> : BaseCachedObject<T>
  where T : UnityEngine.Object
{
  private const int c_nDefaultCapacity = 16;
  private List<ObjectMetadata> m_metadataList;

  /// <summary>
  /// Limit whether clones can be created from already-idle instance templates.
  /// This isn't always right since it influences object initialization order (especially for networked identities)...
  /// NOTE: Because this only applies to already instantiated objects but false is always a safe fallback, this could always be experimentally default'ed to false...
  /// </summary>
  private const bool c_bDefaultIsSafeToCloneIdleInstances = true;
  private bool m_bIsSafeToCloneIdleInstances = c_bDefaultIsSafeToCloneIdleInstances;

  /// <summary>Tracks number of items in-queue for next instantiation; added to current extant list size to produce expected upcoming capacity.</summary>
  private int m_nPreparingCount = 0;

  /// <summary>Constructor for basic project-friendly object cacheing; this approach allows the use of Addressable assets.</summary>
  public CachedObjectList(
      string _sAddress,
      Transform _parent,
      int _nInitialCount,
      int _nCapacity = c_nDefaultCapacity,
      bool _bIsSafeToCloneIdleInstances = c_bDefaultIsSafeToCloneIdleInstances,
      bool _bIsMasterPool = false,
      Action<BaseCachedObject<T>, T> _customObjectInitAction = null) : base(_sAddress, _parent, _bIsMasterPool, _customObjectInitAction)
  {
    if (_nInitialCount < 1)
    {
      Debug.LogWarning($"_sAddress: {_sAddress} called with _nInitialCount: {_nInitialCount}; correcting to 1...");
      _nInitialCount = 1;
    }
    m_nPreparingCount = _nInitialCount;
    // Capacity is at least the initial count, so the first batch does not force the list to grow.
    _nCapacity = Mathf.Max(_nInitialCount, _nCapacity);
    m_bIsSafeToCloneIdleInstances = _bIsSafeToCloneIdleInstances;

    m_metadataList = new List<ObjectMetadata>(_nCapacity);

    DoLoad();
  }

  ~CachedObjectList()
  {
    UniTask.Post(() =>
    {
      RequestClearAllObjects();

      if (null != m_metadataList)
      {
        m_metadataList.Clear();
        m_metadataList = null;
      }
    });
  }

  protected override bool ShouldIncrementNames => true;

  /// <summary>Use with care, exposed in case you need to iterate the list of cached objects.</summary>
  public List<ObjectMetadata> MetadataList
  {
    get { return m_metadataList; }
  }

  protected override bool IsAnyObjectNull
  {
    get
    {
      if (null == m_metadataList || 0 == m_metadataList.Count)
      {
        return true;
      }
      for (int ii = 0; ii < m_metadataList.Count; ii++)
      {
        if (null == m_metadataList[ii] || m_metadataList[ii].IsObjectNull)
        {
          return true;
        }
      }
      return false;
    }
  }

  public override int CurrentExpectedMaxObjectCount
  {
    // Includes instances still loading, for example 4 present plus 3 preparing gives 7.
    get { return m_metadataList.Count + PreparingCount; }
  }

  /// <summary>Iterate the object list with an Action callback.</summary>
  public void IterateObjectList(Action<T> _iterateAction)
  {
    if (null == _iterateAction)
    {
      Debug.LogError("null _iterateAction!");
      return;
    }

    foreach (ObjectMetadata metadata in m_metadataList)
    {
      _iterateAction(metadata.Object);
    }
  }

  private bool IsSafeToCloneIdleInstances
  {
    get { return m_bIsSafeToCloneIdleInstances; }
  }

  public int PreparingCount
  {
    get { return m_nPreparingCount; }
  }

  /// <summary>Common Addressable loader/instantiate handler and handle AsOperationHandle<GameObject> to track for Release later.</summary>
  private async UniTask LoadAndInstantiateObjectCommon()
  {
    T templateObject = default(T);

    // If possible, clone from idle instances instead of loading new ones...
    if (IsSafeToCloneIdleInstances)
    {
      // Any free instance serves as the template, so the clones copy that instance's current
      // state, not the asset's state.
      foreach (var metadata in m_metadataList)
      {
        if (!metadata.CanCheckOut)
        {
          continue;
        }
        templateObject = metadata.Object;

        if (null != templateObject)
        {
          break;
        }
      }
    }

    T[] loadedObjs = null;

    // Clones of a template get no new Addressable handle, because the handle from the first load
    // already covers the asset.
    if (null != templateObject)
    {
      if (typeof(T) == typeof(GameObject))
      {
        loadedObjs = AddressableUtils.InstantiatePrefabArray(templateObject as GameObject, m_nPreparingCount, Parent) as T[];
      }
      else
      {
        Component[] clones = AddressableUtils.InstantiatePrefabArrayWithComponent<Component>(templateObject as Component, m_nPreparingCount, Parent);
        if (null != clones)
        {
          loadedObjs = Array.ConvertAll(clones, x => x as T);
        }
      }
    }
    else
    {
      // Go to Addressable.LoadAssetAsync...
      var event1 = await AddressableUtils.LoadAndInstantiatePrefabArray(Address, m_nPreparingCount, Parent);

      GameObject[] list = event1.Item1;
      if (null == list)
      {
        Debug.LogError($"Empty array GameObject returned Address {Address}!");
      }
      else
      {
        if (typeof(T) == typeof(GameObject))
        {
          loadedObjs = list as T[];

          TrackAddressableHandle(event1.Item2);
        }
        else
        {
          T[] templates = new T[list.Length];
          bool bNullComponent = false;
          for (int ii = 0; ii < list.Length; ii++)
          {
            // Stops at the first instance without T; the whole batch is then rejected, and the
            // instances already created stay untracked in the scene.
            templates[ii] = list[ii].GetComponent<T>();
            if (null == templates[ii])
            {
              bNullComponent = true;
              break;
            }
          }
          if (bNullComponent)
          {
            Debug.LogError($"GameObject array was missing component of type {typeof(T)} for Address {Address}!");
          }
          else
          {
            loadedObjs = templates;

            TrackAddressableHandle(event1.Item2);
          }
        }
      }
    }

    if (null == loadedObjs)
    {
      Debug.LogError($"LoadAndInstantiateObjectCommon failed for Address {Address}!");
      return;
    }

    foreach (T loadedObj in loadedObjs)
    {
      ObjectMetadata metadata = new ObjectMetadata(loadedObj, CalcAndAdvanceInstanceName());
      CommonPerObjectInit(metadata.Object);

      m_metadataList.Add(metadata);
    }

    // For example 5 preparing and 5 loaded gives 0; a larger batch than expected is clamped to 0
    // and logged.
    int nNewPreparingCount = this.m_nPreparingCount - loadedObjs.Length;
    if (0 > nNewPreparingCount)
    {
      Debug.LogError($"nNewPreparingCount fell below zero: {nNewPreparingCount}!");
      nNewPreparingCount = 0;
    }
    m_nPreparingCount = nNewPreparingCount;
  }

  protected override async UniTask LoadObjectAsGameObject()
  {
    await LoadAndInstantiateObjectCommon();
  }

  protected override async UniTask LoadObjectAsComponent()
  {
    await LoadAndInstantiateObjectCommon();
  }

  protected override void AssertObjectLoaded()
  {
    if (null == m_metadataList)
    {
      Debug.LogError($"null list for Address {Address}!");
      return;
    }

    m_metadataList.ForEach(x =>
    {
    });
  }

  /// <summary>Increase max object count to given new request count if higher than current count, loading additional object(s); note current objects are not purged (call RequestClearAllObjects() first).</summary>
  public bool GrowMaxObjectCount(int _nNewRequestCount)
  {
    if (_nNewRequestCount <= CurrentExpectedMaxObjectCount)
    {
      return true;
    }

    if (IsLoading)
    {
      return false;
    }

    // Only the shortfall is queued, for example a request of 10 against 6 expected gives 4
    // preparing.
    m_nPreparingCount = _nNewRequestCount - CurrentExpectedMaxObjectCount;
    DoLoad();

    // False means the growth has only started; the new objects appear once the background load
    // finishes.
    return false;
  }

  protected override bool TryReload()
  {
    // Entries whose objects were destroyed are dropped and as many loaded again; an emptied list
    // loads one.
    int nCount = Mathf.Max(1, CurrentExpectedMaxObjectCount);
    m_metadataList.RemoveAll(x => null == x || x.IsObjectNull);
    return GrowMaxObjectCount(nCount);
  }

  public override int FreeObjectCount
  {
    get
    {
      int nFreeObjectCount = 0;
      for (int ii = 0; ii < m_metadataList.Count; ii++)
      {
        if (m_metadataList[ii].CanCheckOut)
        {
          nFreeObjectCount++;
        }
      }
      return nFreeObjectCount;
    }
  }

  protected override T[] RequestCheckOutInternal(int _nRequestCount)
  {
    int nAvailableObjectCount = Mathf.Min(_nRequestCount, FreeObjectCount);
    T[] ret = new T[nAvailableObjectCount];

    int nIndex = 0;
    foreach (ObjectMetadata metadata in m_metadataList)
    {
      // RequestCheckOut itself both tests and claims each object, so objects already in use are
      // skipped without a separate check.
      bool bSuccess = metadata.RequestCheckOut();
      if (bSuccess)
      {
        ret[nIndex++] = metadata.Object;
        if (nIndex >= nAvailableObjectCount)
        {
          break;
        }
      }
    }

    return ret;
  }

  protected override T RequestCheckOutInternalSingle()
  {
    foreach (ObjectMetadata metadata in m_metadataList)
    {
      bool bSuccess = metadata.RequestCheckOut();
      if (bSuccess)
      {
        return metadata.Object;
      }
    }
    return null;
  }

  private bool RecallTargetCommon(T _target, Action<ObjectMetadata, Transform> _recallAction)
  {
    bool bFound = false;

    foreach (ObjectMetadata metadata in m_metadataList)
    {
      // Compares with the Unity overload, so an object that has been destroyed also matches a null
      // target.
      if (metadata.Object != _target)
      {
        continue;
      }

      _recallAction(metadata, Parent);

      bFound = true;
      break;
    }

    return bFound;
  }

  protected override void RecallAllAsGameObject()
  {
    m_metadataList.ForEach(x => RecallAsGameObjectIndividual(x, Parent));
  }

  protected override bool RecallTargetAsGameObject(T _target)
  {
    return RecallTargetCommon(_target, s_RecallAsGameObjectIndividualDelegate);
  }

  protected override void RecallAllAsComponent()
  {
    m_metadataList.ForEach(x => RecallAsComponentIndividual(x, Parent));
  }

  protected override bool RecallTargetAsComponent(T _target)
  {
    return RecallTargetCommon(_target, s_RecallAsComponentIndividualDelegate);
  }

  /// <summary>Common ClearAllObjects, applying given Action to each object in the metadata list before clearing it.</summary>
  private void ClearAllObjectsCommon(Action<T> _clearAction)
  {
    foreach (ObjectMetadata metadata in m_metadataList)
    {
      _clearAction(metadata.Object);
    }
    // The list is emptied but the Addressable handles remain tracked until the finalizer runs.
    m_metadataList.Clear();
  }

  protected override void ClearAllObjectsAsGameObject()
  {
    ClearAllObjectsCommon(ClearObjectAsGameObjectIndividual);
  }

  protected override void ClearAllObjectsAsComponent()
  {
    ClearAllObjectsCommon(ClearObjectAsComponentIndividual);
  }

  protected override bool SetAsMasterPoolInternal()
  {
    // Set all as master pool...
    foreach (ObjectMetadata metadata in m_metadataList)
    {
      bool bSuccess = SetAsMasterPoolIndividual(metadata.Object);
      if (!bSuccess)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>Export just the object list with no Metadata for external use where checkout is not required (just be careful, any manual destroy call will destroy the actual underlying object!).</summary>
  public List<T> ExportObjectList()
  {
    // The returned list is a new list, so changing it does not change the pool, but the objects in
    // it are shared.
    List<T> ret = new List<T>(m_metadataList.Count);

    foreach (ObjectMetadata metadata in m_metadataList)
    {
      ret.Add(metadata.Object);
    }

    return ret;
  }
}
