/*
 * Gives static access to the active MissionSystem and the mission transitions built on it. It also
 * declares BattleStage, which holds one stage's layout scene, placement loader, script, and its
 * positioning, group, wave and NavMesh surface lists. The mission property must be assigned before
 * GoToMission, GoToMissionIndex or RetryMission runs, because each one uses it without a null
 * check. NextScene stops real-time cut-ins and fades out the result BGM. It then either advances
 * GameManager's scene-progress sequence or starts a loading sequence that requests the ChapterHome
 * chapter.
 */
using System.Collections.Generic;
using App;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App.ActorCartridge;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceProviders;


/// <summary>
/// ミッション用のブロック情報
/// </summary>
class BattleStage
{

    //! シーンデータ
    public SceneInstance                   layoutScene;
    public LoadStage.LoadStageSystem       loadStageSystem = new LoadStage.LoadStageSystem();    ///< 配置ロードシステム
    public MissionScript                   script;

    //! 配置情報
    public List<MissionActorPositioning>   position        = new List<MissionActorPositioning>();
    public List<MissionActorGroup>         group           = new List<MissionActorGroup>();
    public List<MissionActorWave>          wave            = new List<MissionActorWave>();

    //! NavMesh実行エリア
    public List<MissionNavMeshSurface>     navMeshSurfaces = new List<MissionNavMeshSurface>();
}





class Mission
{
    public static MissionSystem mission { set; get;}

    public static void GoToMission(DataTableMission.ID missionID, DataTableDifficulty.ID difficultyID) {
        // The ID is recorded in GameManager before the mission system is asked to go to that
        // mission.
        GameFrame.GetCartridge<App.Core.GameManager>().PlayMissionID = missionID;
        mission.GotoMission((uint)missionID, difficultyID);
    }

    public static void GoToMissionIndex( int missionIndex) {
        mission.GotoMissionIndex(missionIndex);
    }

    /// <summary>
    /// 現在のミッションを再開する。
    /// </summary>
    public static void RetryMission()
    {
        mission.RetryMission();
    }

    public static void NextScene()
    {
        var controller = CartridgeBase<App.Core.RealTimeCutInSystemManager>.Instance;
        controller.Stop();

		CartridgeBase<BattleUIManager>.Instance?.battleController?.RequestStartFadeOutResultBGM(); // リザルト画面中のBGMをフェードアウト再生に

        // While a scene-progress sequence is running, that sequence chooses the next scene, and
        // the early return stops a ChapterHome request from also being made.
        if (CartridgeBase<GameManager>.Instance.IsInSceneProgressSequence)
        {
            CartridgeBase<GameManager>.Instance.AdvanceSceneProgress(null);
            return;
        }

        // The chapter request is wrapped in an action and handed to the loading sequence, not
        // issued directly here.
        System.Action action = () =>
        {
            CartridgeBase<SceneOrganizer>
                .Instance
                    .RequestChapterSceneFromName("ChapterHome");
        };

        PersistentUIControllerGF.ObjectInstance.StartEnterLoadingSequence(action);
    }
}
