/*
 * Fills the stage title's three texts (chapter, mission name and objective) from one mission row
 * and leaves the Animator off until it is played. Create is not run from Awake, so Create must be
 * called with a mission ID. OnCreate then looks up that row in the data table, creates each text
 * and sets its text ID. Playing, skipping and the completion action come from the base class.
 */
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.UI;
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame.Cartridge;
using App.Core;
using App;

/// <summary>
///  ミッション毎の掛け声演出制御。
/// </summary>
public sealed class UXBStageTitleController : UXPlayOnOffAnimatorAutoDisableSingleAction
{
    /// <summary>
    /// 表示ミッションID
    /// </summary>
    private DataTableMission.ID m_eTargetMissionID = DataTableMission.ID.NONE;

    /// <summary>
    /// "ステージタイトル"の枠テキスト
    /// </summary>
    [SerializeField]
    private UXDataTableText m_splitChapterText;

    /// <summary>
    /// メインタイトル
    /// </summary>
    [SerializeField]
    private UXDataTableText m_splitTitleText;

    /// <summary>
    /// ターゲットテキスト
    /// </summary>
    [SerializeField]
    private UXDataTableText m_objectiveText;

    protected override bool RunCreateOnAwake { get { return false; } }

    /// <summary>
    /// The ID must be stored before Create, because OnCreate reads it; a plain Create() would look
    /// up the default NONE.
    /// </summary>
    public void Create(DataTableMission.ID _eTargetMissionID)
    {
        m_eTargetMissionID = _eTargetMissionID;
        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // ミッションデータテーブル参照
        var dataTableMissionData = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>().Data(m_eTargetMissionID);

        // ミッションのチャプター名作成
        m_splitChapterText.Create();
        // Each text is created before its ID is set. The IDs are ints taken straight from the
        // mission row.
        m_splitChapterText.DataTableTextIDAsInt = dataTableMissionData.chapterName;

        // ミッション名作成
        m_splitTitleText.Create();
        m_splitTitleText.DataTableTextIDAsInt = dataTableMissionData.missionName;

        // ミッションのターゲット名表示
        m_objectiveText.Create();
        m_objectiveText.DataTableTextIDAsInt = dataTableMissionData.objectiveText;

        // Animatorを無効化
        IsAnimatorEnabled = false;
    }

    protected override void DoDispose()
    {
        // Texts are disposed in reverse creation order and nulled, so a repeated dispose skips
        // them.
        if (null != m_objectiveText)
        {
            m_objectiveText.Dispose();
            m_objectiveText = null;
        }
        if (null != m_splitTitleText)
        {
            m_splitTitleText.Dispose();
            m_splitTitleText = null;
        }
        if (null != m_splitChapterText)
        {
            m_splitChapterText.Dispose();
            m_splitChapterText = null;
        }

        base.DoDispose();
    }
}
