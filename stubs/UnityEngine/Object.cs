// Stand-in for UnityEngine.Object, ScriptableObject and the engine's null rules (a destroyed object == null).
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        // The engine's own state, held in properties (their backing fields are private), so that reflection over an object's
        // non-public fields (App copies a component's fields that way) finds none of it, as in the engine.
        internal bool m_destroyed { get; set; }
        internal bool m_awoken { get; set; }
        internal bool m_enabledCalled { get; set; }
        internal bool m_started { get; set; }
        internal int m_id { get; } = --s_nextId;
        internal string m_name { get; set; } = "";
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_name;
        internal virtual void SetName(string n) => m_name = n ?? "";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => World.Destroy(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
        /// object, unlike Unity, which refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => World.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => World.DontDestroyOnLoad(target);

        public static Object Instantiate(Object original) => World.Instantiate(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)World.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)World.Instantiate(original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)World.Instantiate(original, parent, instantiateInWorldSpace);

        public static T FindObjectOfType<T>() where T : Object { var l = World.Find(typeof(T), true); return l.Count > 0 ? (T)l[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object => World.Find(typeof(T), false).ConvertAll(o => (T)o).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)World.CreateScriptable(typeof(T), true);
    }
}
