// Stand-in for Unity.Mathematics' float3: a three-component vector with component-wise operators, interchangeable with UnityEngine.Vector3.
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static readonly float3 zero;

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        /// <summary>
        /// Only this order is defined: unlike Unity.Mathematics, there is no float * float3
        /// operator and no division operator.
        /// </summary>
        public static float3 operator *(float3 a, float s) => new float3(a.x * s, a.y * s, a.z * s);

        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);

        public override string ToString() => FormattableString.Invariant($"float3({x}f, {y}f, {z}f)");
    }
}
