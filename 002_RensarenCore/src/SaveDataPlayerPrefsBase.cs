/*
 * Persists a subclass's serializable fields as JSON in PlayerPrefs under its runtime type name.
 * Construction loads stored values, or writes the current defaults when no entry exists yet.
 */
using UnityEngine;

namespace Rensaren.Core
{
    public class SaveDataPlayerPrefsBase : ISaveData
    {
        private string m_key;

        public SaveDataPlayerPrefsBase()
        {
            // GetType returns the derived type, so each subclass gets its own key.
            m_key = GetType().Name;
            Load();
        }

        public void Save()
        {
            var _json = JsonUtility.ToJson(this);
            PlayerPrefs.SetString(m_key, _json);
            PlayerPrefs.Save();
        }

        public void Load()
        {
            if (PlayerPrefs.HasKey(m_key))
            {
                var _json = PlayerPrefs.GetString(m_key);
                JsonUtility.FromJsonOverwrite(_json, this);
            }
            else
            {
                Save();
            }
        }

        public void Delete()
        {
            PlayerPrefs.DeleteKey(m_key);
        }
    }
}
