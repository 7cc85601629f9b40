// Stand-in for Unity's Visual Effect Graph (UnityEngine.VFX): plain, no particles are simulated (none are ever alive).
// A visual effect holds its play rate and the float properties set on it; events are named by id.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object
    {
        public static readonly int PlayEventID = EventIDs.Of("OnPlay");
        public static readonly int StopEventID = EventIDs.Of("OnStop");
    }

    public class VisualEffect : Behaviour
    {
        [SerializeField] string m_InitialEventName = "OnPlay";
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public float playRate { get; set; } = 1f;
        public int initialEventID => EventIDs.Of(m_InitialEventName);
        public int aliveParticleCount => 0;

        public bool HasFloat(string name) => name != null && m_Floats.ContainsKey(name);
        public void SetFloat(string name, float f) => m_Floats[name] = f;
        public void SendEvent(int eventNameID) { }
        public void Play() => SendEvent(VisualEffectAsset.PlayEventID);
        public void Stop() => SendEvent(VisualEffectAsset.StopEventID);
    }

    static class EventIDs
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        internal static int Of(string name)
        {
            name = name ?? "";
            lock (s_ids) { if (!s_ids.TryGetValue(name, out var id)) s_ids[name] = id = s_ids.Count + 1; return id; }
        }
    }
}
