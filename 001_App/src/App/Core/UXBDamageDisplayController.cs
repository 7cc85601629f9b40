using System;
using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXDisplayClonelistController, UXDisplayPlayOnOffController, UXDisplayController, UXFormattedController, UXFormattedComponent
    /// prefab:Assets/UnityDev/App/00_ResourcesExt/00_Scenario/80_ReferenceSupplement/Supplement_Common/03_DeleteAfterRelease/DamageDisplay/DamageDisplayController_Sample.prefab
    /// </summary>
    public sealed class UXBDamageDisplayController
        : UXDisplayClonelistController<UXBDamageDisplayElement>
    {
        /// <summary>
        /// when transparencies are limited, a damage of 1 is only displayed while fewer elements than this are in use
        /// </summary>
        [SerializeField] private int m_limitTransparenciesLowDamageDisplayLimit = 15;

        /// <summary>
        /// store the local state in this widget
        /// </summary>
        private bool m_bShouldLimitTransparencies;

        private Camera m_targetCamera;

        /// <summary>
        /// max radial offset in screen space
        /// </summary>
        [SerializeField] private float m_instanceScreenSpaceMaxRadialOffset = 100f;

        /// <summary>
        /// min radial offset in screen space
        /// </summary>
        [SerializeField] private float m_instanceScreenSpaceMinRadialOffset = 0f;

        /// <summary>
        /// use this method to control what number will be displayed for you
        /// </summary>
        public void RequestDisplayDamage(int _nDamageValue, Vector3 _v3BasisWorldDisplayPos)
        {
            // When transparencies are limited, a damage of exactly 1 is dropped if one more
            // element would exceed the limit. With the default 15, it shows only while 14 or fewer
            // are in use. Other values skip this check.
            if (this.m_bShouldLimitTransparencies && 1 == _nDamageValue)
            {
                if (this.CalcInUseElementCount() + 1 > this.m_limitTransparenciesLowDamageDisplayLimit)
                {
                    return;
                }
            }

            // Points outside the target camera's viewport never take an element.
            if (UXWorldToScreen.TestOutsideViewport(this.m_targetCamera, _v3BasisWorldDisplayPos))
            {
                return;
            }

            // StartDisplay returns null when no clone can be used. The request is then dropped
            // silently.
            UXBDamageDisplayElement element = this.StartDisplay();
            if (null == element)
            {
                return;
            }

            element.SetUsageValues(_nDamageValue, _v3BasisWorldDisplayPos, this.GenerateScreenSpaceOffset());
        }
        /// <summary>
        /// The offset has a random radius in [min, max] and a random angle over the full circle.
        /// With the defaults 0 and 100, a number lands up to 100 screen units away in any
        /// direction.
        /// </summary>
        private Vector2 GenerateScreenSpaceOffset()
        {
            Vector2 v2ScreenSpaceOffset;
            MathUtils.PolarToCartesian(UnityEngine.Random.Range(this.m_instanceScreenSpaceMinRadialOffset, this.m_instanceScreenSpaceMaxRadialOffset),
                                    UnityEngine.Random.Range(0, Mathf.PI * 2),
                                    out v2ScreenSpaceOffset);

            return v2ScreenSpaceOffset;
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        protected override void OnCreate()
        {
            base.OnCreate();

            // This is read once at creation, so a later change to the platform setting is not
            // picked up.
            this.m_bShouldLimitTransparencies = App.Core.PlatformSpecificGF.Instance.GenericManager.ShouldLimitTransparencies;
            // All clones are taken to share the camera of this one element.
            UXBDamageDisplayElement element = this.ArbitraryElement;
            this.m_targetCamera = element.TargetCamera;
        }

        protected override void DoDispose()
        {
            this.m_targetCamera = null;
            base.DoDispose();
        }
    }
}
