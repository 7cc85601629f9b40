// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields, as the engine writes and reads them.
using System;
using Newtonsoft.Json.Linq;
using StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class IdResolver : IRefResolver
        {
            public object Resolve(JObject j, Type t) =>
                j["instanceID"] != null && World.FindById((int)j["instanceID"]) is Object o && t.IsInstanceOfType(o) ? o : null;
        }
        static readonly IdResolver s_resolver = new IdResolver();

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            // Unity also refuses engine objects other than MonoBehaviour and ScriptableObject,
            // which this stub serializes.
            if (t.IsPrimitive || t == typeof(string) || t.IsArray || t.IsEnum) throw new ArgumentException("JSON must represent an object type.");
            return Serial.ToTree(obj).ToString(Newtonsoft.Json.Formatting.None);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!(Serial.Parse(json) is JObject d)) throw new ArgumentException("JSON parse error: The document root must be an object.");
            Serial.Populate(objectToOverwrite, d, s_resolver);
        }
    }
}
