/*
 * Base for the album pane's detail sections. It holds the title text that each section sets in
 * Refresh and creates that text during the section's own OnCreate.
 */
using UnityEngine;

using App;
public abstract class UXHAlbumPaneBaseSection : UXSlaveDetailSection<UXHAlbumPane>
{
    [SerializeField]
    private UXDataTableText     m_titleText;
    protected UXDataTableText   TitleText
    {
        get
        {
            return m_titleText;
        }
    }
    protected override void OnCreate()
    {
        base.OnCreate();

        m_titleText.Create();
    }
    protected override void DoDispose()
    {
        m_titleText = null;

        base.DoDispose();
    }
}
