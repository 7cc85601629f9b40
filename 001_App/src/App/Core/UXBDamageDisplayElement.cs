/*
 * Damage-number display element: SetUsageValues writes the number into its text and places it
 * through its world-to-screen follower with an extra screen-space offset. TargetCamera exposes
 * that follower's camera, so owners can test positions against the same camera.
 */
using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// The major component of showing damage number in this widget
    /// inheritance:  UXPlayOnOffAnimatorAutoDisableDisplayElement, UXFormattedAnimator, UXFormattedComponent
    /// </summary>
    public sealed class UXBDamageDisplayElement
        : UXPlayOnOffAnimatorAutoDisableDisplayElement
    {
        [SerializeField] private UXFormattedText m_text = default;
        [SerializeField] private UXWorldToScreen m_worldToScreen = default;

        /// <summary>
        /// the camera to show the number
        /// </summary>
        public Camera TargetCamera { get { return this.m_worldToScreen.TargetCamera; } }

        /// <summary>
        /// Call only after creation, since both children are created in OnCreate. The text shows
        /// the plain integer, and the screen offset is applied on top of the followed world
        /// position.
        /// </summary>
        public void SetUsageValues(int _nDamageValue, Vector3 _v3BasisWorldDisplayPos, Vector2 _v2ScreenSpaceOffset)
        {
            this.m_text.SetTextUnformattedInt(_nDamageValue);
            this.m_worldToScreen.SetFollowOffsetRelative(_v3BasisWorldDisplayPos);
            this.m_worldToScreen.ScreenSpaceOffset = _v2ScreenSpaceOffset;
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        protected override void OnCreate()
        {
            base.OnCreate();
            this.m_text.Create();
            this.m_worldToScreen.Create();
        }

        /// <summary>
        /// Disposes the follower before the text, the reverse of the creation order in OnCreate.
        /// </summary>
        protected override void DoDispose()
        {
            if (null != this.m_worldToScreen)
            {
                this.m_worldToScreen.Dispose();
                this.m_worldToScreen = null;
            }

            if (null != this.m_text)
            {
                this.m_text.Dispose();
                this.m_text = null;
            }

            base.DoDispose();
        }
    }
}
