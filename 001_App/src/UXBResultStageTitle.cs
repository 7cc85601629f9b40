/*
 * Shows the chapter name and difficulty on the result screen. Create must supply the GameManager
 * first, because the async init reads the mission ID and difficulty from it. When the difficulty
 * is NONE, NormalMission is shown instead.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using App;

/// <summary>
/// リザルトステージ内のタイトル表示
/// </summary>
public class UXBResultStageTitle : UXFormattedComponent
{
    /// <summary>
    /// 章
    /// </summary>
    [Tooltip("章")]
    [SerializeField]
    private UXFormattedText m_chapterText;

    [Tooltip("難易度表示用コンポーネント")]
    [SerializeField]
    UXDifficultyImageSet m_difficultyImage;

    // GameManagerへの参照
    App.Core.GameManager m_gameManager = null;

    public void Create(App.Core.GameManager _gameManager)
    {
        m_gameManager = _gameManager;

        m_chapterText.Create();
        m_difficultyImage.Create();
    }

    protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => _AsyncInit;

    private async UniTask _AsyncInit(CancellationToken token)
    {
        // The difficulty image must be created before its displayed ID is set.
        await UniTask.WaitUntil(() => m_difficultyImage.IsCreated, PlayerLoopTiming.Update);

        m_difficultyImage.ShowDifficultyIDExclusive = m_gameManager.MissionDifficult != App.DataTableDifficulty.ID.NONE
            ? m_gameManager.MissionDifficult : App.DataTableDifficulty.ID.NormalMission;

        // Waits until the DataTable cartridge exists and is ready before reading the mission
        // table.
        if (!Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing
            || !Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady())
        {
            await UniTask.WaitUntil(() => Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing && Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady(), PlayerLoopTiming.Update);
        }
        App.DataTableMission missionTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableMission>();
        // The chapterName value from the current PlayMissionID's row is cast to a text ID and then
        // localized.
        m_chapterText.SetTextBasic(((App.DataTableText.ID)missionTable.Data(m_gameManager.PlayMissionID).chapterName).GetLocalizedText());
    }
    protected override void DoDispose()
    {
        base.DoDispose();

        m_chapterText?.Dispose();
        m_difficultyImage?.Dispose();

        m_chapterText = null;
        m_difficultyImage = null;

        m_gameManager = null;
    }
}
