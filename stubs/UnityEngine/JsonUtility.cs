// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields, as the engine writes and reads them.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class IdResolver : IRefResolver
        {
            public object Resolve(Dictionary<string, object> j, Type t) =>
                j.TryGetValue("instanceID", out var id) && World.FindById(int.Parse(id.ToString())) is Object o && t.IsInstanceOfType(o) ? o : null;
        }
        static readonly IdResolver s_resolver = new IdResolver();

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsArray || t.IsEnum) throw new ArgumentException("JSON must represent an object type.");
            return Json.Write(Serial.ToTree(obj), prettyPrint);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!(Json.Parse(json) is Dictionary<string, object> d)) throw new ArgumentException("JSON parse error: The document root must be an object.");
            Serial.Populate(objectToOverwrite, d, s_resolver);
        }
    }
}
