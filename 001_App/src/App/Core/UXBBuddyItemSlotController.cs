
/*
 * Shows one item slot as an icon sprite plus a count text, and hides or shows the icon and the
 * count together. Both child widgets are created in OnCreate and disposed in DoDispose.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.Core
{
    /// <summary>
    /// reference:Scenarios/10_LobbyMenu/05_LobbyMenuParty
    /// the BuddyItemSlot and play item info, how many items the user have
    /// prefab:Assets/UnityDev/App/00_ResourcesExt/02_UI/prefab/00_Component/Item/UI_BoardItemObject/UI_BoardItemObject.prefab
    /// </summary>
    public sealed class UXBBuddyItemSlotController
        : UXFormattedComponent
    {
        [SerializeField] private UXFormattedImage m_itemIcon = default;
        [SerializeField] private UXBBuddyItemCountTextController m_countText = default;
        [SerializeField] private GameObject m_countParent = default;

        /// <summary>
        /// The setter toggles the icon and the count parent together, but the getter reads only the
        /// icon's state, so the two can disagree if either is toggled elsewhere.
        /// </summary>
        public bool IsItemIconActive
        {
            get
            {
                return this.m_itemIcon.gameObject.activeSelf;
            }
            set
            {
                this.m_itemIcon.gameObject.SetActive(value);
                this.m_countParent.SetActive(value);
            }
        }

        public void SetItemIconSprite(Sprite _sprite)
        {
            this.m_itemIcon.Sprite = _sprite;
        }

        public void SetCountText(int _nCount)
        {
            // The count is passed on unchanged; formatting is left to the count text controller.
            this.m_countText.SetCountText(_nCount);
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        protected override void OnCreate()
        {
            base.OnCreate();
            this.m_itemIcon.Create();
            this.m_countText.Create();
        }

        protected override void DoDispose()
        {
            // The count parent is only referenced, so it is cleared without being disposed; the
            // two created children are disposed in reverse creation order.
            this.m_countParent = null;

            if (null != this.m_countText)
            {
                this.m_countText.Dispose();
                this.m_countText = null;
            }

            if (null != this.m_itemIcon)
            {
                this.m_itemIcon.Dispose();
                this.m_itemIcon = null;
            }

            base.DoDispose();
        }
    }
}
