// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public int GetSiblingIndex() => m_parent != null ? m_parent.m_children.IndexOf(this) : World.Roots(m_go.m_scene).IndexOf(m_go);
        public void SetSiblingIndex(int index) => World.SetSiblingIndex(this, index);
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) => World.SetParent(this, p, worldPositionStays);
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var hit = t.m_children.Find(c => c.name == part);
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        // Turns about the object's own axes.
        public void Rotate(float xAngle, float yAngle, float zAngle) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up); }
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        // The inverse of localToWorldMatrix: unscale(unrotate(p - position)).
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                var s = lossyScale; var inv = Quaternion.Inverse(rotation);
                Vector3 cx = inv * Vector3.right, cy = inv * Vector3.up, cz = inv * Vector3.forward;
                var m = Matrix4x4.identity;
                m.m00 = cx.x / s.x; m.m01 = cy.x / s.x; m.m02 = cz.x / s.x;
                m.m10 = cx.y / s.y; m.m11 = cy.y / s.y; m.m12 = cz.y / s.y;
                m.m20 = cx.z / s.z; m.m21 = cy.z / s.z; m.m22 = cz.z / s.z;
                var p = position;
                m.m03 = -(m.m00 * p.x + m.m01 * p.y + m.m02 * p.z); m.m13 = -(m.m10 * p.x + m.m11 * p.y + m.m12 * p.z); m.m23 = -(m.m20 * p.x + m.m21 * p.y + m.m22 * p.z);
                return m;
            }
        }
        public Vector3 position
        {
            get => m_parent == null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_LocalRotation : m_parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 lossyScale => m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.lossyScale, m_LocalScale);
        /// <summary>
        /// World points are built from position, rotation and lossyScale, so when a parent with
        /// non-uniform scale holds a rotated child, the result can differ from Unity, which applies
        /// each ancestor's full matrix and keeps the skew that scale produces.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) { var s = lossyScale; var v = Quaternion.Inverse(rotation) * (p - position); return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z); }
    }
}
