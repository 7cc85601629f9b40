/*
 * Full-screen window that shows a single sprite: PopUpForSprite assigns the sprite to the
 * serialized image before popping up, and creation takes selection focus and creates the image.
 */
using System;
using UnityEngine;
using App;

public class UXFullscreenImageWindow : UXFullscreenWindowBase
{
    [SerializeField] private UXFormattedImage m_image;
    protected UXFormattedImage Image { get { return m_image; } }

    public void PopUpForSprite(Sprite _sprite, Action<object> _callback = null)
    {
        m_image.Sprite = _sprite;
        PopUp(_callback);
    }

    #region Overrides
    protected override void OnCreate()
    {
        base.OnCreate();

        m_stealSelectionFocus = true;
        m_image.Create();
    }
    protected override void DoDispose()
    {
        base.DoDispose();
        m_image = null;
    }
    #endregion
}
