/*
 * Wraps a VisualEffect with a flag for whether it is emitting, so callers can tell whether a play
 * or stop event is still needed. The flag starts true only when the effect's initial event is the
 * play event, and Play and Stop set it as they send their events.
 */
using UnityEngine;
using UnityEngine.VFX;

public partial class StageEffectController {
  [System.Serializable]
  class VisualEffectWithIsEmissing {
    [SerializeField]
    VisualEffect m_visualEffect;
    [SerializeField]
    bool isEmissing;
    public bool Emissing { get { return isEmissing; } }

    public VisualEffectWithIsEmissing(VisualEffect visualEffect) {
      m_visualEffect = visualEffect;
      isEmissing = m_visualEffect.initialEventID == VisualEffectAsset.PlayEventID;
    }

    public void Play() {
      m_visualEffect.SendEvent(VisualEffectAsset.PlayEventID);
      isEmissing = true;
    }

    public void Stop() {
      m_visualEffect.SendEvent(VisualEffectAsset.StopEventID);
      isEmissing = false;
    }
  }
}
