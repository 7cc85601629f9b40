// Stand-in engine: loads assets from the JSON files shipped under <base>/Resources and <base>/Addressables (forms in BRIEF.md).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Assets
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        internal static string Root => AppDomain.CurrentDomain.BaseDirectory;
        internal static void Clear() => s_cache.Clear();

        // path: "Resources/<path>" or "Addressables/<key>"; null when there is no such file.
        internal static Object Load(string path)
        {
            if (s_cache.TryGetValue(path, out var hit) && !Object.IsNull(hit)) return hit;
            var file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;
            var d = Json.Parse(File.ReadAllText(file)) as Dictionary<string, object> ?? throw new ArgumentException("asset " + path + ": JSON object expected");
            var name = Path.GetFileName(path);
            return d.ContainsKey("objects") ? LoadPrefab(path, name, (List<object>)d["objects"]) : LoadObject(path, name, d);
        }

        static Object LoadObject(string path, string name, Dictionary<string, object> d)
        {
            var type = Type.GetType((string)d["type"], true);
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? World.CreateScriptable(type, false) : (Object)Serial.Create(type);
            if (!(o is ScriptableObject)) World.s_others.Add(o);
            o.name = name;
            s_cache[path] = o;
            if (d.TryGetValue("fields", out var f) && f is Dictionary<string, object> fields) Serial.Populate(o, fields, new Resolver(null));
            if (o is ScriptableObject so) World.WakeScriptable(so);
            return o;
        }

        static Object LoadPrefab(string path, string name, List<object> objects)
        {
            var ids = new Dictionary<string, Object>();
            var fills = new List<KeyValuePair<Object, Dictionary<string, object>>>();
            var made = new List<GameObject>();
            GameObject root = null;
            World.s_building++;
            try
            {
                foreach (Dictionary<string, object> od in objects)
                {
                    var go = new GameObject(od.TryGetValue("name", out var n) ? (string)n : "GameObject", true);
                    made.Add(go);
                    if (od.TryGetValue("active", out var a) && a is bool ab) go.m_activeSelf = ab;
                    if (od.TryGetValue("id", out var id)) ids[(string)id] = go;
                    if (od.TryGetValue("components", out var cs) && cs is List<object> comps)
                        foreach (Dictionary<string, object> cd in comps)
                        {
                            var ct = Type.GetType((string)cd["type"], true);
                            var c = typeof(Transform).IsAssignableFrom(ct) ? World.AddComponent(go, ct) : World.NewComponent(ct, go);
                            if (cd.TryGetValue("id", out var cid)) ids[(string)cid] = c;
                            if (cd.TryGetValue("fields", out var f) && f is Dictionary<string, object> fd) fills.Add(new KeyValuePair<Object, Dictionary<string, object>>(c, fd));
                        }
                }
                for (int i = 0; i < objects.Count; i++)
                {
                    var od = (Dictionary<string, object>)objects[i];
                    var go = made[i];
                    if (od.TryGetValue("parent", out var p) && p is string ps)
                    {
                        var pt = ((GameObject)ids[ps]).transform;
                        go.transform.m_parent = pt; pt.m_children.Add(go.transform);
                    }
                    else if (root == null) root = go;
                }
                root.name = name;
                s_cache[path] = root;
                var r = new Resolver(ids);
                foreach (var kv in fills) Serial.Populate(kv.Key, kv.Value, r);
            }
            finally { World.s_building--; }
            return root;
        }

        sealed class Resolver : IRefResolver
        {
            readonly Dictionary<string, Object> m_ids;
            public Resolver(Dictionary<string, Object> ids) { m_ids = ids; }
            public object Resolve(Dictionary<string, object> j, Type t)
            {
                Object o = null;
                if (j.TryGetValue("$ref", out var id) && m_ids != null) m_ids.TryGetValue((string)id, out o);
                else if (j.TryGetValue("$asset", out var a)) o = Asset((string)a, t);
                else if (j.TryGetValue("instanceID", out var iid)) o = World.FindById(int.Parse(iid.ToString()));
                return Fit(o, t);
            }
        }
        internal static Object Asset(string path, Type t)
        {
            if (path.StartsWith("Addressables/")) return Addressable(path.Substring("Addressables/".Length), t);
            return Load(path);
        }
        // An addressable key; missing art (sprites, textures, audio) gives a blank placeholder.
        internal static Object Addressable(string key, Type t)
        {
            var o = Load("Addressables/" + key);
            if (o != null || t == null) return o;
            Object blank = null;
            if (t == typeof(Sprite)) blank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Texture2D)) blank = new Texture2D(4, 4);
            else if (t == typeof(AudioClip)) blank = new AudioClip();
            if (blank == null) return null;
            blank.name = Path.GetFileName(key);
            World.s_others.Add(blank);
            return s_cache["Addressables/" + key] = blank;
        }
        // An object given for a Component-typed value means that object's component of the type; a component for a GameObject means its object.
        internal static Object Fit(Object o, Type t)
        {
            if (Object.IsNull(o) || t == null || t.IsInstanceOfType(o)) return o;
            if (o is GameObject go && (typeof(Component).IsAssignableFrom(t) || t.IsInterface)) return go.GetComponent(t);
            if (o is Component c && t == typeof(GameObject)) return c.gameObject;
            if (o is Component c2 && typeof(Component).IsAssignableFrom(t)) return c2.GetComponent(t);
            return null;
        }
    }
}
