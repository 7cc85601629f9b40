/*
 * Drives a chain of scene changes, each step an object that knows how to move to one scene.
 * SceneProgressSequence keeps the steps in first-in, first-out order, and each call to Advance
 * removes one step and runs its AdvanceScene. Before asking SceneOrganizer for a chapter scene,
 * each step writes whatever that scene needs into static or singleton state, such as an entry
 * state, a play ID or the last played mission. Callers enqueue every step up front and call
 * Advance once per transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using App;

public abstract class SceneProgressDatum {
  public abstract void    AdvanceScene();
}

public sealed class MissionSceneProgressDatum : SceneProgressDatum {
  public  MissionSceneProgressDatum(
    App.DataTableMission.ID           _eMissionID,
    App.DataTableDifficulty.ID        _eDifficultyID)
  {
    m_eMissionID = _eMissionID;
    m_eDifficultyID = _eDifficultyID;
  }

  public override void    AdvanceScene()
  {
    App.DataTableMission.DataPack  dataMission = App.Core.DataTable.Instance.GetTable<App.DataTableMission>().Data(m_eMissionID);
    // Debug missions and sub-scenarios never update LastPlayedMainMissionID; every other mission
    // records it before the jump.
    if (   !dataMission.debugMission
        && !dataMission.IsSubScenario()) // Defer setting the scenario as active until we know that it has been completed.
    {
      App.Core.SaveDataOrganizer.Instance.saveData.uiData.LastPlayedMainMissionID = m_eMissionID;
    }
    Mission.GoToMission(m_eMissionID, m_eDifficultyID);
  }

  private App.DataTableMission.ID           m_eMissionID = App.DataTableMission.ID.NONE;
  private App.DataTableDifficulty.ID        m_eDifficultyID = App.DataTableDifficulty.ID.NONE;
}

public sealed class TalkEventSceneProgressDatum : SceneProgressDatum {
  public  TalkEventSceneProgressDatum(App.DataTableTalkEvent.ID _eTalkEventID)
  { m_eTalkEventID = _eTalkEventID; }

  public override void    AdvanceScene()
  {
    // SceneOrganizer takes only a scene name here, so the talk event ID must be stored on
    // GameManager before the request.
    App.Core.GameManager.Instance.TalkEvent.PlayID = m_eTalkEventID;
    Rensaren.GameFrame.Cartridge.SceneOrganizer.Instance.RequestChapterSceneFromName("ChapterTalkEvent");
  }

  private App.DataTableTalkEvent.ID    m_eTalkEventID = App.DataTableTalkEvent.ID.NONE;
}

public sealed class StaffRollSceneProgressDatum : SceneProgressDatum {
  public StaffRollSceneProgressDatum(App.DataTableStaffRoll.ID _eStaffRollID)
  { m_eStaffRollID = _eStaffRollID; }

  public override void    AdvanceScene()
  {
    App.Core.GameManager.Instance.StaffRoll.PlayID = m_eStaffRollID;
    Rensaren.GameFrame.Cartridge.SceneOrganizer.Instance.RequestChapterSceneFromName("ChapterStaffRoll");
  }

  private App.DataTableStaffRoll.ID    m_eStaffRollID = App.DataTableStaffRoll.ID.NONE;
}

// All others not mapped to enum values: Name them explicitly.
public abstract class SimpleNameSceneProgressDatum : SceneProgressDatum {
  /// <summary>
  /// Sealed so that every subclass runs DoBeforeAdvanceScene first and then requests the scene
  /// named by SceneName.
  /// </summary>
  public sealed override void    AdvanceScene()
  {
    DoBeforeAdvanceScene();
    Rensaren.GameFrame.Cartridge.SceneOrganizer.Instance.RequestChapterSceneFromName(SceneName);
  }

  protected virtual void    DoBeforeAdvanceScene() {}
  protected abstract String SceneName { get; }
}

public sealed class ChapterTitleSceneProgressDatum : SceneProgressDatum {
  public  ChapterTitleSceneProgressDatum(ChapterTitle.EntryStateId _eEntryStateId)
  { m_eEntryStateId = _eEntryStateId; }

  public override void    AdvanceScene()
  {
    // The platform game intent is cleared before the title's entry state is set and its scene is
    // requested.
    App.Core.PlatformSpecificGF.Instance.GenericManager.ClearGameIntent();
    ChapterTitle.EntryState = m_eEntryStateId;
    Rensaren.GameFrame.Cartridge.SceneOrganizer.Instance.RequestChapterSceneFromName("ChapterTitle");
  }

  private ChapterTitle.EntryStateId    m_eEntryStateId;
}

public sealed class ChapterHomeSceneProgressDatum : SceneProgressDatum {
  public  ChapterHomeSceneProgressDatum(ChapterHome.EntryStateId _eEntryStateId)
  { m_eEntryStateId = _eEntryStateId; }

  public override void    AdvanceScene()
  {
    ChapterHome.EntryState = m_eEntryStateId;
    Rensaren.GameFrame.Cartridge.SceneOrganizer.Instance.RequestChapterSceneFromName("ChapterHome");
  }

  private ChapterHome.EntryStateId    m_eEntryStateId;
}

public sealed class AssetReferenceSceneProgressDatum : SceneProgressDatum {
  public  AssetReferenceSceneProgressDatum(AssetReference _sceneAssetReference)
  { m_sceneAssetReference = _sceneAssetReference; }

  public override void    AdvanceScene()
  {
    Rensaren.GameFrame.Cartridge.SceneOrganizer.Instance.RequestChapterScene(m_sceneAssetReference);
  }

  /// <summary>
  /// The finalizer only drops the reference; it does not release the asset.
  /// </summary>
  ~ AssetReferenceSceneProgressDatum()
  {
    m_sceneAssetReference = null;
  }

  private AssetReference    m_sceneAssetReference;
}

public class SceneProgressSequence {
  /// <summary>
  /// Stays true while at least one step remains, including after the last Advance has been called
  /// but before its scene loads, provided more steps were queued.
  /// </summary>
  public Boolean  IsInProgress { get { return 0 < m_progressQueue.Count; }}

  public SceneProgressSequence()
  { m_progressQueue = new Queue<SceneProgressDatum>(); }

  public void    Enqueue(SceneProgressDatum _progressDatum)
  { m_progressQueue.Enqueue(_progressDatum); }

  public void    Advance()
  {
    // An empty queue logs an error and returns without changing scenes.
    SceneProgressDatum  aProgressDatum = 0 < m_progressQueue.Count ? m_progressQueue.Dequeue() : null;
    if (null == aProgressDatum) {
      UnityEngine.Debug.LogError("Tried to advance with empty m_progressQueue!");
      return;
    }

    // The step is already dequeued when it runs, so a step that enqueues more steps adds them
    // behind any steps still waiting.
    aProgressDatum.AdvanceScene();
  }

  public void    Clear()
  { m_progressQueue.Clear(); }

  ~ SceneProgressSequence()
  {
    if (null != m_progressQueue)
    {
      m_progressQueue.Clear();
      m_progressQueue = null;
    }
  }

  private Queue<SceneProgressDatum>   m_progressQueue;
}
