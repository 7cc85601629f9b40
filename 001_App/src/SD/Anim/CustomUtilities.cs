/*
 * Vector helpers: they rotate vectors by a transform's rotation alone, test a value against a
 * range whose bounds may come in either order, and keep a vector along one axis or within a plane.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SD.Anim
{
    public static class CustomUtilities
    {
        /// <summary>
        /// Transforms the vector while ignoring the scale
        /// </summary>
        public static Vector3 TransformVectorUnscaled(this Transform transform, Vector3 vector)
        {
            // Position and scale are ignored, so a transform scaled by 2 still returns a vector of
            // the original length.
            return transform.rotation * vector;
        }

        public static Vector3 InverseTransformVectorUnscaled(this Transform transform, Vector3 vector)
        {
            return Quaternion.Inverse(transform.rotation) * vector;
        }

        /// <summary>
        /// Bounds may come in either order and are inclusive: isBetween(5, 10, 0) and isBetween(0,
        /// 0, 10) are both true.
        /// </summary>
        public static bool isBetween(float target, float a, float b)
        {
            if(b > a)
            {
                return target >= a && target <= b;
            }
            else
            {
                return target >= b && target <= a;
            }
               
        }

        public static Vector3 DeflectVector(Vector3 vector, Vector3 groundNormal, Vector3 planeNormal, bool maintainMagnitude = false)
        {
            // Keeps only the part of the vector along the line where the two planes meet; parallel
            // normals give a zero axis and a zero result.
            var axis = Vector3.Cross(groundNormal, planeNormal).normalized;
            var result = Vector3.Project(vector, axis);

            if (maintainMagnitude)
            {
                result = result.normalized * vector.magnitude;
            }
            return result;
        }

        public static Vector3 ProjectVectorOnPlane(Vector3 vector, Vector3 planeNormal, Vector3 rotationAxis, bool maintainMagnitude = true)
        {
            // The part of planeNormal along rotationAxis is removed first, so the plane contains
            // rotationAxis. Example: normal (0,1,1) with axis up becomes (0,0,1).
            var upNormal = Vector3.Project(planeNormal, rotationAxis);
            planeNormal = (planeNormal - upNormal).normalized;
            var result = Vector3.ProjectOnPlane(vector, planeNormal);
            if(maintainMagnitude)
            {
                result = vector.magnitude * result.normalized;
            }

            return result;
        }
    }
}
