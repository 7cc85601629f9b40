// Stand-in engine helper: the engine's field serialization (public and [SerializeField] fields) for JsonUtility, Instantiate and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal interface IRefResolver { object Resolve(JObject json, Type type); }

    internal static class Serial
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Fields(Type t)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(t, out var r)) return r;
                var chain = new List<Type>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(Object) && b != typeof(Component); b = b.BaseType) chain.Insert(0, b);
                var list = new List<FieldInfo>();
                foreach (var b in chain)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Include(f)) list.Add(f);
                return s_fields[t] = list.ToArray();
            }
        }
        static bool Include(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            bool byRef = IsRef(f);
            if (!f.IsPublic && !byRef && !f.IsDefined(typeof(SerializeField), true)) return false;
            return byRef ? !f.FieldType.IsValueType : IsSerializable(f.FieldType);
        }
        public static bool IsRef(FieldInfo f) => f.IsDefined(typeof(SerializeReference), true);
        static bool IsPlain(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        public static bool IsSerializable(Type t)
        {
            if (IsPlain(t) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t)) { var e = Elem(t); return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && IsSerializable(e); }
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || t.IsPointer) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }
        public static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
        }

        // ---- to a JSON tree (Newtonsoft.Json's JToken) ----
        public static JToken Parse(string s) => JsonConvert.DeserializeObject<JToken>(s, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        public static JObject ToTree(object obj, int depth = 0)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            var d = new JObject();
            foreach (var f in Fields(obj.GetType())) d[f.Name] = ValueToTree(f.GetValue(obj), f.FieldType, IsRef(f), depth + 1);
            return d;
        }
        static JToken ValueToTree(object v, Type t, bool byRef, int depth)
        {
            if (depth > MaxDepth) return JValue.CreateNull();
            if (typeof(Object).IsAssignableFrom(t)) return new JObject { ["instanceID"] = Object.IsNull(v as Object) ? 0 : ((Object)v).m_id };
            if (t == typeof(string)) return (string)v ?? "";
            if (t.IsEnum) return Convert.ToInt64(v);
            if (t == typeof(char)) return (int)(char)v;
            if (t.IsPrimitive) return new JValue(v);
            if (t.IsArray || IsList(t))
            {
                var l = new JArray();
                if (v != null) foreach (var e in (IList)v) l.Add(ValueToTree(e, Elem(t), byRef, depth + 1));
                return l;
            }
            if (byRef)
            {
                if (v == null) return JValue.CreateNull();
                // Each reference is written inline, so two fields sharing one object read back as
                // two objects, and a cycle turns into nulls past depth ten; Unity keeps a shared
                // or cyclic [SerializeReference] target as one object.
                var d = ToTree(v, depth); d["$type"] = v.GetType().FullName + ", " + v.GetType().Assembly.GetName().Name; return d;
            }
            return ToTree(v ?? Create(t), depth);
        }

        // ---- from a JSON tree ----
        public static void Populate(object obj, JObject d, IRefResolver r, int depth = 0)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                if (d.TryGetValue(f.Name, out var j)) f.SetValue(obj, FromTree(j, f.FieldType, f.GetValue(obj), IsRef(f), r, depth + 1));
            }
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
        public static object FromTree(JToken j, Type t, object existing, bool byRef, IRefResolver r, int depth)
        {
            if (depth > MaxDepth) return existing;
            if (typeof(Object).IsAssignableFrom(t)) return j is JObject rd && r != null ? r.Resolve(rd, t) : null;
            if (IsPlain(t)) return j.Type == JTokenType.Null && t.IsValueType ? Activator.CreateInstance(t) : j.ToObject(t);
            if (t.IsArray || IsList(t))
            {
                var src = j as JArray ?? new JArray();
                var e = Elem(t);
                IList list = t.IsArray ? (IList)Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    var v = FromTree(src[i], e, null, byRef, r, depth + 1);
                    if (t.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            if (!(j is JObject d)) return byRef ? null : existing ?? Create(t);
            var tn = (string)d["$type"];
            var type = tn != null ? Type.GetType(tn, true) : t;
            var obj = existing != null && existing.GetType() == type && !t.IsValueType ? existing : Create(type);
            Populate(obj, d, r, depth);
            return obj;
        }

        // ---- deep copy for Instantiate ----
        public static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, IsRef(f), map, depth + 1));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
        static object Copy(object v, Type t, bool byRef, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > MaxDepth) return null;
            if (v is Object o) return Object.IsNull(o) ? null : map != null && map.TryGetValue(o, out var m) ? m : o;
            if (IsPlain(v.GetType())) return v;
            if (t.IsArray)
            {
                var a = (Array)v; var c = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), t.GetElementType(), byRef, map, depth + 1), i);
                return c;
            }
            if (IsList(t))
            {
                var c = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) c.Add(Copy(e, Elem(t), byRef, map, depth + 1));
                return c;
            }
            // Copies follow the same rule: a [SerializeReference] object reached twice becomes two
            // copies, whereas Unity's Instantiate keeps it shared.
            var n = Create(byRef || t.IsAbstract || t.IsInterface ? v.GetType() : t);
            CopyFields(v, n, map, depth);
            return n;
        }
    }
}
