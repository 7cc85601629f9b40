// Stand-in for Unity.Mathematics' math: the scalar, vector and quaternion functions, computed in single precision.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public static int clamp(int x, int a, int b) => x < a ? a : x > b ? b : x;
        public static long clamp(long x, long a, long b) => x < a ? a : x > b ? b : x;
        public static float clamp(float x, float a, float b) => x < a ? a : x > b ? b : x;
        public static long min(long x, long y) => x < y ? x : y;
        public static float max(float x, float y) => x > y ? x : y;
        public static float abs(float x) => Math.Abs(x);
        public static float sqrt(float x) => (float)Math.Sqrt(x);
        public static float round(float x) => (float)Math.Round(x, MidpointRounding.ToEven);
        public static float lerp(float x, float y, float s) => x + s * (y - x);

        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float lengthsq(float3 v) => dot(v, v);
        public static float length(float3 v) => sqrt(dot(v, v));
        // A zero vector gives NaN components, as 1/length is infinite.
        public static float3 normalize(float3 v) => v * (1f / length(v));

        // Hamilton product: the rotation b followed by a.
        public static quaternion mul(quaternion a, quaternion b) => new quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // v rotated by q: v + 2w(u×v) + 2u×(u×v), u the vector part of q.
        public static float3 mul(quaternion q, float3 v)
        {
            var u = new float3(q.x, q.y, q.z);
            var t = cross(u, v) * 2f;
            return v + t * q.w + cross(u, t);
        }

        // Linear blend of q1 to q2 along the shorter arc, renormalized.
        public static quaternion nlerp(quaternion q1, quaternion q2, float t)
        {
            float d = q1.x * q2.x + q1.y * q2.y + q1.z * q2.z + q1.w * q2.w;
            if (d < 0f) q2 = new quaternion(-q2.x, -q2.y, -q2.z, -q2.w);
            var r = new quaternion(lerp(q1.x, q2.x, t), lerp(q1.y, q2.y, t), lerp(q1.z, q2.z, t), lerp(q1.w, q2.w, t));
            float inv = 1f / sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
            return new quaternion(r.x * inv, r.y * inv, r.z * inv, r.w * inv);
        }

        static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
}
