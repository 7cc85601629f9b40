/*
 * Wraps the Image component on the same GameObject, which RequireComponent guarantees, and exposes
 * its visibility, alpha, color and sprite. The reference is fetched in OnCacheReferences, so the
 * accessors need that step to have run first. DoDispose clears the sprite and drops the reference.
 * Assigning Sprite calls the OnSetSprite hook, which subclasses override to react to sprite
 * changes.
 */
namespace App
{
    using UnityEngine.UI;
    using UnityEngine;

    [RequireComponent(typeof(Image))]
    public class UXFormattedImage : UXFormattedComponent
    {
        private Image m_image = null;

        public Image Image
        {
            get
            {
                return m_image;
            }
        }

        public void RequestSetVisible(bool _bIsVisible)
        {
            // Toggles Image.enabled, which hides the rendering without deactivating the
            // GameObject.
            IsImageVisibleInternal = _bIsVisible;
        }

        protected bool IsImageVisibleInternal
        {
            get
            {
                return m_image.enabled;
            }

            set
            {
                m_image.enabled = value;
            }
        }

        public virtual float Alpha
        {
            get
            {
                return Image.GetAlpha();
            }
            set
            {
                Image.SetAlpha(value);
            }
        }

        public Color Color
        {
            get
            {
                return Image.color;
            }
            set
            {
                Image.color = value;
            }
        }

        public Sprite Sprite
        {
            get
            {
                return Image.sprite;
            }
            set
            {
                Image.sprite = value;
                // Called after the sprite is assigned, so overrides see the new sprite.
                OnSetSprite();
            }
        }

        public bool ImageHasSprite => (null != Sprite);

        protected virtual void OnSetSprite()
        {
        }

        protected override void OnCacheReferences()
        {
            base.OnCacheReferences();

            // Keeps a reference found earlier, so caching again does not repeat GetComponent.
            if (null == m_image)
            {
                m_image = GetComponent<Image>();
            }
        }

        protected override void DoDispose()
        {
            base.DoDispose();

            if (null != m_image)
            {
                m_image.sprite = null;
                m_image = null;
            }
        }
    }
}
