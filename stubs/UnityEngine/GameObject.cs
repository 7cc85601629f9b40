// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (engine messages are sent by StandIn.World).
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_isAsset;
        internal int m_scene;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            m_name = name ?? "";
            World.Register(this);
            World.NewComponent(typeof(Transform), this);
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset) { m_name = name ?? ""; m_isAsset = asset; World.Register(this); World.NewComponent(typeof(Transform), this); }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public Scene scene => World.SceneOf(this);
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy { get { for (var t = transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false; return !m_destroyed; } }
        public void SetActive(bool value) => World.SetActive(this, value);
        public bool CompareTag(string t) => tag == t;

        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType);
        public T AddComponent<T>() where T : Component => (T)World.AddComponent(this, typeof(T));
        public Component GetComponent(Type type) { foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) { foreach (var c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public Component[] GetComponents(Type type) => Collect<Component>(type, false, false, false).ToArray();
        public T[] GetComponents<T>() => Collect<T>(typeof(T), false, false, false).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(typeof(T), false, false, false)); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var l = Collect<T>(typeof(T), true, false, includeInactive); return l.Count > 0 ? l[0] : default; }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { var l = Collect<Component>(type, true, false, includeInactive); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(typeof(T), true, false, includeInactive).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Collect<T>(typeof(T), true, false, includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect<Component>(type, true, false, includeInactive).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false) { var l = Collect<T>(typeof(T), false, true, includeInactive); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Collect<T>(typeof(T), false, true, includeInactive).ToArray();

        List<T> Collect<T>(Type type, bool children, bool parents, bool includeInactive)
        {
            var list = new List<T>();
            void Add(GameObject go)
            {
                if ((children || parents) && !includeInactive && !go.activeInHierarchy) return;
                foreach (var c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
            }
            void Down(GameObject go) { Add(go); foreach (var t in go.transform.m_children.ToArray()) Down(t.m_go); }
            if (children) Down(this);
            else if (parents) for (var t = transform; t != null; t = t.m_parent) Add(t.m_go);
            else Add(this);
            return list;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        { foreach (var c in m_components.ToArray()) if (c is MonoBehaviour mb) World.Send(mb, methodName, value); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        { SendMessage(methodName, value, options); foreach (var t in transform.m_children.ToArray()) t.m_go.BroadcastMessage(methodName, value, options); }

        public static GameObject Find(string name)
        {
            foreach (var go in World.s_gameObjects)
                if (!go.m_isAsset && !go.m_destroyed && go.activeInHierarchy && (go.name == name || World.PathOf(go).EndsWith("/" + name.TrimStart('/')))) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag) => World.s_gameObjects.FindAll(g => !g.m_isAsset && !g.m_destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.transform;
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        internal override string GetName() => m_go != null ? m_go.name : m_name;
        internal override void SetName(string n) { if (m_go != null) m_go.name = n; else m_name = n; }
        public bool CompareTag(string t) => m_go.tag == t;
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_go.TryGetComponent(out component);
        public Component[] GetComponents(Type type) => m_go.GetComponents(type);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_go.GetComponents(results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_go.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => m_go.GetComponentsInChildren(false, results);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.BroadcastMessage(methodName, value, options);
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
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = World.FindMethod(GetType(), methodName);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) World.StopCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) World.StopCoroutine(this, null, routine); }
        public void StopAllCoroutines() => World.StopCoroutine(this, null, null);
        public void Invoke(string methodName, float time) => World.StartCoroutine(this, World.InvokeLater(this, methodName, time, -1f));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => World.StartCoroutine(this, World.InvokeLater(this, methodName, time, repeatRate));
        public void CancelInvoke() => World.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => World.CancelInvoke(this, methodName);
        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);
    }
}
