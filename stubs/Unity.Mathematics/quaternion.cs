// Stand-in for Unity.Mathematics' quaternion: a unit rotation (x, y, z, w), interchangeable with UnityEngine.Quaternion.
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct quaternion
    {
        /// <summary>
        /// Unity.Mathematics keeps these parts in a public float4 named value; here they are
        /// internal fields.
        /// </summary>
        [SerializeField] internal float x, y, z, w;
        internal quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public static implicit operator quaternion(Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator Quaternion(quaternion q) => new Quaternion(q.x, q.y, q.z, q.w);

        public override string ToString() => FormattableString.Invariant($"quaternion({x}f, {y}f, {z}f, {w}f)");
    }
}
