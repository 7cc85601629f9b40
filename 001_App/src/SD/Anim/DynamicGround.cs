/*
 * Holds a rigidbody with its position and rotation as of the last Update call, plus a flag for
 * whether one is set.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SD.Anim
{
    public struct DynamicGround
    {
        public Rigidbody rigidbody;
        public Quaternion prevRotation;
        public Vector3 prevPosition;
        public bool isActive;
        public void Reset()
        {
            isActive = false;
            rigidbody = null;
        }
        public void Update(Rigidbody rigidbody)
        {
            // A null body only clears isActive, leaving the old reference and pose stored; Reset
            // also clears the reference.
            if (null == rigidbody)
            {
                this.isActive = false;
            }
            else
            {
                this.rigidbody = rigidbody;
                this.isActive = true;
                prevRotation = rigidbody.rotation;
                prevPosition = rigidbody.position;
            }

        }
    }
}
