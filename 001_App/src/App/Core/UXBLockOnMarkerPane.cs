using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXFormattedComponent
    /// UI representation in battle scene, represent the character who is under lock on state
    /// <prefab:path>Assets/UnityDev/App/00_ResourcesExt/00_Scenario/30_Battle/UX_BattleHud/UX_LockOnMarker/UX_LockOnMarkerCanvasPane</prefab:path>
    /// </summary>
    public sealed class UXBLockOnMarkerPane
        : UXFormattedComponent
    {
        [SerializeField] private UXLockAlphaFade m_lockAlphaFade = default;
        [SerializeField] private UXWorldToScreen m_worldToScreen = default;
        private GameObject m_gameObject;

        private bool IsActive
        {
            get
            {
                return this.m_gameObject.activeSelf;
            }
            set
            {
                this.m_gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// used by other display manager to control the display of this UI
        /// </summary>
        /// <param name="_bShouldShow"></param>
        public void Show(bool _bShouldShow)
        {
            // Showing activates the object at once. Hiding only clears the lock, so the fade-out
            // can play before the object is deactivated.
            this.m_lockAlphaFade.IsLocked = _bShouldShow;

            if (_bShouldShow)
            {
                this.IsActive = true;
            }
        }

        /// <summary>
        /// Convert world position to screen position, so we can caculate the relative position in UI view
        /// </summary>
        /// <param name="_v3TargetWorldPos">relative world position</param>
        public void RefreshTargetWorldPosition(Vector3 _v3TargetWorldPos)
        {
            this.m_worldToScreen.SetFollowOffsetRelative(_v3TargetWorldPos);
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        protected override void OnCreate()
        {
            base.OnCreate();
            this.m_lockAlphaFade.Create();
            this.m_lockAlphaFade.OnFinishFade.AddListener(
                (bool _bIsLocked) =>
                {
                    // Whenever a fade finishes, the active state follows the lock. A fade-in
                    // leaves the object active, and a fade-out deactivates it.
                    this.IsActive = _bIsLocked;
                });

            this.m_worldToScreen.Create();

            // The object is cached before IsActive is used, then starts hidden until Show(true).
            this.m_gameObject = this.gameObject;
            this.IsActive = false;
        }

        protected override void DoDispose()
        {
            if (null != this.m_worldToScreen)
            {
                this.m_worldToScreen.Dispose();
                this.m_worldToScreen = null;
            }

            if (null != this.m_lockAlphaFade)
            {
                this.m_lockAlphaFade.Dispose();
                this.m_lockAlphaFade = null;
            }
            this.m_gameObject = null;
            base.DoDispose();
        }
    }
}
