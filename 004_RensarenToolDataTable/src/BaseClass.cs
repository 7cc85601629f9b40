/*
 * Generic table asset that keeps its serialized rows as two parallel arrays, enum keys and struct
 * data, plus a dictionary mapping each key to its array index. Unity does not serialize the
 * dictionary, so it starts empty and RuntimeInitialize must run before any key-based lookup. Key
 * lookups go through the dictionary to an index and then into the data array. Index accessors read
 * the arrays directly. The overrides expose rows as boxed objects for code that only holds the
 * non-generic base.
 */
using System;
using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

namespace Rensaren.Tool.DataTable
{
    /// <summary>
    /// 데이터 테이블을 구성할 기초 클래스
    /// </summary>
    /// <typeparam name="TClass"> 실제 테이블 </typeparam>
    public abstract class BaseClass<TClass, TData, TID, TCompare> : DataTableScriptableObject
        where TClass : DataTableScriptableObject where TData : struct
        where TID : Enum where TCompare : IEqualityComparer<TID>, new()
    {
        [SerializeField] protected TID[] m_keys;
        [SerializeField] protected TData[] m_datas;
        protected Dictionary<TID, int> m_dictionary = new Dictionary<TID, int>(new TCompare());

        /// <summary>
        /// Returns a reference into the array, so callers can change the stored row in place; an
        /// unknown key throws KeyNotFoundException.
        /// </summary>
        public ref TData Data(TID key)
        {
            int index = m_dictionary[key];
            return ref m_datas[index];
        }

        public void OverWriteData(TID key, TData data)
        {
            int index = m_dictionary[key];
            m_datas[index] = data;
        }

        public bool ContainsKey(TID key)
        {
            return m_dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Non-throwing lookup: on a miss, data is the default struct value and the result is
        /// false.
        /// </summary>
        public bool TryGetData(TID key, out TData data)
        {
            if(m_dictionary.TryGetValue(key,out var index))
            {
                data = m_datas[index];
                return true;
            }

            data = new TData();
            return false;
            
        }

        public ref TData Data(int index)
        {
            return ref m_datas[index];
        }

        public TID IndexToID(int index)
        {
            return m_keys[index];
        }

        public int Count => m_datas.Length;

        public int GetIndex(TID key)
        {
            return m_dictionary[key];
        }

        public Dictionary<TID, int> dictionary()
        {
            return m_dictionary;
        }

        public override object GetDataFromIndex(int index)
        {
            return m_datas[index];
        }

        public override string GetKeyStringFromIndex(int index)
        {
            return m_keys[index].ToString();
        }

        public override int GetKeyFromIndex(int index)
        {
            // Uses the enum's underlying numeric value, so a key defined as 3 yields 3.
            return Convert.ToInt32(m_keys[index]);
        }

        public override int GetDataCount()
        {
            return m_datas.Length;
        }

        public override void RuntimeInitialize()
        {
            m_dictionary.Clear();
            if (m_keys != null)
            {
                // Loops over m_datas and indexes m_keys with the same i, so both arrays must have
                // equal length; a duplicate key makes Add throw.
                for (int i = 0; i < m_datas.Length; i++)
                {
                    m_dictionary.Add(m_keys[i], i);
                }
            }
        }
    }
}
