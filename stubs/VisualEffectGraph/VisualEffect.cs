// Stand-in for Unity's Visual Effect Graph (UnityEngine.VFX): plain, no particles are simulated (none are ever alive).
// A visual effect holds its play rate and the float properties set on it; events are named by their shader property id.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object
    {
        public static readonly int PlayEventID = Shader.PropertyToID("OnPlay");
        public static readonly int StopEventID = Shader.PropertyToID("OnStop");
    }

    public class VisualEffect : Behaviour
    {
        [SerializeField] string m_InitialEventName = "OnPlay";
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public float playRate { get; set; } = 1f;
        public int initialEventID => Shader.PropertyToID(m_InitialEventName ?? "");
        public int aliveParticleCount => 0;

        public bool HasFloat(string name) => name != null && m_Floats.ContainsKey(name);
        public void SetFloat(string name, float f) => m_Floats[name] = f;
        public void SendEvent(int eventNameID) { }
        public void Play() => SendEvent(VisualEffectAsset.PlayEventID);
        public void Stop() => SendEvent(VisualEffectAsset.StopEventID);
    }
}
