/*
 * Loads the chapter home camp map as an extra scene through SubSceneLoader, picking the map from
 * the options override or else mission progress. AsyncInit waits for the data table and save data,
 * then runs the first load. Later requests load only when the selection changed and no load is
 * running. After each load, the map controller is found, its visibility is synced to
 * IsSceneActive, and the map scene becomes the active scene.
 */
using App;
using App.Core;
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Rensaren;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine.ResourceManagement.ResourceProviders;

public class ChapterHomeSubSceneManager : UXFormattedComponent
{
	#region Temp Vars - private
	/// <summary>
	/// Records the scene that was active just before the camp map scene is made active.
	/// </summary>
	private Scene m_baseScene;
	private Scene m_campMapScene;
	private AsyncOperationHandle<SceneInstance> m_sceneHandle;
	#endregion

	#region Properties - private
	private SubSceneLoader m_subSceneLoader;

	private ChapterHomeCampMapController m_campMapController;
	private bool m_bIsSceneActive;

	private DataTableCampMap m_campMapTable;
	/// <summary>
	/// Set at the start of LoadMap, before loading finishes, so a repeat request for the same map
	/// during that load returns early.
	/// </summary>
	private DataTableCampMap.ID m_eActiveCampMapID = DataTableCampMap.ID.NONE;

	public bool IsLoadingMap => m_subSceneLoader.IsLoading;
	
	public bool IsMapReadyToActivate => m_subSceneLoader.IsReadyToActivate;

	public bool IsSceneActive
	{
		get => m_bIsSceneActive;
		set
		{
			if (value == m_bIsSceneActive)
			{
				return;
			}

			m_bIsSceneActive = value;
			ApplyIsSceneActive();
		}
	}

	private void ApplyIsSceneActive()
	{
		// The controller is only found once a load finishes, so during a load a missing controller
		// is just a warning and the stored flag is applied by LoadMap afterwards.
		if (null == m_campMapController)
		{
			string strMessage = $"ApplyIsSceneActive called while m_campMapController was unassigned! m_bIsSceneActive: {m_bIsSceneActive}";
			
			if (IsLoadingMap)
			{
				Debug.LogWarning(strMessage);
				return;
			}

			Debug.LogError(strMessage);
			return;
		}
		
		m_campMapController.IsActive = m_bIsSceneActive;
	}
	#endregion

	#region Methods - private
	/// <summary>
	/// Returns the camp background override chosen in the options if one is set,
	/// otherwise the camp map derived from the mission progress.
	/// </summary>
	private DataTableCampMap.ID CalcSelectedCampMapID()
	{
		SaveData saveData = CartridgeBase<SaveDataOrganizer>.Instance.saveData;

		var idCampMapSelected = saveData.optionsData.CampBackgroundOverrideID;
		DataTableCampMap.ID eCampMapIDToLoad;
		if (DataTableCampMap.ID.NONE != idCampMapSelected)
		{
			eCampMapIDToLoad = idCampMapSelected;
		}
		else
		{
			eCampMapIDToLoad = saveData.missionProgress.CalcDisplayCampMapID();
		}

		return eCampMapIDToLoad;
	}

	/// <summary>
	/// _bIsInitialLoad is passed inverted as RequestLoadScene's second argument.
	/// </summary>
	private async UniTask LoadMap(DataTableCampMap.ID _eLoadCampMapID, CancellationToken _cancellationToken, bool _bIsInitialLoad = false)
	{
		// キャンプマップ読み込み
		m_eActiveCampMapID = _eLoadCampMapID;

		string strCampMapResourceKey = m_campMapTable.Data(_eLoadCampMapID).assetAddress;

		m_subSceneLoader.RequestLoadScene(strCampMapResourceKey, !_bIsInitialLoad);

		await UniTask.WaitUntil(() => !m_subSceneLoader.IsLoading, PlayerLoopTiming.Update);

		// If the loader returns no scene, m_campMapScene keeps its previous value, and that value
		// is what gets made the active scene below.
		var sceneNullable = m_subSceneLoader.GetScene();
		if (sceneNullable != null)
		{
			m_campMapScene = (Scene)sceneNullable;
		}

		m_campMapController = FindObjectOfType<ChapterHomeCampMapController>();

		// On the first load the flag is set to true without calling ApplyIsSceneActive, so the map
		// controller keeps the active state it was loaded with.
		if (_bIsInitialLoad)
		{
			m_bIsSceneActive = true;
		}
		else
		{
			ApplyIsSceneActive();
		}

		m_baseScene = SceneManager.GetActiveScene();
		SceneManager.SetActiveScene(m_campMapScene);
	}

	/// <summary>
	/// Public interface for only activating info selected by the player (either in-game settings or program session).
	/// Used by ChapterHomeMenuController when fixed mode ends, and for event-determined status.
	/// </summary>
	public void RequestLoadSelectedCampMapIDIfNotActive()
	{
		if (!IsCreated)
		{
			return;
		}

		var eCampMapIDSelected = CalcSelectedCampMapID();

		// Check to see if anything actually needs to be changed.
		if (m_eActiveCampMapID == eCampMapIDSelected)
		{
			return;
		}

		// Don't allow multiple loading at once.
		if (m_subSceneLoader.IsLoading)
		{
			Debug.LogWarning($"Already loading a map...");
			return;
		}

		// Fire-and-forget with the app-wide token, so this load is not tied to the init token.
		LoadMap(eCampMapIDSelected, GameFrame.appCancelToken).Forget();
	}
	#endregion

	#region UXFormattedComponent implementation
	protected override bool RunCreateOnAwake => false;
	
	protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

	private async UniTask AsyncInit(CancellationToken _cancellationToken)
	{
		// Wait for DataTable to be loaded.
		await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing, PlayerLoopTiming.Update);

		// The Sub-Scene-loading APIs are handled by SubSceneLoader class
		m_campMapTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableCampMap>();
		m_subSceneLoader = new SubSceneLoader();

		// Map choice reads options and mission progress, so slot data must be loaded before
		// CalcSelectedCampMapID runs.
		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing, PlayerLoopTiming.Update);
		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.Instance.IsReady(), PlayerLoopTiming.Update);
		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.Instance.IsSlotDataLoaded, PlayerLoopTiming.Update);

		var eCampMapIDToUse = CalcSelectedCampMapID();
		await LoadMap(eCampMapIDToUse, _cancellationToken, true);
	}

	protected override void DoDispose()
	{
		m_campMapTable = null;

		if (m_sceneHandle.IsValid())
		{
			Addressables.UnloadScene(m_sceneHandle);
		}

		if (null != m_campMapController)
		{
			m_campMapController.Dispose();
			m_campMapController = null;
		}
		
		if (m_subSceneLoader != null)
		{
			m_subSceneLoader?.Dispose();
			m_subSceneLoader = null;
		}
		
		base.DoDispose();
	}
	#endregion
}
