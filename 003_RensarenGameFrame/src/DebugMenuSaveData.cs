/*
 * Stores debug menu settings as string-keyed float, string, bool and int values in four
 * dictionaries, and makes them survive Unity serialization, which skips Dictionary fields. Before
 * serialization each dictionary is copied into a serialized key list and a value list. After
 * deserialization the pairs are rebuilt by index and the lists are emptied. The read methods
 * insert the supplied default the first time a key is asked for, so every value that is read also
 * gets saved, and the write methods add or overwrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rensaren.Core;

namespace Rensaren.GameFrame
{
    /**
     * @brief	デバッグメニュー用のセーブデータ
     */
    [Serializable]
    public class DebugMenuSaveData : SaveDataBase, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Live values; these are serialized only through the lists below.
        /// </summary>
        private Dictionary<string, float> float_dictionary = new Dictionary<string, float>();
        private Dictionary<string, string> string_dictionary = new Dictionary<string, string>();
        private Dictionary<string, bool> bool_dictionary = new Dictionary<string, bool>();
        private Dictionary<string, int> int_dictionary = new Dictionary<string, int>();

        /// <summary>
        /// Filled just before serialization and cleared after deserialization, so at other times
        /// they hold no meaningful data.
        /// </summary>
        [SerializeField]
        private List<string> float_keyList = new List<string>();

        [SerializeField]
        private List<float> float_valueList = new List<float>();
        [SerializeField]
        private List<string> string_keyList = new List<string>();

        [SerializeField]
        private List<string> string_valueList = new List<string>();
        [SerializeField]
        private List<string> bool_keyList = new List<string>();

        [SerializeField]
        private List<bool> bool_valueList = new List<bool>();
        [SerializeField]
        private List<string> int_keyList = new List<string>();

        [SerializeField]
        private List<int> int_valueList = new List<int>();

        /// <summary>
        /// The first read of a key stores initial_value and returns it; later reads ignore
        /// initial_value. Example: Float("k", 2) gives 2; after WriteFloat("k", 5), Float("k", 2)
        /// gives 5.
        /// </summary>
        public float Float(string key, float initial_value)
        {
            if (!float_dictionary.ContainsKey(key))
                float_dictionary.Add(key, initial_value);
            return float_dictionary[key];
        }

        public string String (string key, string initial_value)
        {
            if (!string_dictionary.ContainsKey(key))
                string_dictionary.Add(key, initial_value);
            return string_dictionary[key];
        }

        public bool Bool(string key, bool initial_value)
        {
            if (!bool_dictionary.ContainsKey(key))
                bool_dictionary.Add(key, initial_value);
            return bool_dictionary[key];
        }
        public int Int(string key, int initial_value)
        {
            if (!int_dictionary.ContainsKey(key))
                int_dictionary.Add(key, initial_value);
            return int_dictionary[key];
        }

        /// <summary>
        /// Indexer assignment adds a missing key or replaces an existing value.
        /// </summary>
        public void WriteFloat(string key, float value)
        {
            float_dictionary[key] = value;
        }

        public void WriteString(string key, string value)
        {
            string_dictionary[key] = value;
        }

        public void WriteBool(string key, bool value)
        {
            bool_dictionary[key] = value;
        }

        public void WriteInt(string key, int value)
        {
            int_dictionary[key] = value;
        }

        /// <summary>
        /// Keys and Values of one Dictionary enumerate in matching order, so index i of each key
        /// list pairs with index i of its value list.
        /// </summary>
        public void OnBeforeSerialize()
        {
            float_keyList = float_dictionary.Keys.ToList();
            float_valueList = float_dictionary.Values.ToList();
            string_keyList = string_dictionary.Keys.ToList();
            string_valueList = string_dictionary.Values.ToList();
            bool_keyList = bool_dictionary.Keys.ToList();
            bool_valueList = bool_dictionary.Values.ToList();
            int_keyList = int_dictionary.Keys.ToList();
            int_valueList = int_dictionary.Values.ToList();
        }

        /// <summary>
        /// Pairs each key with the value at the same index; each value list must be at least as
        /// long as its key list, and the keys must be distinct, or the LINQ calls throw.
        /// </summary>
        public void OnAfterDeserialize()
        {
            float_dictionary = float_keyList.Select((id, index) =>
            {
                var o = float_valueList [index];
                return new {
                    id,
                    value = o,
                };
            }).ToDictionary(x=>x.id, x=>x.value);

            string_dictionary = string_keyList.Select((id, index) =>
            {
                var o = string_valueList [index];
                return new {
                    id,
                    value = o,
                };
            }).ToDictionary(x=>x.id, x=>x.value);

            bool_dictionary = bool_keyList.Select((id, index) =>
            {
                var o = bool_valueList [index];
                return new {
                    id,
                    value = o,
                };
            }).ToDictionary(x=>x.id, x=>x.value);

            int_dictionary = int_keyList.Select((id, index) =>
            {
                var o = int_valueList [index];
                return new {
                    id,
                    value = o,
                };
            }).ToDictionary(x=>x.id, x=>x.value);

            // The lists are emptied once copied; the next OnBeforeSerialize refills them from the
            // dictionaries.
            float_keyList.Clear();
            float_valueList.Clear();
            string_keyList.Clear();
            string_valueList.Clear();
            bool_keyList.Clear();
            bool_valueList.Clear();
            int_keyList.Clear();
            int_valueList.Clear();
        }


        /// <summary>
        /// Passes the fixed name DebugMenuSaveData to SaveDataBase.
        /// </summary>
        public DebugMenuSaveData() :
            base( "DebugMenuSaveData" )
            {
            }
    }
}
