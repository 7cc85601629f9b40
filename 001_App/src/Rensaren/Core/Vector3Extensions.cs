using UnityEngine;

namespace Rensaren.Core
{
    /// <summary>
    /// Vector3 helpers, beside FloatExtensions (RensarenCore) for floats.
    /// </summary>
    public static class Vector3Extensions
    {
        /// <summary>
        /// A vector whose each component is random between the same components of _vMin and
        /// _vMax.
        /// </summary>
        public static Vector3 Random(Vector3 _vMin, Vector3 _vMax)
        {
            return new Vector3(UnityEngine.Random.Range(_vMin.x, _vMax.x),
                               UnityEngine.Random.Range(_vMin.y, _vMax.y),
                               UnityEngine.Random.Range(_vMin.z, _vMax.z));
        }

        /// <summary>
        /// FloatExtensions.ExApplyDrag on each component: the vector shrinks by the share drag
        /// takes over deltaTime.
        /// </summary>
        public static Vector3 ExApplyDrag(this Vector3 v, float drag, float deltaTime)
        {
            return v - v * drag / (1f - drag * deltaTime);
        }
    }
}
