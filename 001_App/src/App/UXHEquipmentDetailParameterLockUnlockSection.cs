/*
 * Equipment detail section that adds one formatted value text. The text is created with the
 * section and is disposed and nulled before the base section is released.
 */
using UnityEngine;

namespace App
{
    public sealed class UXHEquipmentDetailParameterLockUnlockSection : UXHEquipmentDetailSectionBase
    {
        [SerializeField]
        private UXFormattedText m_valueText;

        public UXFormattedText ValueText => m_valueText;

        protected override void OnCreate()
        {
            base.OnCreate();

            m_valueText.Create();
        }

        protected override void DoDispose()
        {
            if (null != m_valueText) {
                m_valueText.Dispose();
                m_valueText = null;
            }

            base.DoDispose();
        }
    }
}
