/*
 * Lets Unity's serializer store a Dictionary, which it cannot hold directly, by copying each pair
 * into a serialized array of key/value items. Serialize fills that array from a dictionary, and
 * Deserialize builds a new dictionary from it. The array is the only state the two methods share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DictionarySerializer<TKey, TValue>
{
    [Serializable]
    private class Item
    {
        [SerializeField]
        public TKey Key;
        [SerializeField]
        public TValue Value;
    }

    [SerializeField]
    private Item[] m_itemArray;

    public void Serialize(Dictionary<TKey, TValue> _dictionary)
    {
        if (null == _dictionary)
        {
            Debug.LogError("_dictionary is required!");
            return;
        }

        // The array is replaced, not merged, so earlier contents are lost; an empty dictionary
        // leaves an empty array rather than null.
        this.m_itemArray = new Item[_dictionary.Count];
        var nIdx = 0;
        foreach (var valuePair in _dictionary)
        {
            this.m_itemArray[nIdx] = new Item
            {
                Key = valuePair.Key, 
                Value = valuePair.Value
            };
            Debug.Log(string.Format("Serialize into m_itemArray Key: {0}, Value: {1}",
                this.m_itemArray[nIdx].Key,
                this.m_itemArray[nIdx].Value));
            nIdx++;
        }
    }

    public Dictionary<TKey, TValue> Deserialize()
    {
        var bHasItemList = null != this.m_itemArray;
        // Capacity matches the stored item count, or is zero when nothing was ever serialized.
        var tDictionary = new Dictionary<TKey, TValue>(bHasItemList ? this.m_itemArray.Length : 0);
        if (!bHasItemList)
        {
            return tDictionary;
        }

        foreach (var item in this.m_itemArray)
        {
            // On a duplicate key the first item wins and later ones are logged and dropped, so
            // items (a,1),(a,2) give one entry a→1.
            if (tDictionary.ContainsKey(item.Key))
            {
                Debug.LogError(string.Format("Duplicate key in m_itemArray: {0}!", item.Key));
                continue;
            }

            tDictionary.Add(item.Key, item.Value);
            Debug.Log(string.Format("Deserialize into dictionary Key: {0}, Value: {1}", item.Key, item.Value));
        }

        return tDictionary;
    }

}
