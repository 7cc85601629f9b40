// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (engine messages are sent by StandIn.World).
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_isAsset;
        internal int m_scene, m_layer;
        internal string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset) { m_name = name ?? ""; m_isAsset = asset; World.Register(this); World.NewComponent(typeof(Transform), this); }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here; Unity rejects layer values outside 0 to 31.
        /// </summary>
        public int layer { get => m_layer; set => m_layer = value; }
        // Tests building a scene tag its camera "MainCamera" (Camera.main), as a scene file would.
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy { get { for (var t = transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false; return !m_destroyed; } }
        public void SetActive(bool value) => World.SetActive(this, value);

        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType);
        public T AddComponent<T>() where T : Component => (T)World.AddComponent(this, typeof(T));
        public Component GetComponent(Type type) { foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Collect<T>(false, false, false).ToArray();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = Collect<T>(true, false, includeInactive); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, false, includeInactive).ToArray();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Collect<T>(false, true, includeInactive).ToArray();
        // The first active object of that name; a path ("a/b") also names its parents, and a leading '/' a root.
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in World.s_gameObjects)
            {
                if (go.m_isAsset || go.m_destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform; bool ok = true;
                for (int i = parts.Length - 2; ok && i >= 0; i--) { t = t.m_parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.m_parent == null)) return go;
            }
            return null;
        }

        List<T> Collect<T>(bool children, bool parents, bool includeInactive)
        {
            var list = new List<T>();
            void Add(GameObject go)
            {
                if ((children || parents) && !includeInactive && !go.activeInHierarchy) return;
                foreach (var c in go.m_components) if (!c.m_destroyed && c is T t) list.Add(t);
            }
            void Down(GameObject go) { Add(go); foreach (var t in go.transform.m_children.ToArray()) Down(t.m_go); }
            if (children) Down(this);
            else if (parents) for (var t = transform; t != null; t = t.m_parent) Add(t.m_go);
            else Add(this);
            return list;
        }
    }

    public class Component : Object
    {
        internal GameObject m_go { get; set; }
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.transform;
        internal override string GetName() => m_go != null ? m_go.name : m_name;
        internal override void SetName(string n) { if (m_go != null) m_go.name = n; else m_name = n; }
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => m_go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_go.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => World.SetEnabled(this, value); }
        public bool isActiveAndEnabled => m_Enabled && m_go != null && m_go.activeInHierarchy && !m_destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
    }
}
