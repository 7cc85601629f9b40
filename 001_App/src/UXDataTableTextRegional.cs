/*
 * Like the data-table text component, but it can swap in a second ID when the platform region is
 * Asia. It only overrides how the ID is chosen at refresh time, so setters and creation in the
 * base class use this choice.
 */
using UnityEngine;
using UnityEngine.UI;

using Rensaren.GameFrame;
using App;
using App.Core;

// データテーブルのテキストをリージョンを参考にしてセットするコンポーネント
public sealed class UXDataTableTextRegional : UXDataTableText
{
    /// <summary>
    /// NONE turns the Asia override off.
    /// </summary>
    [SerializeField] private DataTableText.ID m_asiaOverrideDataTableTextID = DataTableText.ID.NONE; // アジア圏で設定させるデータテーブルのテキストのID.

    // リージョンによるテキストの適用の上書き対象がある
    private bool HasAsiaOverrideDataTableTextID { get { return DataTableText.ID.NONE != m_asiaOverrideDataTableTextID; } }

    protected override void RefreshTextFromID()
    {
        // The override applies only when its ID is not NONE and the region reported by the
        // platform manager is Asia; otherwise the base ID is used.
        DataTableText.ID textID;

        // リージョンによる上書き対象があり、アジアリージョンであれば、リージョン上書き用のIDで処理.
        if (HasAsiaOverrideDataTableTextID && AppConsts.Publishing.Region.Asia == CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.Region)
        {
            textID = m_asiaOverrideDataTableTextID;
        }
        // 通常時はそのままのIDで処理.
        else
        {
            textID = DataTableTextID;
        }

        // The text is assigned as it is, without the newline-to-space replacement that the base
        // class applies in single-line mode.
        Text.text = DataTableExtensions.GetLocalizedText(textID);
    }

    protected override void OnCreate()
    {
        // The base OnCreate calls the overridden RefreshTextFromID, so the region check also runs
        // at creation.
        base.OnCreate();
    }
}
