// Stand-in engine: the object world (objects, scenes, engine messages, coroutines, destroy queue) behind UnityEngine's object model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class World
    {
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
        internal static readonly List<Object> s_others = new List<Object>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static int s_building;
        static World() { s_activeScene = NewScene("SampleScene").handle; }

        // ---- scenes ----
        internal sealed class SceneData { public int handle; public string name; }
        internal const int DontDestroyHandle = -1;
        internal static readonly List<SceneData> s_scenes = new List<SceneData>();
        internal static int s_activeScene;
        static int s_nextScene;
        internal static SceneData NewScene(string name)
        {
            var s = new SceneData { handle = ++s_nextScene, name = name };
            s_scenes.Add(s);
            return s;
        }
        internal static SceneData GetScene(int handle) => handle == DontDestroyHandle ? new SceneData { handle = DontDestroyHandle, name = "DontDestroyOnLoad" } : s_scenes.Find(s => s.handle == handle);
        internal static List<GameObject> Roots(int scene) => s_gameObjects.FindAll(g => !g.m_destroyed && !g.m_isAsset && g.transform.m_parent == null && g.m_scene == scene);
        internal static void UnloadScene(int handle)
        {
            foreach (var g in Roots(handle)) DestroyNow(g);
            var s = GetScene(handle);
            if (s == null) return;
            // Any scene is removed, even the last one left; Unity refuses to unload the last
            // loaded scene.
            s_scenes.Remove(s);
            if (s_activeScene == handle && s_scenes.Count > 0) s_activeScene = s_scenes[0].handle;
        }

        // ---- creation ----
        internal static void Register(GameObject go) { go.m_scene = s_activeScene; s_gameObjects.Add(go); }
        static T New<T>(Type t)
        {
            try { return (T)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }
        internal static Component NewComponent(Type t, GameObject go)
        {
            var c = New<Component>(t);
            c.m_go = go; go.m_components.Add(c);
            // Only the [DefaultExecutionOrder] attribute sets the order here; Unity's project-wide
            // Script Execution Order settings have no counterpart.
            if (c is MonoBehaviour mb) s_behaviours.Insert(OrderSlot(ExecutionOrder(t)), mb);
            return c;
        }
        // Behaviours stay sorted by [DefaultExecutionOrder] (0 without), in creation order within one order.
        static readonly Dictionary<Type, int> s_orders = new Dictionary<Type, int>();
        static int ExecutionOrder(Type t)
        {
            if (!s_orders.TryGetValue(t, out var o)) s_orders[t] = o = (t.GetCustomAttributes(typeof(DefaultExecutionOrder), true) is object[] a && a.Length > 0) ? ((DefaultExecutionOrder)a[0]).order : 0;
            return o;
        }
        static int OrderSlot(int order)
        {
            int i = s_behaviours.Count;
            while (i > 0 && ExecutionOrder(s_behaviours[i - 1].GetType()) > order) i--;
            return i;
        }
        internal static Component AddComponent(GameObject go, Type t)
        {
            if (Object.IsNull(go)) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed");
            if (t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("AddComponent: cannot add " + t); return null; }
            if (typeof(Transform).IsAssignableFrom(t)) return ReplaceTransform(go, t);
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type) == null) AddComponent(go, rc.m_Type);
            var c = NewComponent(t, go);
            if (s_building == 0 && !go.m_isAsset && go.activeInHierarchy) WakeOne(c);
            return c;
        }
        static Component ReplaceTransform(GameObject go, Type t)
        {
            var old = go.transform;
            if (old.GetType() == t || !t.IsSubclassOf(old.GetType())) return old;
            var n = New<Transform>(t);
            n.m_go = go; n.m_parent = old.m_parent; n.m_children.AddRange(old.m_children);
            n.m_LocalPosition = old.m_LocalPosition; n.m_LocalRotation = old.m_LocalRotation; n.m_LocalScale = old.m_LocalScale;
            foreach (var c in n.m_children) c.m_parent = n;
            if (n.m_parent != null) n.m_parent.m_children[n.m_parent.m_children.IndexOf(old)] = n;
            go.m_components[0] = n; old.m_destroyed = true;
            return n;
        }
        internal static ScriptableObject CreateScriptable(Type t, bool wake)
        {
            var so = New<ScriptableObject>(t);
            s_scriptables.Add(so);
            if (wake) WakeScriptable(so);
            return so;
        }
        internal static void WakeScriptable(ScriptableObject so)
        {
            so.m_awoken = true; Send(so, "Awake");
            if (!so.m_destroyed) { so.m_enabledCalled = true; Send(so, "OnEnable"); }
        }

        // ---- activation and messages ----
        static void WakeOne(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.m_go.activeInHierarchy) { mb.m_enabledCalled = true; Send(mb, "OnEnable"); }
        }
        internal static void Wake(GameObject go)
        {
            if (go.m_isAsset || go.m_destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_components.ToArray()) { if (!go.activeInHierarchy) return; WakeOne(c); }
            foreach (var t in go.transform.m_children.ToArray()) Wake(t.m_go);
        }
        internal static void Sleep(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_enabledCalled) { mb.m_enabledCalled = false; StopCoroutines(mb); Send(mb, "OnDisable"); }
                else if (c is Animator a && a.m_Enabled) a.ResetOnDisable();
            foreach (var t in go.transform.m_children.ToArray()) Sleep(t.m_go);
        }
        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value) return;
            bool before = go.activeInHierarchy;
            go.m_activeSelf = value;
            if (s_building > 0 || before == go.activeInHierarchy) return;
            if (value) Wake(go); else Sleep(go);
        }
        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            if (!value && b is Animator a && b.m_go.activeInHierarchy) a.ResetOnDisable();
            if (!(b is MonoBehaviour mb) || !mb.m_awoken || mb.m_destroyed || !mb.m_go.activeInHierarchy) return;
            if (value && !mb.m_enabledCalled) { mb.m_enabledCalled = true; Send(mb, "OnEnable"); }
            else if (!value && mb.m_enabledCalled) { mb.m_enabledCalled = false; Send(mb, "OnDisable"); }
        }
        internal static void SetParent(Transform t, Transform p, bool worldStays)
        {
            if (t.m_parent == p) return;
            for (var q = p; q != null; q = q.m_parent) if (q == t) { Debug.LogError("SetParent: cannot parent an object to its own child"); return; }
            bool before = t.m_go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale; Quaternion rot = t.rotation;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            else if (p != null) t.m_go.m_scene = p.root.m_go.m_scene;
            if (p == null && t.m_parent != null) t.m_go.m_scene = t.root.m_go.m_scene;
            t.m_parent = p;
            if (p != null) p.m_children.Add(t);
            if (worldStays)
            {
                t.position = pos; t.rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                t.m_LocalScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (s_building > 0 || before == t.m_go.activeInHierarchy) return;
            if (before) Sleep(t.m_go); else Wake(t.m_go);
        }

        internal static void SetSiblingIndex(Transform t, int index)
        {
            if (t.m_parent != null)
            {
                var l = t.m_parent.m_children; l.Remove(t);
                l.Insert(Math.Max(0, Math.Min(index, l.Count)), t);
                return;
            }
            var roots = Roots(t.m_go.m_scene); roots.Remove(t.m_go);
            s_gameObjects.Remove(t.m_go);
            if (index < roots.Count) s_gameObjects.Insert(s_gameObjects.IndexOf(roots[Math.Max(0, index)]), t.m_go); else s_gameObjects.Add(t.m_go);
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (s_methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsGenericMethodDefinition) { m = c; break; }
            return s_methods[key] = m;
        }
        internal static object Send(Object o, string name, object arg = null)
        {
            var m = FindMethod(o.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(o, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        // A contact message goes to every behaviour (enabled or not) on the collider's object and on its body's object.
        internal static void SendContact(Collider c, string name, object arg)
        {
            var targets = new List<GameObject> { c.gameObject };
            var bodies = c.GetComponentsInParent<Rigidbody>();
            if (bodies.Length > 0 && bodies[0].gameObject != c.gameObject) targets.Add(bodies[0].gameObject);
            foreach (var go in targets)
                foreach (var comp in go.m_components.ToArray())
                    if (comp is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken) Send(mb, name, arg);
        }
        internal static void Broadcast(string name, object arg)
        {
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_enabledCalled && !mb.m_destroyed) Send(mb, name, arg);
        }

        // ---- per-frame work of the engine's own player-loop systems ----
        internal static void RunStarts()
        {
            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb.m_started || !mb.m_enabledCalled || mb.m_destroyed) continue;
                mb.m_started = true;
                if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
            }
        }
        internal static void RunMessage(string name)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_enabledCalled && !mb.m_destroyed) Send(mb, name);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_destroyed || !mb.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = mb };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in s_coroutines.ToArray())
                if (c.m_owner == (object)mb) Finish(c);
        }
        static void Finish(Coroutine c) { c.m_done = true; s_coroutines.Remove(c); }
        static void Step(Coroutine c)
        {
            while (!c.m_done)
            {
                var top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_done) return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                c.m_wait = y; c.m_waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.m_resumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
        // Update pass (endOfFrame false) and end-of-frame pass.
        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed || !c.m_owner.m_go.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                switch (c.m_wait)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame; break;
                    case WaitForSeconds _: ready = !endOfFrame && Time.time >= c.m_resumeAt; break;
                    case Coroutine other: ready = !endOfFrame && other.m_done; break;
                    // Any other yielded value resumes on a later frame's Update pass without being
                    // inspected, whereas Unity holds some yields, such as an AsyncOperation until
                    // it is done or WaitForFixedUpdate until the fixed step.
                    default: ready = !endOfFrame && c.m_waitFrame < Time.frameCount; break;
                }
                if (ready) Step(c);
            }
        }
        // ---- destruction ----
        internal static void Destroy(Object o) { if (!Object.IsNull(o)) s_destroyQueue.Add(o); }
        internal static void ProcessDestroyQueue()
        {
            while (s_destroyQueue.Count > 0)
            {
                var o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: if (t.m_go.m_destroyed) t.m_destroyed = true; else Debug.LogError("Can't destroy Transform component of '" + t.name + "'."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so: Retire(so); so.m_destroyed = true; s_scriptables.Remove(so); break;
                default: o.m_destroyed = true; s_others.Remove(o); break;
            }
        }
        // OnDisable if enabled, then OnDestroy if it ever awoke.
        static void Retire(Object o)
        {
            if (o.m_enabledCalled) { o.m_enabledCalled = false; Send(o, "OnDisable"); }
            if (o.m_awoken) Send(o, "OnDestroy");
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            Sleep(go);
            DestroyTree(go);
            var p = go.transform.m_parent;
            if (p != null) p.m_children.Remove(go.transform);
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            foreach (var t in go.transform.m_children.ToArray()) DestroyTree(t.m_go);
            go.m_destroyed = true; go.transform.m_destroyed = true;
            s_gameObjects.Remove(go);
        }
        static void DestroyComponent(Component c)
        {
            // No [RequireComponent] check is made here, so a component that another one requires
            // is still removed; Unity refuses with an error.
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Retire(mb);
                StopCoroutines(mb);
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
            c.m_go.m_components.Remove(c);
        }
        internal static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (Object.IsNull(go)) return;
            if (go.transform.m_parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_scene = DontDestroyHandle;
        }

        // ---- instantiate ----
        // With a parent, the copy keeps its local values under it.
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace = false)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                GameObject root;
                s_building++;
                try
                {
                    root = CloneTree(srcGo, map);
                    foreach (var kv in map) if (kv.Key is Component c) Serial.CopyFields(c, kv.Value, map);
                    root.name = srcGo.name + "(Clone)";
                    if (parent != null) { root.transform.m_parent = parent; parent.m_children.Add(root.transform); }
                    if (parent != null && worldSpace)
                    {
                        var src = srcGo.transform; var ps = parent.lossyScale; var ss = src.lossyScale;
                        root.transform.position = src.position; root.transform.rotation = src.rotation;
                        root.transform.m_LocalScale = new Vector3(ss.x / ps.x, ss.y / ps.y, ss.z / ps.z);
                    }
                }
                finally { s_building--; }
                Wake(root);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                var clone = CreateScriptable(so.GetType(), false);
                Serial.CopyFields(so, clone, new Dictionary<Object, Object> { { so, clone } });
                clone.name = so.name + "(Clone)";
                WakeScriptable(clone);
                return clone;
            }
            var other = (Object)Serial.Create(original.GetType());
            Serial.CopyFields(original, other, null);
            other.name = original.name + "(Clone)";
            s_others.Add(other);
            return other;
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, false);
            dst.m_activeSelf = src.m_activeSelf; dst.m_layer = src.m_layer; dst.m_tag = src.m_tag;
            map[src] = dst;
            if (src.transform.GetType() != typeof(Transform)) ReplaceTransform(dst, src.transform.GetType());
            map[src.transform] = dst.transform;
            foreach (var c in src.m_components) if (!(c is Transform) && !c.m_destroyed) map[c] = NewComponent(c.GetType(), dst);
            foreach (var ct in src.transform.m_children)
            {
                var child = CloneTree(ct.m_go, map);
                child.transform.m_parent = dst.transform; dst.transform.m_children.Add(child.transform);
            }
            return dst;
        }

        // ---- lookup ----
        internal static List<Object> Find(Type type, bool firstOnly)
        {
            var list = new List<Object>();
            if (type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type))
                foreach (var so in s_scriptables) if (!so.m_destroyed && type.IsInstanceOfType(so)) { list.Add(so); if (firstOnly) return list; }
            foreach (var go in s_gameObjects)
            {
                if (go.m_isAsset || go.m_destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { list.Add(go); if (firstOnly) return list; }
                foreach (var c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) { list.Add(c); if (firstOnly) return list; }
            }
            return list;
        }
        internal static Object FindById(int id)
        {
            foreach (var so in s_scriptables) if (so.m_id == id) return so;
            foreach (var go in s_gameObjects)
            {
                if (go.m_id == id) return go;
                foreach (var c in go.m_components) if (c.m_id == id) return c;
            }
            return s_others.Find(o => o.m_id == id);
        }

        // ---- whole-world reset ----
        internal static void Clear()
        {
            foreach (var go in s_gameObjects.ToArray()) if (go.transform.m_parent == null) { try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); } }
            foreach (var so in s_scriptables.ToArray()) { try { DestroyNow(so); } catch (Exception e) { Debug.LogException(e); } }
            foreach (var o in s_others) o.m_destroyed = true;
            s_gameObjects.Clear(); s_behaviours.Clear(); s_scriptables.Clear(); s_others.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear();
            s_scenes.Clear(); s_nextScene = 0; s_building = 0;
            s_activeScene = NewScene("SampleScene").handle;
        }
    }
}
