/*
 * Resizes the Image to its sprite's pixel rect times Scale whenever the sprite or the scale
 * changes, unless recalculation is turned off.
 */
namespace App
{
    using UnityEngine;

    public class UXSpriteChangeImage : UXFormattedImage
    {
        [SerializeField]
        private bool m_recalcDimensionsOnSpriteChange = true;
        public bool RecalcDimensionsOnSpriteChange
        {
            get
            {
                return m_recalcDimensionsOnSpriteChange;
            }
            set
            {
                m_recalcDimensionsOnSpriteChange = value;
            }
        }
        [SerializeField]
        private float m_scale = 1.0f;
        public float Scale
        {
            get
            {
                return m_scale;
            }
            set
            {
                m_scale = value;
                RecalcDimensions();
            }
        }

        #region UXFormattedImage
        protected override void OnSetSprite()
        {
            base.OnSetSprite();

            RecalcDimensions();
        }
        #endregion

        private void RecalcDimensions()
        {
            Sprite imageSprite = Sprite;
            // Skipped when recalculation is off or no sprite is set, which leaves the current
            // size. For example, a 64x32 sprite at Scale 1.5 gives a sizeDelta of 96x48.
            if (true == m_recalcDimensionsOnSpriteChange
             && null != imageSprite)
            {
                Image.rectTransform.sizeDelta = new Vector2(Scale * imageSprite.rect.width, Scale * imageSprite.rect.height);
            }
        }

        protected override void DoDispose()
        {
            if (null != Image
            && null != Image.sprite)
            {
                // Set on Image directly rather than through Sprite, so no resize runs during
                // disposal.
                Image.sprite = null;
            }

            base.DoDispose();
        }
    }
}
