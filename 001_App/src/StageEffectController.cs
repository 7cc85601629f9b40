/*
 * Drives one stage effect, made of particle systems and visual effects, in the mode given by
 * ControlType. Register hands the launcher a first-time initializer, an initializer, and an update
 * picked from the mode. The first-time initializer waits for WorldObjects and then binds the
 * camera or player as target. Tracking modes move the object to the target plus a rotated offset.
 * Distance modes switch emission by horizontal distance. The zone-event mode sets emission from
 * playOnAwake at initialization and afterwards only through OnEmissionEvent.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.VFX;
using UniRx;
using Rensaren.GameFrame;
using App;
using App.Core;

[AddComponentMenu("App/Launcher/Cartridge/StageEffectController")]
public partial class StageEffectController : LauncherCartridgeBase<StageEffectController> {
  /// <summary>
  /// right, up and forward lie along the target's own axes and are rotated with it; worldOffset is
  /// added unrotated.
  /// </summary>
  [System.Serializable]
  public struct Offset {
    public float right;
    public float up;
    public float forward;
    public Vector3 worldOffset;

    public static Offset zero { get {
        return new Offset {
          right = 0f,
          up = 0f,
          forward = 0f,
          worldOffset = Vector3.zero
        };
      }
    }
  }

  /// <summary>
  /// TrackingMainCamera and EmissionOnPlayerDistance find their own target; Tracking and
  /// EmissionOnDistance stay idle until SetTarget or SetTrackingObject supplies one.
  /// </summary>
  public enum ControlType {
    None,
    TrackingMainCamera,
    Tracking,
    EmissionOnPlayerDistance,
    EmissionOnDistance,
    EmissionWithZoneEvent
  }

  /// <summary>
  /// Struct copies share the event arrays instead of duplicating them.
  /// </summary>
  public struct StageEffectData {
    public ControlType controlType;
    public DataTableEffect.ID effectId;
    public Offset offset;
    public float visibleDistance;
    public bool playOnAwake;
    public ZoneEvent[] enableEmissionEvents;
    public ZoneEvent[] disableEmissionEvents;
  }

  [SerializeField]
  ControlType m_controlType = ControlType.None;
  [SerializeField]
  DataTableEffect.ID m_effectId = DataTableEffect.ID.NONE;
  [SerializeField]
  bool m_effectNode = false;
  [SerializeField]
  Offset m_offset = Offset.zero;
  /// <summary>
  /// Not serialized; both updates return early while this is null.
  /// </summary>
  Transform m_targetObject = null;
  [SerializeField]
  float m_visibleDistance = 80f;
  [SerializeField]
  bool m_playOnAwake = true;
  [SerializeField]
  ZoneEvent[] m_enableEmissionEvents = null;
  [SerializeField]
  ZoneEvent[] m_disableEmissionEvents = null;
  [SerializeField]
  ParticleSystem[] m_particleSystems = null;
  [SerializeField]
  VisualEffectWithIsEmissing[] m_visualEffects = null;

  public bool IsEffectNode {
    get { return m_effectNode; }
  }
  /// <summary>
  /// None and EmissionWithZoneEvent get the empty update, since zone mode reacts only to
  /// OnEmissionEvent.
  /// </summary>
  Action<float> updateByType {
    get {
      switch (m_controlType) {
      case ControlType.None:
        return _lateUpdate;
      case ControlType.TrackingMainCamera:
      case ControlType.Tracking:
        return TrackingUpdate;
      case ControlType.EmissionOnPlayerDistance:
      case ControlType.EmissionOnDistance:
        return EmissionOnDistanceUpdate;
      case ControlType.EmissionWithZoneEvent:
        return _lateUpdate;
      default:
        return _lateUpdate;
      }
    }
  }

  /// <summary>
  /// Replaces every setting except the effect ID, the particle systems and the visual effects.
  /// </summary>
  public void SetOverrideData(
    ControlType _controlType,
    Offset _offset,
    float _visibleDistance,
    bool _playOnAwake,
    ZoneEvent[] _enableEmissionEvents,
    ZoneEvent[] _disableEmissionEvents
  ) {
    m_controlType = _controlType;
    m_offset = _offset;
    m_visibleDistance = _visibleDistance;
    m_playOnAwake = _playOnAwake;
    m_enableEmissionEvents = _enableEmissionEvents;
    m_disableEmissionEvents = _disableEmissionEvents;
  }

  public StageEffectData GetStageEffectData() {
    return new StageEffectData {
      controlType = m_controlType,
      effectId = m_effectId,
      offset = m_offset,
      visibleDistance = m_visibleDistance,
      playOnAwake = m_playOnAwake,
      enableEmissionEvents = m_enableEmissionEvents,
      disableEmissionEvents = m_disableEmissionEvents
    };
  }

  public override void Register() {
    // updateByType is evaluated once here, so the passed update does not follow a later change to
    // m_controlType.
    Entry(
      _firstTimeInitialize,
      _initialize,
      null,
      null,
      null,
      null,
      null,
      null,
      updateByType
    );
  }
  void _firstTimeInitialize(Unit a) {
    AsyncFirstInitialize().Forget();
  }
  /// <summary>
  /// Runs as a fire-and-forget task, so the target can stay null for several frames. Modes other
  /// than the two below leave m_targetObject untouched.
  /// </summary>
  async UniTaskVoid AsyncFirstInitialize() {
    // WorldObjectsの初期化を待つ
    if (!WorldObjects.isInstancing || !WorldObjects.Instance.IsReady()) {
      await UniTask.WaitUntil(() => WorldObjects.isInstancing && WorldObjects.Instance.IsReady());
    }

    switch (m_controlType) {
      case ControlType.TrackingMainCamera:
        if (WorldObjects.Instance.camera == null) {
          await UniTask.WaitUntil(() => WorldObjects.Instance.camera != null);
        }
        m_targetObject = WorldObjects.Instance.camera.transform;
        break;
      case ControlType.EmissionOnPlayerDistance:
        if (WorldObjects.Instance.player == null) {
          await UniTask.WaitUntil(() => WorldObjects.Instance.player != null);
        }
        m_targetObject = WorldObjects.Instance.player.transform;
        break;
    }
  }
  /// <summary>
  /// Acts only in zone-event mode, where playOnAwake sets each particle system's playOnAwake and
  /// emission and plays or stops each visual effect. Both arrays must be assigned in this mode,
  /// because they are iterated without a null check.
  /// </summary>
  void _initialize(bool a) {
    if (m_controlType == ControlType.EmissionWithZoneEvent) {
      foreach (var particleSystem in m_particleSystems) {
        var main = particleSystem.main;
        main.playOnAwake = m_playOnAwake;
        var emission = particleSystem.emission;
        emission.enabled = m_playOnAwake;
      }

      foreach (var visualEffect in m_visualEffects) {
        if (m_playOnAwake) {
          visualEffect.Play();
        } else {
          visualEffect.Stop();
        }
      }
    }
  }
  void _lateUpdate(float deltaTime) {}
  public void SetTarget(Transform target) {
    m_targetObject = target;
  }
  void TrackingUpdate(float deltaTime) {
    if (m_targetObject == null) {
      return;
    }

    transform.position = m_targetObject.position;
    // The three offset terms rotate (right, up, forward) by the target's pitch and then its yaw,
    // ignoring roll. Example: yaw 90, pitch 0, forward 2 gives X = 2·cos0·sin90 = 2, Y = −2·sin0 =
    // 0, Z = 2·cos90·cos0 = 0, which is 2 along world +X, the target's facing.
    transform.position += new Vector3(CalcOffsetX(), CalcOffsetY(), CalcOffsetZ());
    transform.position += m_offset.worldOffset;
  }
  public void SetTrackingObject(Transform trackingObject) {
    m_targetObject = trackingObject;
  }

  float CalcOffsetX() {
    float y_sin = Mathf.Sin(m_targetObject.eulerAngles.y * Mathf.Deg2Rad);
    float right = m_offset.right * Mathf.Cos(m_targetObject.eulerAngles.y * Mathf.Deg2Rad);
    float up = m_offset.up * Mathf.Sin(m_targetObject.eulerAngles.x * Mathf.Deg2Rad) * y_sin;
    float forward = m_offset.forward * Mathf.Cos(m_targetObject.eulerAngles.x * Mathf.Deg2Rad) * y_sin;

    return up + right + forward;
  }
  float CalcOffsetY() {
    float up = m_offset.up * Mathf.Cos(m_targetObject.eulerAngles.x * Mathf.Deg2Rad);
    float forward = m_offset.forward * Mathf.Sin(m_targetObject.eulerAngles.x * Mathf.Deg2Rad) * -1;

    return forward + up;
  }
  float CalcOffsetZ() {
    float y_cos = Mathf.Cos(m_targetObject.eulerAngles.y * Mathf.Deg2Rad);
    float right = m_offset.right * Mathf.Sin(m_targetObject.eulerAngles.y * Mathf.Deg2Rad) * -1;
    float up = m_offset.up * y_cos * Mathf.Sin(m_targetObject.eulerAngles.x * Mathf.Deg2Rad);
    float forward = m_offset.forward * y_cos * Mathf.Cos(m_targetObject.eulerAngles.x * Mathf.Deg2Rad);

    return up + right + forward;
  }

  /// <summary>
  /// Compares squared X/Z distance with the squared radius, so height is ignored. Example: a gap of
  /// 30 on X and 40 on Z gives 2500, which is at most 80² = 6400, so emission turns on.
  /// </summary>
  void EmissionOnDistanceUpdate(float deltaTime) {
    if (m_targetObject == null) {
      return;
    }

    var distance = m_targetObject.position - transform.position;
    var isEmissionOperation = (Mathf.Pow(distance.x, 2) + Mathf.Pow(distance.z, 2)) <= Mathf.Pow(m_visibleDistance, 2);

    foreach (var particleSystem in m_particleSystems) {
      if (isEmissionOperation) {
        if (!particleSystem.emission.enabled) {
          var emission = particleSystem.emission;
          emission.enabled = true;
        }
      }
      if (!isEmissionOperation) {
        if (particleSystem.emission.enabled) {
          var emission = particleSystem.emission;
          emission.enabled = false;
        }
      }
    }

    // The method returns after the first play or stop it sends, so at most one visual effect
    // changes per call and the others follow on later updates.
    foreach (var visualEffect in m_visualEffects) {
      if (isEmissionOperation && !visualEffect.Emissing) {
        visualEffect.Play();
        return;
      }
      if (!isEmissionOperation && visualEffect.Emissing) {
        visualEffect.Stop();
        return;
      }
    }
  }
  /// <summary>
  /// Checks the enable list before the disable list, and the first match applies to every non-null
  /// particle system and visual effect. If either list is null nothing happens, and an event in
  /// both lists only enables.
  /// </summary>
  public void OnEmissionEvent(ZoneEvent zoneEvent) {
    if (zoneEvent == null) {
      return;
    }
    if (m_enableEmissionEvents == null || m_disableEmissionEvents == null) {
      return;
    }

    foreach (var enableEvent in m_enableEmissionEvents) {
      if (enableEvent != zoneEvent) {
        continue;
      }

      if (m_particleSystems != null) {
        foreach (var particleSystem in m_particleSystems) {
          if (particleSystem == null) {
            continue;
          }
          var emission = particleSystem.emission;
          emission.enabled = true;
        }
      }
      if (m_visualEffects != null) {
        foreach (var visualEffect in m_visualEffects) {
          if (visualEffect == null) {
            continue;
          }
          visualEffect.Play();
        }
      }
      return;
    }

    foreach (var disableEvent in m_disableEmissionEvents) {
      if (disableEvent != zoneEvent) {
        continue;
      }
      
      if (m_particleSystems != null) {
        foreach (var particleSystem in m_particleSystems) {
          if (particleSystem == null) {
            continue;
          }
          var emission = particleSystem.emission;
          emission.enabled = false;
        }
      }
      if (m_visualEffects != null) {
        foreach (var visualEffect in m_visualEffects) {
          if (visualEffect == null) {
            continue;
          }
          visualEffect.Stop();
        }
      }
      return;
    }
  }
}
