/*
 * Puts a localized data-table string into the text of a formatted text component. A new ID set
 * through DataTableTextID or DataTableTextIDAsInt re-reads the string at once. Creation also
 * re-reads it, and creation can run on Awake when the serialized flag is set. Subclasses can
 * override RefreshTextFromID to choose the ID some other way.
 */
using UnityEngine;
using UnityEngine.UI;
using App;

// データテーブルのテキストをセットするコンポーネント
public class UXDataTableText : UXFormattedText
{
    /// <summary>
    /// Serialized starting ID; OnCreate shows the text for it.
    /// </summary>
    [SerializeField] private DataTableText.ID m_dataTableTextID = DataTableText.ID.NONE;
    [SerializeField] private bool             m_createAutomatically = false;

    /// <summary>
    /// Converts the int with EnumUtils.IntCast and then goes through the DataTableTextID setter.
    /// </summary>
    public int DataTableTextIDAsInt       { set { DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(value); } }

    // 反映させるDataTableTextのIDを設定し、テキストを再設定しなおす.
    public DataTableText.ID DataTableTextID
    {
        set
        {
            // 前回と一緒なら書き換えない.
            if (m_dataTableTextID == value)
            {
                // Assigning the same ID does nothing, so setting NONE on a component that already
                // holds NONE will not touch the text.
                return;
            }

            m_dataTableTextID = value;

            RefreshTextFromID();
        }
        get { return m_dataTableTextID; }
    }

    /// <summary>
    /// テキストIDを元にテキストを再設定する.
    /// </summary>
    protected virtual void RefreshTextFromID()
    {
        // 1行にして渡すモードが有効な場合は改行をスペースに置き換える.
        if (IsEnhancedLegibilityRemoveLineReturnsActive)
        {
            // In single-line mode every newline becomes a space, so "A\nB" is shown as "A B".
            Text.text = DataTableExtensions.GetLocalizedText(DataTableTextID).Replace('\n', ' ');
        }
        // テキストをそのまま代入.
        else
        {
            Text.text = DataTableExtensions.GetLocalizedText(DataTableTextID);
        }
    }

    /// <summary>
    /// パブリックからテキストのIDによるテキストの更新を発行できるようにする.
    /// </summary>
    public void RequestRefreshTextFromID()
    {
        // Virtual call, so subclasses such as the regional variant use their own ID choice.
        RefreshTextFromID();
    }

    protected override bool RunCreateOnAwake { get { return m_createAutomatically; } }

    protected override void OnCreate()
    {
        // The base setup runs first so Text is ready before it is written.
        base.OnCreate();

        // テキストをセットし直す.
        RefreshTextFromID();
    }
}
