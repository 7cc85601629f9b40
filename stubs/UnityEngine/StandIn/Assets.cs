// Stand-in engine: loads assets from the JSON files shipped under <base>/Resources and <base>/Addressables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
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
            var d = Serial.Parse(File.ReadAllText(file)) as JObject ?? throw new ArgumentException("asset " + path + ": JSON object expected");
            var name = Path.GetFileName(path);
            return d["objects"] is JArray objects ? LoadPrefab(path, name, objects) : LoadObject(path, name, d);
        }

        // An object, and the sub-assets its file may carry ("subAssets": [{"id", "type", "name", "fields"}]), which {"$ref": id} in
        // any of their fields points at; all are filled before any wakes.
        static Object LoadObject(string path, string name, JObject d)
        {
            var o = NewObject(Type.GetType((string)d["type"], true), name);
            s_cache[path] = o;
            var ids = new Dictionary<string, Object>();
            var fills = new List<KeyValuePair<Object, JObject>>();
            if (d["fields"] is JObject fields) fills.Add(new KeyValuePair<Object, JObject>(o, fields));
            if (d["subAssets"] is JArray subs)
                foreach (JObject sd in subs)
                {
                    var sub = NewObject(Type.GetType((string)sd["type"], true), (string)sd["name"] ?? (string)sd["id"] ?? "");
                    if (sd["id"] != null) ids[(string)sd["id"]] = sub;
                    if (sd["fields"] is JObject sf) fills.Add(new KeyValuePair<Object, JObject>(sub, sf));
                }
            var r = new Resolver(ids.Count > 0 ? ids : null);
            foreach (var kv in fills) Serial.Populate(kv.Key, kv.Value, r);
            foreach (var sub in ids.Values) if (sub is ScriptableObject sso) World.WakeScriptable(sso);
            if (o is ScriptableObject so) World.WakeScriptable(so);
            return o;
        }
        static Object NewObject(Type type, string name)
        {
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? World.CreateScriptable(type, false) : (Object)Serial.Create(type);
            if (!(o is ScriptableObject)) World.s_others.Add(o);
            o.name = name;
            return o;
        }

        static Object LoadPrefab(string path, string name, JArray objects)
        {
            var ids = new Dictionary<string, Object>();
            var fills = new List<KeyValuePair<Object, JObject>>();
            var made = new List<GameObject>();
            GameObject root = null;
            World.s_building++;
            try
            {
                foreach (JObject od in objects)
                {
                    var go = new GameObject((string)od["name"] ?? "GameObject", true);
                    made.Add(go);
                    if (od["active"]?.Type == JTokenType.Boolean) go.m_activeSelf = (bool)od["active"];
                    if (od["layer"] != null) go.m_layer = (int)od["layer"];
                    if (od["tag"] != null) go.m_tag = (string)od["tag"];
                    if (od["id"] != null) ids[(string)od["id"]] = go;
                    if (od["components"] is JArray comps)
                        foreach (JObject cd in comps)
                        {
                            var ct = Type.GetType((string)cd["type"], true);
                            var c = typeof(Transform).IsAssignableFrom(ct) ? World.AddComponent(go, ct) : World.NewComponent(ct, go);
                            if (cd["id"] != null) ids[(string)cd["id"]] = c;
                            if (cd["fields"] is JObject fd) fills.Add(new KeyValuePair<Object, JObject>(c, fd));
                        }
                }
                for (int i = 0; i < objects.Count; i++)
                {
                    var go = made[i];
                    if ((string)objects[i]["parent"] is string ps)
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
            public object Resolve(JObject j, Type t)
            {
                Object o = null;
                if (j["$ref"] != null && m_ids != null) m_ids.TryGetValue((string)j["$ref"], out o);
                else if (j["$asset"] != null) o = Asset((string)j["$asset"], t);
                else if (j["instanceID"] != null) o = World.FindById((int)j["instanceID"]);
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
            // Unity's Addressables fails a load of an unknown key with an invalid-key error. Here
            // a Sprite, Texture2D or AudioClip key with no file yields a named blank object,
            // cached under the key, and other types still give null.
            if (t == typeof(Sprite)) blank = new Sprite();
            else if (t == typeof(Texture2D)) blank = new Texture2D(4, 4);
            else if (t == typeof(AudioClip)) blank = new AudioClip();
            if (blank == null) return null;
            blank.name = Path.GetFileName(key);
            World.s_others.Add(blank);
            return s_cache["Addressables/" + key] = blank;
        }
        // Addressables keys of the asset files whose top-level "labels" list names the label; a key of a file itself is its own label.
        internal static List<string> Labelled(string label)
        {
            var keys = new List<string>();
            var dir = Path.Combine(Root, "Addressables");
            if (label == null || !Directory.Exists(dir)) return keys;
            if (File.Exists(Path.Combine(dir, label + ".json"))) { keys.Add(label); return keys; }
            foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
                if (Serial.Parse(File.ReadAllText(f)) is JObject d && d["labels"] is JArray labels && labels.Any(l => (string)l == label))
                    keys.Add(f.Substring(dir.Length + 1, f.Length - dir.Length - 6).Replace('\\', '/'));
            keys.Sort(StringComparer.Ordinal);
            return keys;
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
