/*
 * Stores index-paired key and data arrays in a ScriptableObject. OnEnable rebuilds a dictionary
 * from them and publishes the asset as a static instance, so the static Data and Dictionary
 * accessors read whichever asset was enabled last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rensaren.Core
{
	public abstract class DictionaryScriptableObjectBase<TClass, TData, TID, TCompare> : ScriptableObject
	where TClass : ScriptableObject
	where TData : struct
	where TID : Enum
	where TCompare : IEqualityComparer<TID>, new()
	{
		[SerializeField] protected TID[] m_keys;
		[SerializeField] protected TData[] m_datas;
		protected Dictionary<TID, TData> m_dic = new Dictionary<TID, TData>(new TCompare());
		protected static DictionaryScriptableObjectBase<TClass, TData, TID, TCompare> m_instance = default;

		public static TData Data(TID key)
		{
			return m_instance.m_dic[key];
		}

		public static Dictionary<TID, TData> Dictionary()
		{
			return m_instance.m_dic;
		}

		public static TData Data(int index)
		{
			return m_instance.m_datas[index];
		}

		private void RuntimeInitialize()
		{
			m_dic.Clear();
			if (this.m_keys != null)
			{
				for (int _i = 0; _i < m_keys.Length; _i++)
				{
					// Keys and data pair by index; Add throws on a duplicate key.
					m_dic.Add(m_keys[_i], m_datas[_i]);
				}
			}
		}

		public void OnEnable()
		{
			m_instance = this;
			RuntimeInitialize();
		}

		public void OnDestroy()
		{
			m_instance = null;
		}
	}
}
