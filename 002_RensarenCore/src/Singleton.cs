/*
 * Holds one shared T per type argument, built by T's parameterless constructor.
 */
namespace Rensaren.Core
{
    public class Singleton<T> : SingletonBase where T : class, new()
    {
        private static T m_instance = new T();
        public static T instance { get { return m_instance; } }
    }
}
