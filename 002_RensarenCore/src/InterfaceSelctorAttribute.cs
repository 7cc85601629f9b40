using UnityEngine;

namespace Rensaren.Core
{
    /// <summary>
    /// Only one selector is allowed per field.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public class InterfaceSelctorAttribute : PropertyAttribute
    {
        bool m_includeMono;
        /// <summary>
        /// includeMono defaults to true, so MonoBehaviour implementations are offered unless false
        /// is passed.
        /// </summary>
        public InterfaceSelctorAttribute(bool includeMono = true)
        {
            m_includeMono = includeMono;
        }
        public bool IsIncludeMono()
        {
            return m_includeMono;
        }
    }
}
