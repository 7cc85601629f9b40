/*
 * Non-generic base for table assets, letting code count rows, read each row by index, and read
 * each key as text or an integer.
 */
using UnityEngine;

namespace Rensaren.Tool.DataTable
{
    [System.Serializable]
    public abstract class DataTableScriptableObject : ScriptableObject
    {
        public abstract object GetDataFromIndex(int index);
        public abstract string GetKeyStringFromIndex(int index);
        public abstract int GetKeyFromIndex(int index);
        public abstract int GetDataCount();
        public abstract void RuntimeInitialize();
    }
}
