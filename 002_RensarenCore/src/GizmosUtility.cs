/*
 * Helpers for drawing debug shapes with Unity Gizmos. Each drawing helper changes Gizmos.color or
 * Gizmos.matrix for its own shapes and then puts the earlier value back. ColorPush and the
 * parameterless ColorPop share a single saved color rather than a stack, so a second push
 * overwrites the first one.
 */
using UnityEngine;

namespace Rensaren.Core
{
    // Gizmo の拡張。
    public static class GizmosUtility
    {

        private static Color	colorStack;
        public static Color ColorPush()
        {
            colorStack = Gizmos.color;
            return Gizmos.color;
        }

        public static void	ColorPop(Color c)
        {
            Gizmos.color = c;
        }

        public static void	ColorPop()
        {
            Gizmos.color = colorStack;
        }

        public static void	SetColor(Color c)
        {
            Gizmos.color = c;
        }

        public static void SetColorAlpha(Color c, float alpha)
        {
            Gizmos.color = new Color(c.r, c.g, c.b, alpha);
        }

        public static void DrawAxis(Vector3 startPos, Vector3 foward, Vector3 up, float scale = 1)
        {
            // The returned color is kept locally instead of relying on the shared slot, but this
            // push still overwrites that slot for any caller that pushed earlier.
            var     gizmoColor = ColorPush();

            SetColor(Color.blue);
            Gizmos.DrawLine(startPos, startPos + foward * scale);

            SetColor(Color.green);
            Gizmos.DrawLine(startPos, startPos + up * scale);

            SetColor(Color.red);
            // Cross(up, foward) supplies the third axis; with up (0,1,0) and foward (0,0,1) it is
            // (1,0,0). Nothing is normalized, so line lengths follow the input vectors times
            // scale.
            Gizmos.DrawLine(startPos, startPos + Vector3.Cross(up, foward) * scale);

            ColorPop(gizmoColor);
        }


        public static void DrawCapsule(Vector3 startPos, Vector3 endPos, float radius)
        {
            var matrix = Gizmos.matrix;
            Vector3 diff = endPos - startPos;
            Vector3 normal = diff.normalized;
            float height = diff.magnitude;

            // startPos and endPos are the capsule's outer tips, not the sphere centers; with
            // height 4 and radius 1, the spheres sit at local z 1 and z 3.
            Vector3 top = Vector3.forward * radius;              // 頂点
            Vector3 bulge = Vector3.forward * (height - radius); // 膨らみ

            // After this, local +Z points from startPos to endPos, so the shapes below can be laid
            // out along Vector3.forward.
            Gizmos.matrix = Matrix4x4.TRS(startPos, Quaternion.FromToRotation(Vector3.forward, normal), Vector3.one);

            // ワイヤーフレームで円を描く
            Gizmos.DrawWireSphere(top, radius);
            Gizmos.DrawWireSphere(bulge, radius);

            Vector3[] dirs = new Vector3[]
            {
                new Vector3(-1, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(1, 0, 0),
                new Vector3(0, -1, 0)
            };

            // ワイヤーフレームで線を引く
            for (int i = 0; i < dirs.Length; i++)
            {
                // Four side lines, offset one radius along -X, +Y, +X and -Y, join the two
                // spheres.
                Gizmos.DrawLine(top + (dirs[i] * radius), bulge + (dirs[i] * radius));
            }

            Gizmos.matrix = matrix;
        }

        public static void DrawSphereCast(Vector3 startPos, Vector3 direction, float distance, float radius)
        {
            var matrix = Gizmos.matrix;
            var endPos	= Vector3.forward * distance;              // 頂点

            // Only the rotation of direction is used, so its length does not matter; distance
            // alone sets how far away the end sphere is drawn.
            Gizmos.matrix = Matrix4x4.TRS(startPos, Quaternion.FromToRotation(Vector3.forward, direction), Vector3.one);

            // ワイヤーフレームで円を描く
            Gizmos.DrawWireSphere(endPos, radius);
            Gizmos.DrawLine(Vector3.zero, endPos);
            Gizmos.matrix = matrix;
        }

        public static void DrawWireCapsule(Vector3 _pos, Quaternion _rot, float _radius, float _height, Color _color = default (Color))
        {
        }


    }


}
