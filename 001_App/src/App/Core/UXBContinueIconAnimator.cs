
/*
 * Continue-icon animation element whose only added behaviour is switching its Animator's DummyLoop
 * bool. The two icon images are serialized references that are only cleared on dispose.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXPlayOnOffAnimatorAutoDisableDisplayElement, UXFormattedAnimator, UXFormattedComponent
    /// </summary>
    public sealed class UXBContinueIconAnimator
       : UXPlayOnOffAnimatorAutoDisableDisplayElement
    {
        [SerializeField] private Image m_mainIconImage = default;
        [SerializeField] private Image m_exIconImage = default;

        private const string c_sDummyLoopBoolName = "DummyLoop";

        public void SetUseDummyLoop(bool _bUseDummyLoop)
        {
            // The bool is set only while the Animator is active and enabled; a call made while it
            // is inactive is dropped, not stored for later.
            if (this.Animator.isActiveAndEnabled)
            {
                this.Animator.SetBool(c_sDummyLoopBoolName, _bUseDummyLoop);
            }
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        protected override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void DoDispose()
        {
            this.m_exIconImage = null;
            this.m_mainIconImage = null;
            base.DoDispose();
        }
    }
}
