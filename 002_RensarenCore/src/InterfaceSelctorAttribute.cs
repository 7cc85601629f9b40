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
        /// defaultExtend opens the selected implementation's fields by default in the inspector.
        /// </summary>
        bool m_defaultExtend;
        /// <summary>
        /// includeMono defaults to true, so MonoBehaviour implementations are offered unless false
        /// is passed.
        /// </summary>
        public InterfaceSelctorAttribute(bool includeMono = true, bool defaultExtend = false)
        {
            m_includeMono = includeMono;
            m_defaultExtend = defaultExtend;
        }
        public bool IsIncludeMono()
        {
            return m_includeMono;
        }
    }
}
