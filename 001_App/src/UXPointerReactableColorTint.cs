/*
 * Shows pointer state by tinting one image. Highlighted uses the selected color; normal and
 * disabled both use the unselected color, which is half-transparent white by default. The image is
 * created lazily when references are cached and is disposed along with this component.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using Unity.Mathematics;
using UnityEngine;
using Object = UnityEngine.Object;
using App;


public sealed class UXPointerReactableColorTint : UXPointerReactableBase
{
    private static readonly Color c_cDefaultUnselectedColor = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
    private static readonly Color c_cDefaultSelectedColor = Color.white;

    [SerializeField]
    private UXFormattedImage m_colorTintImage;
    [SerializeField]
    private Color m_unselectedColor = c_cDefaultUnselectedColor;
    [SerializeField]
    private Color m_selectedColor = c_cDefaultSelectedColor;


    protected override void MakeNormal()
    {
        base.MakeNormal();
        m_colorTintImage.Color = m_unselectedColor;
    }

    protected override void MakeHighlighted()
    {
        base.MakeHighlighted();
        m_colorTintImage.Color = m_selectedColor;
    }

    /// <summary>
    /// Disabled uses the same color as normal, so the two states look alike.
    /// </summary>
    protected override void MakeDisabled()
    {
        base.MakeDisabled();
        m_colorTintImage.Color = m_unselectedColor;
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // The image is created only once, because IsFunctional's setter caches references every
        // time it is set.
        if (!m_colorTintImage.IsCreated)
        {
            m_colorTintImage.Create();
        }
    }

    protected override void DoDispose()
    {
        if (null != m_colorTintImage)
        {
            m_colorTintImage.Dispose();
            m_colorTintImage = null;
        }

        base.DoDispose();
    }
}
