/*
 * Lines up a set of RectTransforms in a row or a column with fixed spacing and sizes this rect
 * along that axis to fit them. OnCreate pins every element to one shared anchor point and zeroes
 * its position, then calls AdjustCentering. AdjustCentering places only the active elements by
 * their midpoints, so callers re-run it after showing or hiding elements, as UXBResultDearnessUI
 * does. CacheChildren can refill the element list from the direct children.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 要素を指定した軸に沿って間隔を空けて並べ、全体の大きさを調整するクラス
/// </summary>
public class UXElementsCentering : UXFormattedRectTransform
{
    /// <summary>整列させたい要素を格納した配列</summary>
    [SerializeField]
    private RectTransform[] m_elements;

    /// <summary>整列させる軸</summary>
    [SerializeField]
    private LayoutAxis m_layoutAxis;

    /// <summary>各要素の間隔</summary>
    [SerializeField]
    private float m_cellSpacing = 16;

    /// <summary>
    /// 整列軸
    /// </summary>
    private enum LayoutAxis
    {
        Horizontal,
        Vertical,

        /// <summary>
        /// None leaves the shared anchor at the center and makes AdjustCentering do nothing.
        /// </summary>
        None
    }

    /// <summary>
    /// オーバーライド
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        if (this.RectTransform == null)
        {
            CacheReferences();
        }

        // x, yともに、中央を基準とするアンカーを定義する
        Vector2 pivot = Vector2.one * 0.5f;

        // The shared anchor is the middle of the left edge for Horizontal, the middle of the
        // bottom edge for Vertical, and the center for None.
        switch (m_layoutAxis)
        {
            case LayoutAxis.Horizontal:
                {
                    // 横方向に並べる場合は左端を基準にする
                    pivot.x = 0;
                    break;
                }

            case LayoutAxis.Vertical:
                {
                    // 縦方向に並べる場合は下端を基準にする
                    pivot.y = 0;
                    break;
                }
        }

        foreach (var elem in m_elements)
        {
            // With anchorMin equal to anchorMax, each element is pinned to that single point, so
            // anchoredPosition is measured from it.
            elem.anchorMin = elem.anchorMax = pivot;
            elem.anchoredPosition = Vector2.zero;
        }

        AdjustCentering();
    }

    /// <summary>
    /// 入力された軸に応じて、配置を調整する
    /// </summary>
    public void AdjustCentering()
    {
        switch (m_layoutAxis)
        {
            case LayoutAxis.Horizontal:
                {
                    AdjustHorizontalCentering();
                    break;
                }

            case LayoutAxis.Vertical:
                {
                    AdjustVerticalCentering();
                    break;
                }
        }
    }

    /// <summary>
    /// 要素を横方向（X軸方向）に参照点も調整した上で並べる
    /// </summary>
    private void AdjustHorizontalCentering()
    {
        float width = 0;
        foreach (var elem in m_elements)
        {
            if (elem.gameObject.activeSelf)
            {
                // Each active element adds its width plus one spacing; with no active element the
                // total ends at -m_cellSpacing.
                width += (elem.rect.width + m_cellSpacing);
            }
        }

        // 最後の要素の後ろに加えた間隔の分を引く
        width -= m_cellSpacing;

        // Only the x size is written, so the height of this rect is left alone.
        Vector2 size = this.RectTransform.sizeDelta;
        size.x = width;
        this.RectTransform.sizeDelta = size;

        float currentPositionX = 0;

        foreach (var elem in m_elements)
        {
            if (elem.gameObject.activeSelf)
            {
                var halfWidth = elem.rect.width / 2;

                // Example: widths 100 and 200 with spacing 16 give a total of 316 and x positions
                // 50 and 216, so the second element ends exactly at 316. This lines up midpoints
                // only when each element's pivot sits at its middle.
                currentPositionX += halfWidth;

                Vector2 pos = elem.anchoredPosition;
                pos.x = currentPositionX;
                elem.anchoredPosition = pos;

                currentPositionX += halfWidth + m_cellSpacing;
            }
        }

    }

    /// <summary>
    /// 要素を縦方向（Y軸方向）に参照点も調整した上で並べる
    /// </summary>
    private void AdjustVerticalCentering()
    {
        float height = 0;
        foreach (var elem in m_elements)
        {
            if (elem.gameObject.activeSelf)
            {
                height += (elem.rect.height + m_cellSpacing);
            }
        }

        // 最後の要素の後ろに加えた間隔の分を引く
        height -= m_cellSpacing;

        Vector2 size = this.RectTransform.sizeDelta;
        size.y = height;
        this.RectTransform.sizeDelta = size;

        // Placement starts from the top, so the first element in the array ends up highest;
        // heights 40 and 60 with spacing 10 give a total of 110 and y positions 90 and 30.
        float currentPositionY = height;

        foreach (var elem in m_elements)
        {
            if (elem.gameObject.activeSelf)
            {
                var halfHeight = elem.rect.height / 2;

                currentPositionY -= halfHeight;

                Vector2 pos = elem.anchoredPosition;
                pos.y = currentPositionY;
                elem.anchoredPosition = pos;

                currentPositionY -= halfHeight + m_cellSpacing;
            }
        }
    }

    /// <summary>
    /// 子要素をキャッシュする
    /// </summary>
    public void CacheChildren()
    {
        var list = new List<RectTransform>();
        // Direct children are collected in sibling order, inactive ones included, and they replace
        // the serialized list; OnCreate's anchor setup is not reapplied to them here.
        foreach (var child in transform)
        {
            if (child is RectTransform)
            {
                list.Add(child as RectTransform);
            }
        }
        m_elements = list.ToArray();
    }

    /// <summary>
    /// 解放処理
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        m_elements = null;
    }
}
