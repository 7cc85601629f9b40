/*
 * Exposes the most recently enabled asset as a static instance; destroying any such asset resets
 * it to null.
 */
using UnityEngine;

namespace Rensaren.Core
{
    public class SingletonScriptableObjectBase<TClass> : ScriptableObject where TClass : ScriptableObject
    {
        private static TClass m_instance = default;
        public static TClass instance { get { return m_instance; } }

        public void OnEnable()
        {
            m_instance = this as TClass;
        }

        private void OnDestroy()
        {
            m_instance = default;
        }
    }
}
