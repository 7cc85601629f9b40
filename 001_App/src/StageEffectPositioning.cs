/*
 * Replaces itself with a stage effect built on first initialization. It tries the assigned prefab
 * first, then a free object from the effect pool, then an Addressables load of the effect ID's
 * prefab address, and logs an error if all three yield nothing. The new object's
 * StageEffectController receives these settings through SetOverrideData. The object then takes
 * this one's parent, local transform, sibling index and name before this GameObject is destroyed.
 * SetStageEffectData goes the other way and reads a controller's settings into these fields.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;
using Rensaren.GameFrame;
using App;
using App.Core;

[AddComponentMenu("App/Launcher/Cartridge/StageEffectPositioning")]
public class StageEffectPositioning : LauncherCartridgeBase<StageEffectPositioning> {
  [SerializeField]
  DataTableEffect.ID effectId = DataTableEffect.ID.NONE;
  [SerializeField]
  StageEffectController.ControlType controlType;
  [SerializeField]
  StageEffectController.Offset offset;
  [SerializeField]
  float visibleDistance;
  [SerializeField]
  bool playOnAwake;
  [SerializeField]
  ZoneEvent[] enableEmissionEvents;
  [SerializeField]
  ZoneEvent[] disableEmissionEvents;
  [SerializeField]
  GameObject effectPrefab = null;
  
  public override void Register() {
    Entry(
      _firstTimeInitialize,
      _initialize
    );
  }
  void _firstTimeInitialize(Unit a) {
    CreateStageEffect().Forget();
  }
  /// <summary>
  /// Each fallback is tried only if the previous one returned null, and the awaits can delay the
  /// replacement by frames.
  /// </summary>
  async UniTaskVoid CreateStageEffect() {
    GameObject stageEffectObject = CreateStageEffectFromPrefabReference();
    if (stageEffectObject == null) {
      stageEffectObject = await CreateStageEffectFromPool();
    }
    if (stageEffectObject == null) {
      stageEffectObject = await CreateStageEffectFromAddressable();
    }
    if (stageEffectObject == null) {
      Debug.LogError($"Can't create [{gameObject.name}]");
      return;
    }

    // When the created object has no StageEffectController, it is destroyed and this component
    // stays in the scene.
    var stageEffectController = stageEffectObject.GetComponent<StageEffectController>();
    if (stageEffectController == null) {
      Debug.LogError($"Can't get component [{gameObject.name}]");
      Destroy(stageEffectObject);
      return;
    }

    // effectId is not passed; the controller keeps the effect ID it already has.
    stageEffectController.SetOverrideData(
      controlType,
      offset,
      visibleDistance,
      playOnAwake,
      enableEmissionEvents,
      disableEmissionEvents
    );

    // Taking the parent first lets the copied local values place the object exactly where this one
    // was, at the same sibling position.
    stageEffectObject.transform.SetParent(transform.parent);
    stageEffectObject.transform.localPosition = transform.localPosition;
    stageEffectObject.transform.localRotation = transform.localRotation;
    stageEffectObject.transform.localScale = transform.localScale;
    stageEffectObject.transform.SetSiblingIndex(transform.GetSiblingIndex());
    stageEffectObject.name = $"{gameObject.name}";

    Destroy(gameObject);
  }
  GameObject CreateStageEffectFromPrefabReference() {
    if (effectPrefab == null) {
      return null;
    }

    return Instantiate(effectPrefab);
  }
  /// <summary>
  /// Waits for the pool manager, for the effect pool to be registered and for it to finish loading.
  /// It checks out an object only when the pool reports a free one for effectId, and otherwise
  /// returns null so the caller falls back to Addressables.
  /// </summary>
  async UniTask<GameObject> CreateStageEffectFromPool() {
    if (!DataTableAddressablePoolManager.isInstancing ||
        !DataTableAddressablePoolManager.Instance.IsReady()) {
          await UniTask.WaitUntil(() => DataTableAddressablePoolManager.isInstancing &&
                                        DataTableAddressablePoolManager.Instance.IsReady());
    }

    // 設定されていなければ, ロード済みの可能性もあるので内容を確認
    if (DataTableAddressablePoolManager.Instance.IsPoolRegistered<DataTableAddressablePoolEffect>() == false) {
      await UniTask.WaitUntil(() => DataTableAddressablePoolManager.Instance.IsPoolRegistered<DataTableAddressablePoolEffect>());
    }
    var effectPool = DataTableAddressablePoolManager.Instance.GetPool<DataTableAddressablePoolEffect>() as DataTableAddressablePoolEffect;
    if (effectPool.IsLoading) {
      await UniTask.WaitWhile(() => effectPool.IsLoading);
    }
    if (effectPool.CheckFreeObjectCount(effectId) <= 0) {
      return null;
    }

    return effectPool.RequestCheckOutSingle(effectId);
  }
  /// <summary>
  /// Waits for DataTable, then instantiates the prefab at the effect's address; the first tuple
  /// item is taken as the instance.
  /// </summary>
  async UniTask<GameObject> CreateStageEffectFromAddressable() {
    if (!DataTable.isInstancing || !DataTable.Instance.IsReady()) {
      await UniTask.WaitUntil(() => DataTable.isInstancing && DataTable.Instance.IsReady());
    }

    var tuple = await AddressableUtils.LoadAndInstantiatePrefab(
      DataTable.Instance.GetTable<DataTableEffect>().Data(effectId).prefabAddress
    );

    return tuple.Item1;
  }
  void _initialize(bool a) {}

  /// <summary>
  /// Copies every field from GetStageEffectData, effectId included; effectPrefab is left unchanged.
  /// </summary>
  public void SetStageEffectData(StageEffectController stageEffectController) {
    var param = stageEffectController.GetStageEffectData();

    controlType = param.controlType;
    effectId = param.effectId;
    offset = param.offset;
    visibleDistance = param.visibleDistance;
    playOnAwake = param.playOnAwake;
    enableEmissionEvents = param.enableEmissionEvents;
    disableEmissionEvents = param.disableEmissionEvents;
  }
}
