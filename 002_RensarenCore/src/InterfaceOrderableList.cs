using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rensaren.Core
{
    /// <summary>
    /// Serializable list of interface references, kept in the order set in the inspector.
    /// </summary>
    [System.Serializable]
    public class InterfaceOrderableList<T> : IEnumerable<T> where T : class
    {
        [SerializeReference] public List<T> list = new List<T>();

        public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
