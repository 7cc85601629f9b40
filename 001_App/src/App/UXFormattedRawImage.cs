/*
 * Abstract counterpart of the image wrapper for a RawImage on the same GameObject, exposing its
 * alpha and color. The RawImage is fetched in OnCacheReferences, so alpha and color need that step
 * to have run first. DoDispose only drops the reference and leaves the component's texture
 * untouched.
 */
namespace App
{
    using UnityEngine.UI;
    using UnityEngine;

    [RequireComponent(typeof(RawImage))]
    public abstract class UXFormattedRawImage : UXFormattedComponent
    {
        private RawImage m_image = null;

        public RawImage Image
        {
            get
            {
                return m_image;
            }
        }
        
        public virtual float alpha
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

        public Color color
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

        protected override void OnCacheReferences()
        {
            base.OnCacheReferences();

            if (null == m_image)
            {
                m_image = GetComponent<RawImage>();
            }
        }

        protected override void DoDispose()
        {
            base.DoDispose();

            if (null != m_image)
            {
                m_image = null;
            }
        }
    }
}
