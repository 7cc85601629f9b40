/*
 * Awake stores the latest awakened component as the static instance, and OnDestroy clears it.
 */
using UnityEngine;

namespace Rensaren.Core
{
    /// <summary>
    /// 登録しなくても使えるMonoBehaviour
    /// </summary>
    public abstract class SingletonBehaviour<T> : ReadyStatusMonoBehaviour<T> where T : class
    {
        public static T instance { get; private set; }

        public void Awake()
        {
            // Yields null when the derived type is not T.
            instance = this as T;
        }

        public void OnDestroy()
        {
            instance = null;
        }
    }
}
