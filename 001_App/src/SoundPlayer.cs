/*
 * Plays sound effects, voice and background music through CRI Atom. Playback sources come from two
 * pools, one for SE and voice and one for BGM, and table IDs are resolved to cue sheet names and
 * cue IDs through the data tables. AsyncInitialize must finish before most members work: it loads
 * the CRI prefabs, creates the pools, waits for the data tables, builds the sheet dictionary and
 * name arrays, loads BGM sheets, exports the pool lists, applies the Menu snapshot, applies
 * volumes and then sets IsSetUp. Cue sheets are loaded and unloaded by name through SESheetDatum
 * entries. BGM fade-outs run as a cancellable task whose target, duration and follow-up track are
 * held in fields set by RequestFadeOutBGM.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using System;
using System.Collections.Generic;
using CriWare;
using DG.Tweening;
using UniRx;

using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

[AddComponentMenu("App/Launcher/Cartridge/SoundPlayer")]
internal class SoundPlayer : Rensaren.GameFrame.LauncherCartridgeBase<SoundPlayer>
{
	private const string CUE_FILE_PATH = "";
	private const string ACB_EXT = "acb";
	private const string AWB_EXT = "awb";
	/// <summary>
	/// Handles of the two prefabs instantiated in AsyncInitialize; OnDestroy releases each one that
	/// is still valid.
	/// </summary>
	private List<AsyncOperationHandle<GameObject>> m_addressableHandleList = null;

	private const string c_sCriWareLibraryInitializerPrefabAddress = "SOUNDSYSTEM_CRIWARELIBRARYINITIALIZER";
	private const string c_sCriWareErrorHandlerPrefabAddress = "SOUNDSYSTEM_CRIWAREERRORHANDLER";

	private const string c_sAscPrefabAddress = "SOUNDSYSTEM_CRIATOMSOURCECONTROLLER";

	/// <summary>
	/// Object counts passed to the SE and BGM pools when AsyncInitialize creates them.
	/// </summary>
	private const int c_nSEAscPoolSize = 32;
	private const int c_nBGMAscPoolSize = 2;

	/// <summary>
	/// m_seAscObjectList is the pool's exported object list and is assigned only after the pool
	/// reports ready. Searches, selector changes and volume updates walk that list, so they need
	/// setup to have reached that point.
	/// </summary>
	private CachedObjectList<CriAtomSourceController> m_seAscPool = null;
	private List<CriAtomSourceController> m_seAscObjectList;

	private Transform m_seAscPoolParent = null;

	/// <summary>
	/// BGM counterpart of the SE pool and list, set up in the same order.
	/// </summary>
	private CachedObjectList<CriAtomSourceController> m_bgmAscPool = null;
	private List<CriAtomSourceController> m_bgmAscObjectList;

	private Transform m_bgmAscPoolParent = null;

	private App.DataTableSE m_seTable = null;
	private App.DataTableBGM m_bgmTable = null;
	private App.DataTableSESheet m_sheetTable = null;
	private App.DataTableSESnapshot m_snapshotTable = null;
	private App.DataTableSESelectorName m_selectorNameTable = null;
	private App.DataTableSESelectorLabel m_selectorLabelTable = null;

	/// <summary>
	/// Keyed by sheet name. Every name-based request looks sheets up here, and names not found are
	/// logged and skipped.
	/// </summary>
	private Dictionary<string, SESheetDatum> m_seSheetDictionary = null;

	/// <summary>
	/// Built once in AsyncInitialize from sheets with non-empty names. The BGM and non-BGM arrays
	/// split those same names by each sheet's isBGM flag.
	/// </summary>
	private string[] m_allSESheetNamesArray = null;
	private string[] m_nonBGMSheetNamesArray = null;
	private string[] m_BGMSheetNamesArray = null;

	/// <summary>
	/// Shared by every BuildCRIFileReference call, so each result is taken out with ToString before
	/// the next call clears the builder.
	/// </summary>
	private Utf16ValueStringBuilder m_workStringBuilder;

	/// <summary>
	/// Runs FadeBGMVolume. The fade duration fields below, and the target and next IDs, are its
	/// inputs, written by RequestFadeOutBGM before the task restarts.
	/// </summary>
	private CancellableTask m_fadeBGMCancellableTask;
	private float m_fFadeOutDurationSecs;
	private float m_fFadeOutNextWaitDurationSecs;

	/// <summary>
	/// Becomes true only at the very end of AsyncInitialize.
	/// </summary>
	private bool m_bIsSetUp;

	/// <summary>
	/// Applies the snapshot named in the snapshot table, converting seconds to whole milliseconds
	/// rounded down. For example, 0.25 s gives 250 and 0.0009 s gives 0, which makes the change
	/// instant.
	/// </summary>
	private void TransitionToSnapshot( App.DataTableSESnapshot.ID _eSnapshotID, float _fTransitionDurationSecs )
	{
		if(App.DataTableSESnapshot.ID.NONE == _eSnapshotID)
		{
			Debug.LogError( "TransitionToSnapshot called with DataTableSESnapshot.ID.NONE!" );
			return;
		}

		CriAtomEx.ApplyDspBusSnapshot( m_snapshotTable.Data( _eSnapshotID ).name,
			Mathf.FloorToInt( 1000f * _fTransitionDurationSecs ) );
	}

	public void RequestTransitionToSnapshot( App.DataTableSESnapshot.ID _eSnapshotID,
		float _fTransitionDurationSecs )
	{
		TransitionToSnapshot( _eSnapshotID, _fTransitionDurationSecs );
	}

	public void RequestChangeSnapshotInstant( App.DataTableSESnapshot.ID _eSnapshotID )
	{
		TransitionToSnapshot( _eSnapshotID, 0f );
	}

    /// <summary>
    /// Resolves the label row and then its selector name row, and sets that pair on every SE source
    /// whose cached label differs. Sources that already hold the label are left as they are. A
    /// label whose selector name is NONE is logged and changes nothing.
    /// </summary>
    public void RequestChangeSelectorLabel( App.DataTableSESelectorLabel.ID _eSelectorLabelID )
    {
        if(App.DataTableSESelectorLabel.ID.NONE == _eSelectorLabelID)
        {
            Debug.LogError( "RequestChangeSelectorLabel called with DataTableSESelectorLabel.ID.NONE!" );
            return;
        }

		App.DataTableSESelectorLabel.DataPack labelDatum = m_selectorLabelTable.Data( _eSelectorLabelID );

		App.DataTableSESelectorName.ID selectorNameID = (App.DataTableSESelectorName.ID)labelDatum.selectorNameID;
		if(App.DataTableSESelectorName.ID.NONE == selectorNameID)
		{
			Debug.LogError( string.Format( "RequestChangeSelectorLabel with ID: {0} has NONE selectorNameID!",
				_eSelectorLabelID ) );
			return;
		}

		App.DataTableSESelectorName.DataPack nameDatum = m_selectorNameTable.Data( (App.DataTableSESelectorName.ID)selectorNameID );

		foreach (CriAtomSourceController cachedAsc in m_seAscObjectList)
		{
			if (cachedAsc.CachedSelectorLabelID != _eSelectorLabelID)
			{
				cachedAsc.SetSelectorLabel(nameDatum.selectorName, labelDatum.labelName, _eSelectorLabelID);
			}
		}
	}

	/// <summary>
	/// Clears labels on every exported SE source, whether active or not.
	/// </summary>
	public void RequestClearSelectorLabels()
	{
		foreach (CriAtomSourceController cachedAsc in m_seAscObjectList)
		{
			cachedAsc.ClearSelectorLabels();
		}
	}

	/// <summary>
	/// Returns null before AsyncInitialize has created the pool, or when the pool reports that no
	/// object can be checked out. The play methods then return null as well.
	/// </summary>
	private CriAtomSourceController CheckOutSeAsc()
	{
		if (null == m_seAscPool)
		{
			return null;
		}

		if (m_seAscPool.CanCheckOutAnyObject)
		{
			return m_seAscPool.RequestCheckOutSingle();
		}

		return null;
	}

	private CriAtomSourceController CheckOutBgmAsc()
	{
		if (null == m_bgmAscPool)
		{
			return null;
		}

		if (m_bgmAscPool.CanCheckOutAnyObject)
		{
			return m_bgmAscPool.RequestCheckOutSingle();
		}

		return null;
	}

	/// <summary>
	/// Goes through each existing pool's own iteration rather than the exported lists, so it does
	/// not depend on those lists having been assigned yet.
	/// </summary>
	public void RequestEndAutoFollowAll()
	{
		Action<CriAtomSourceController> iterator = (asc) =>
		{
			asc.RequestEndAutoFollow();
		};

		if (null != m_seAscPool)
		{
            m_seAscPool.IterateObjectList(iterator);
		}

		if (null != m_bgmAscPool)
		{
            m_bgmAscPool.IterateObjectList(iterator);
		}
	}

	/// <summary>
	/// Returns false until setup builds the dictionary. Every SESheetDatum.IsLoading reads the same
	/// CriAtom.CueSheetsAreLoading flag, so with any entries present this equals that flag.
	/// </summary>
	public bool IsLoading
	{
		get
		{
			if (null == m_seSheetDictionary)
			{
				return false;
			}

			foreach (var keyValue in m_seSheetDictionary)
			{
				if (keyValue.Value.IsLoading)
				{
					return true;
				}
			}

			return false;
		}
	}

	public bool IsReady
	{
		get
		{
			return ( false == IsLoading );
		}
	}

	/// <summary>
	/// Joins CUE_FILE_PATH, the sheet name, a dot and the extension. For a sheet named "Battle" and
	/// AWB_EXT, the result is CUE_FILE_PATH followed by "Battle.awb".
	/// </summary>
	private string BuildCRIFileReference( ref App.DataTableSESheet.DataPack _sheetDatum, string _sFileExtension )
	{
		m_workStringBuilder.Clear();
		m_workStringBuilder.AppendFormat( "{0}{1}.{2}", CUE_FILE_PATH, _sheetDatum.name, _sFileExtension );

		return m_workStringBuilder.ToString();
	}

	/// <summary>
	/// Queues an asynchronous CriAtom load of the sheet's ACB, plus its AWB when hasAWB is set;
	/// otherwise the AWB path is empty. True means the load was requested, not that it finished, so
	/// callers poll AreSESheetsLoaded or IsLoading.
	/// </summary>
	private bool LoadCueSheet(App.DataTableSESheet.ID _eSheetID)
	{
		if (App.DataTableSESheet.ID.NONE == _eSheetID)
		{
			Debug.LogError("Tried to load _eSheetID: NONE!");
			return false;
		}

		App.DataTableSESheet.DataPack sheetDatum = m_sheetTable.Data(_eSheetID);

		string sAcbCuePath = BuildCRIFileReference(ref sheetDatum, ACB_EXT);
		string sAwbCuePath = sheetDatum.hasAWB ? BuildCRIFileReference(ref sheetDatum, AWB_EXT) : string.Empty;

		CriAtom.AddCueSheetAsync( sheetDatum.name, sAcbCuePath, sAwbCuePath, null, false );

		return true;
	}

	/// <summary>
	/// Requests every sheet flagged isBGM; AsyncInitialize then waits on IsLoadingBGM.
	/// </summary>
	private void LoadBGM()
	{
		RequestLoadSESheets( m_BGMSheetNamesArray );
	}

	private bool IsLoadingBGM
	{
		get
		{
			return ( false == AreSESheetsLoaded( m_BGMSheetNamesArray ) );
		}
	}

	/// <summary>
	/// Converts IDs to sheet names. A null array gives null, for which RequestLoadSESheets does
	/// nothing and AreSESheetsLoaded returns true.
	/// </summary>
	private string[] SheetIDArrayToSheetNameArray( params App.DataTableSESheet.ID[] _sheetIDArray )
	{
		if(null == _sheetIDArray)
		{
			return null;
		}

		int numIDs = _sheetIDArray.Length;

		string[] sheetNamesArray = new string[numIDs];

		int savedArrayIndex = 0;
		foreach(App.DataTableSESheet.ID _sheetID in _sheetIDArray)
		{
			if(App.DataTableSESheet.ID.NONE == _sheetID)
			{
				continue;
			}

			// Skipped NONE entries are dropped by trimming the array afterwards. For example, input
			// {A, NONE, B} gives {"A", "B"}.
			sheetNamesArray[savedArrayIndex++] = m_sheetTable.Data( _sheetID ).name;
		}

		Array.Resize( ref sheetNamesArray, savedArrayIndex );

		return sheetNamesArray;
	}

	/// <summary>
	/// Known names are queued with LoadCueSheet in the given order, unknown names are logged and
	/// skipped, and null input does nothing.
	/// </summary>
	public void RequestLoadSESheets( params string[] _seSheetNameArray )
	{
		if(null == _seSheetNameArray)
		{
			return;
		}

		foreach(var _seSheetName in _seSheetNameArray)
		{
			if(false == m_seSheetDictionary.ContainsKey(_seSheetName))
			{
				Debug.LogError( string.Format( "Sheet {0} does not exist!", _seSheetName ) );
				continue;
			}

			SESheetDatum sheetDatum = m_seSheetDictionary[_seSheetName];

			LoadCueSheet(sheetDatum.SheetID);
		}
	}

	/// <summary>
	/// True when every known sheet is active, meaning no load is pending and the sheet is present
	/// in CriAtom. Unknown names are logged and do not count against the result, and null or empty
	/// input gives true. For example, {"A","Missing"} with A loaded returns true.
	/// </summary>
	public bool AreSESheetsLoaded( params string[] _seSheetNameArray )
	{
		if(null == _seSheetNameArray)
		{
			return true;
		}

		foreach(var _seSheetName in _seSheetNameArray)
		{
			if(false == m_seSheetDictionary.ContainsKey(_seSheetName))
			{
				Debug.LogError( string.Format( "Sheet {0} does not exist!", _seSheetName ) );
				continue;
			}

			SESheetDatum sheetDatum = m_seSheetDictionary[_seSheetName];

			if(false == sheetDatum.IsActive)
			{
				return false;
			}
		}

		return true;
	}

	public void RequestLoadSESheets( params App.DataTableSESheet.ID[] _sheetIDArray )
	{
		string[] sheetNameArray = SheetIDArrayToSheetNameArray( _sheetIDArray );

		RequestLoadSESheets( sheetNameArray );
	}

	public bool AreSESheetsLoaded( params App.DataTableSESheet.ID[] _sheetIDArray )
	{
		string[] sheetNameArray = SheetIDArrayToSheetNameArray( _sheetIDArray );

		return AreSESheetsLoaded( sheetNameArray );
	}

	/// <summary>
	/// Stops at the first known sheet that cannot unload; unknown names are logged and skipped.
	/// </summary>
	public bool CheckCanUnloadSESheets( params string[] _seSheetNameArray )
	{
		bool bCanUnloadAll = true;

		foreach(var _seSheetName in _seSheetNameArray)
		{
			if(false == m_seSheetDictionary.ContainsKey(_seSheetName))
			{
				Debug.LogError( string.Format( "Sheet {0} does not exist!", _seSheetName ) );
				continue;
			}

			SESheetDatum sheetDatum = m_seSheetDictionary[_seSheetName];

			if(false == sheetDatum.CanUnload)
			{
				bCanUnloadAll = false;
				break;
			}
		}

		return bCanUnloadAll;
	}

	public bool CheckCanUnloadSESheets( params App.DataTableSESheet.ID[] _sheetIDArray )
	{
		string[] sheetNameArray = SheetIDArrayToSheetNameArray( _sheetIDArray );

		return CheckCanUnloadSESheets( sheetNameArray );
	}

	/// <summary>
	/// Unlike the check, this continues after a blocked sheet. Every known sheet that can unload is
	/// removed, and the result is false if any sheet was blocked.
	/// </summary>
	public bool RequestUnloadSESheets( params string[] _seSheetNameArray )
	{
		bool bSuccess = true;

		foreach(var _seSheetName in _seSheetNameArray)
		{
			if(false == m_seSheetDictionary.ContainsKey(_seSheetName))
			{
				Debug.LogError( string.Format( "Sheet {0} does not exist!", _seSheetName ) );
				continue;
			}

			SESheetDatum sheetDatum = m_seSheetDictionary[_seSheetName];

			if(false == sheetDatum.CanUnload)
			{
				Debug.LogError( string.Format( "Sheet {0} is currently loading and cannot be unloaded safely!", _seSheetName ) );
				bSuccess = false;
				continue;
			}

			sheetDatum.Unload();
		}

		return bSuccess;
	}

	public void RequestUnloadSESheets( params App.DataTableSESheet.ID[] _sheetIDArray )
	{
		string[] sheetNameArray = SheetIDArrayToSheetNameArray( _sheetIDArray );

		RequestUnloadSESheets( sheetNameArray );
	}

	public bool CheckCanUnloadAllNonBGMSESheets()
	{
		return CheckCanUnloadSESheets( m_nonBGMSheetNamesArray );
	}

	public bool RequestUnloadAllNonBGMSESheets()
	{
		return RequestUnloadSESheets( m_nonBGMSheetNamesArray );
	}

	/// <summary>
	/// Used by OnDestroy. It reads both m_allSESheetNamesArray and the dictionary, so both must
	/// still be set when it runs.
	/// </summary>
	private bool RequestUnloadAllSESheets()
	{
		return RequestUnloadSESheets( m_allSESheetNamesArray );
	}

	/// <summary>
	/// Returns the first active SE source, in list order, that is playing this cue of this sheet.
	/// When one cue plays on several sources, only that first source is stopped, paused or
	/// reported.
	/// </summary>
	private CriAtomSourceController SearchActiveSEAsc( string _sSheetName, int _nCueId )
	{
		int foundIndex = m_seAscObjectList.FindIndex(x =>
		{
			return ( x.IsActive && ( x.CueSheet == _sSheetName ) && ( x.CueId == _nCueId ) );
		});

		if(foundIndex < 0)
		{
			return null;
		}

		return m_seAscObjectList[foundIndex];
	}

	/// <summary>
	/// Follows the SE row's sheetID into the sheet table and pairs that sheet's name with the row's
	/// cueId.
	/// </summary>
	private (string, int) SETableIDToSheetNameAndCueId( App.DataTableSE.ID _eTableId )
	{
		var seDatum = m_seTable.Data( (App.DataTableSE.ID)_eTableId );
		var sheetDatum = m_sheetTable.Data( (App.DataTableSESheet.ID)seDatum.sheetID );
		int nCueId = seDatum.cueId;
		return (sheetDatum.name, nCueId);
	}

	/// <summary>
	/// Stops each non-null source in the list, whether or not it is active.
	/// </summary>
	private static void StopAll( List<CriAtomSourceController> _ascList )
	{
		foreach( var _asc in _ascList )
		{
			if(null == _asc)
			{
				continue;
			}

			_asc.Stop();
		}
	}

	/// <summary>
	/// Same search as SearchActiveSEAsc over the BGM list; the first match in list order wins.
	/// </summary>
	private CriAtomSourceController SearchActiveBGMAsc( string _sSheetName, int _nCueId )
	{
		int foundIndex = m_bgmAscObjectList.FindIndex(x =>
		{
			return ( x.IsActive && ( x.CueSheet == _sSheetName ) && ( x.CueId == _nCueId ) );
		});

		if(foundIndex < 0)
		{
			return null;
		}

		return m_bgmAscObjectList[foundIndex];
	}

	/// <summary>
	/// Checks out a source before anything else, so when the pool has none the method returns null
	/// and nothing changes. Loop comes from the SE row unless overridden, and pitch is DefaultPitch
	/// unless overridden. Dynamic volume uses the Voice option for voice sheets and the SE option
	/// otherwise. A position plays the cue in 3D; no position plays it in 2D.
	/// </summary>
	public CriAtomSourceController PlaySEFromTableID( App.DataTableSE.ID _eTableId, Nullable<Vector3> _vPos,
		Nullable<bool> _bOverrideLoop, Nullable<float> _fOverridePitch, App.DataTableSESelectorLabel.ID _eSelectorLabelID,
		LipSyncController _lipSyncController )
	{
		if(App.DataTableSE.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return null;
		}

		var seDatum = m_seTable.Data( (App.DataTableSE.ID)_eTableId );
		var sheetDatum = m_sheetTable.Data( (App.DataTableSESheet.ID)seDatum.sheetID );

		CriAtomSourceController seAsc = CheckOutSeAsc();
		if(null == seAsc)
		{
			return null;
		}

		// set selector label
		if(App.DataTableSESelectorLabel.ID.NONE != _eSelectorLabelID &&
			seAsc.CachedSelectorLabelID != _eSelectorLabelID )
		{
			App.DataTableSESelectorLabel.DataPack labelDatum = m_selectorLabelTable.Data( _eSelectorLabelID );

			App.DataTableSESelectorName.ID selectorNameID = (App.DataTableSESelectorName.ID)labelDatum.selectorNameID;
			if(App.DataTableSESelectorName.ID.NONE == selectorNameID)
			{
				Debug.LogError( string.Format( "PlaySEFromTableID with _eSelectorLabelID: {0} has NONE selectorNameID!",
					_eSelectorLabelID ) );
			}
			else
			{
				App.DataTableSESelectorName.DataPack nameDatum = m_selectorNameTable.Data( (App.DataTableSESelectorName.ID)selectorNameID );

				seAsc.SetSelectorLabel( nameDatum.selectorName, labelDatum.labelName, _eSelectorLabelID );
			}
		}

		// Lip sync is attached to the source before the cue starts.
		if(null != _lipSyncController)
		{
			_lipSyncController.StartSyncToAtomSource( seAsc );
		}

		bool bLoop = seDatum.loop;
		if(true == _bOverrideLoop.HasValue)
		{
			bLoop = _bOverrideLoop.Value;
		}

		float fPitch = CriAtomSourceController.DefaultPitch;
		if(true == _fOverridePitch.HasValue)
		{
			fPitch = _fOverridePitch.Value;
		}

		bool bIsVoice = sheetDatum.isVoice;
		float fStaticVolume = seDatum.staticVolume;
		float fDynamicVolume = CalcSystemVolume( bIsVoice ? SystemVolumeCategory.Voice : SystemVolumeCategory.SE );

		if(_vPos.HasValue)
		{
			seAsc.PlayCue3D( sheetDatum.name, seDatum.cueId, _vPos.Value, bLoop,
				fPitch,
				fStaticVolume, fDynamicVolume, bIsVoice );
		}
		else
		{
			seAsc.PlayCue2D( sheetDatum.name, seDatum.cueId, bLoop,
				fPitch,
				fStaticVolume, fDynamicVolume, bIsVoice );
		}

		return seAsc;
	}

	/// <summary>
	/// Only the first matching active source is stopped.
	/// </summary>
	private void StopSE( string _sSheetName, int _nCueId )
	{
		var seAsc = SearchActiveSEAsc( _sSheetName, _nCueId );
		if(null == seAsc)
		{
			return;
		}

		seAsc.Stop();
	}
	public void StopSEFromTableID( App.DataTableSE.ID _eTableId )
	{
		if(App.DataTableSE.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return;
		}

		var (sheetName, nCueId) = SETableIDToSheetNameAndCueId( _eTableId );

		StopSE(sheetName, nCueId);
	}

	public void StopAllSE()
	{
		StopAll( m_seAscObjectList );
	}

	public bool IsPlayingSE( string _sSheetName, int _nCueId )
	{
		var seAsc = SearchActiveSEAsc( _sSheetName, _nCueId );
		return ( null != seAsc );
	}

	public bool IsPlayingSEFromTableID( App.DataTableSE.ID _eTableId )
	{
		if(App.DataTableSE.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return false;
		}

		var (sheetName, nCueId) = SETableIDToSheetNameAndCueId( _eTableId );

		return IsPlayingSE( sheetName, nCueId );
	}

	public bool IsSEPaused( string _sSheetName, int _nCueId )
	{
		var seAsc = SearchActiveSEAsc( _sSheetName, _nCueId );
		if(null == seAsc)
		{
			return false;
		}

		return seAsc.IsPaused;
	}

	public bool IsSEPausedFromTableID( App.DataTableSE.ID _eTableId )
	{
		if(App.DataTableSE.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return false;
		}

		var (sheetName, nCueId) = SETableIDToSheetNameAndCueId( _eTableId );

		return IsSEPaused( sheetName, nCueId );
	}

	/// <summary>
	/// Does nothing when no matching source is active.
	/// </summary>
	public void SetSEPausedFromTableID( App.DataTableSE.ID _eTableId, bool _bIsPaused )
	{
		if(App.DataTableSE.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return;
		}

		var (sheetName, nCueId) = SETableIDToSheetNameAndCueId( _eTableId );

		var seAsc = SearchActiveSEAsc( sheetName, nCueId );
		if(null == seAsc)
		{
			return;
		}

		seAsc.IsPaused = _bIsPaused;
	}

	/// <summary>
	/// BGM counterpart of SETableIDToSheetNameAndCueId, going through the BGM row's sheetID.
	/// </summary>
	private (string, int) BGMTableIDToSheetNameAndCueId( App.DataTableBGM.ID _eTableId )
	{
		var bgmDatum = m_bgmTable.Data( (App.DataTableBGM.ID)_eTableId );
		var sheetDatum = m_sheetTable.Data( (App.DataTableSESheet.ID)bgmDatum.sheetID );
		int nCueId = bgmDatum.cueId;
		return (sheetDatum.name, nCueId);
	}

	private App.DataTableBGM.ID m_eMostRecentlyStartedBGMID = App.DataTableBGM.ID.NONE;

	private App.DataTableBGM.ID m_eFadeOutTargetBGMID = App.DataTableBGM.ID.NONE;
	private App.DataTableBGM.ID m_eFadeOutNextBGMID = App.DataTableBGM.ID.NONE;

	/// <summary>
	/// Always plays in 2D, with the voice flag false and volume from the BGM option. The ID is
	/// recorded as most recently started only after a source was checked out and played; when
	/// checkout fails, the previous value stays.
	/// </summary>
	public CriAtomSourceController PlayBGMFromTableID( App.DataTableBGM.ID _eTableId,
		Nullable<bool> _bOverrideLoop, Nullable<float> _fOverridePitch )
	{
		if(App.DataTableBGM.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return null;
		}

		var bgmDatum = m_bgmTable.Data( (App.DataTableBGM.ID)_eTableId );
		var sheetDatum = m_sheetTable.Data( (App.DataTableSESheet.ID)bgmDatum.sheetID );

		CriAtomSourceController bgmAsc = CheckOutBgmAsc();
		if(null == bgmAsc)
		{
			return null;
		}

		bool bLoop = bgmDatum.loop;
		if(true == _bOverrideLoop.HasValue)
		{
			bLoop = _bOverrideLoop.Value;
		}

		float fPitch = CriAtomSourceController.DefaultPitch;
		if(true == _fOverridePitch.HasValue)
		{
			fPitch = _fOverridePitch.Value;
		}

		float fStaticVolume = bgmDatum.staticVolume;
		float fDynamicVolume = CalcSystemVolume( SystemVolumeCategory.BGM );

		bgmAsc.PlayCue2D( sheetDatum.name, bgmDatum.cueId,
			bLoop, fPitch,
			fStaticVolume, fDynamicVolume, false );

		// this becomes the ID for the current playing bgm
		m_eMostRecentlyStartedBGMID = _eTableId;

		return bgmAsc;
	}

	public bool IsPlayingBGMFromTableID( App.DataTableBGM.ID _eTableId )
	{
		if(App.DataTableBGM.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return false;
		}

		var (sheetName, nCueId) = BGMTableIDToSheetNameAndCueId( _eTableId );

		return IsPlayingBGM( sheetName, nCueId );
	}

	private bool IsPlayingBGM( string _sSheetName, int _nCueId )
	{
		var bgmAsc = SearchActiveBGMAsc( _sSheetName, _nCueId );
		return ( null != bgmAsc );
	}

	/// <summary>
	/// Returns false once StopBGMFromTableID or StopAllBGM has reset the recorded ID to NONE.
	/// Otherwise it checks whether that BGM is still active on a source.
	/// </summary>
	public bool IsPlayingMostRecentlyStartedBGM()
	{
		if(App.DataTableBGM.ID.NONE == m_eMostRecentlyStartedBGMID)
		{
			return false;
		}

		return IsPlayingBGMFromTableID( m_eMostRecentlyStartedBGMID );
	}

	public CriAtomSourceController GetPlayingBGMFromTableID( App.DataTableBGM.ID _eTableId )
	{
		if(App.DataTableBGM.ID.NONE == _eTableId)
		{
			Debug.LogError( "Called with ID.NONE!" );
			return null;
		}

		var (sheetName, nCueId) = BGMTableIDToSheetNameAndCueId( _eTableId );

		return SearchActiveBGMAsc( sheetName, nCueId );
	}

	/// <summary>
	/// Passing false leaves a running fade task alone. FadeBGMVolume relies on this: with true, its
	/// own target matches, so this call would stop the very task that is making it, before the next
	/// track could start.
	/// </summary>
	public void StopBGMFromTableID( App.DataTableBGM.ID _eTableId, bool _bStopFadeTaskExec = true )
	{
		var (sheetName, nCueId) = BGMTableIDToSheetNameAndCueId( _eTableId );

		StopBGM( sheetName, nCueId );

		if( _bStopFadeTaskExec && m_fadeBGMCancellableTask.IsRunning &&
			m_eFadeOutTargetBGMID == _eTableId )
		{
			m_fadeBGMCancellableTask.StopExec();
		}

		// stopped out most recently played BGM, reset our variable
		if( _eTableId == m_eMostRecentlyStartedBGMID )
		{
			m_eMostRecentlyStartedBGMID = App.DataTableBGM.ID.NONE;
		}
	}

	private void StopBGM( string _sSheetName, int _nCueId )
	{
		var bgmAsc = SearchActiveBGMAsc( _sSheetName, _nCueId );
		if(null == bgmAsc)
		{
			return;
		}

		bgmAsc.Stop();
	}

	/// <summary>
	/// Besides stopping every BGM source, this stops the fade task and clears the most recent ID.
	/// </summary>
	public void StopAllBGM()
	{
		StopAll( m_bgmAscObjectList );

		m_fadeBGMCancellableTask.StopExec();

		m_eMostRecentlyStartedBGMID = App.DataTableBGM.ID.NONE;
	}

	/// <summary>
	/// Returns 0 when the BGM is not playing. The returned value already includes the option volume
	/// scale.
	/// </summary>
	public float GetBGMDynamicVolume( App.DataTableBGM.ID _eTableId )
	{
		var bgmAsc = GetPlayingBGMFromTableID( _eTableId );
		if(null == bgmAsc)
		{
			return 0f;
		}

		return bgmAsc.DynamicVolume;
	}

	/// <summary>
	/// The dynamic volume as a fraction of the saved BGM volume, the value SetBGMDynamicVolume takes.
	/// </summary>
	public float GetBGMDynamicVolumeFraction( App.DataTableBGM.ID _eTableId )
	{
		// An option volume of 0.8 and a source at 0.4 give 0.5. An option volume of 0 gives 0
		// instead of dividing by zero.
		float fSystemVolume = CalcSystemVolume( SystemVolumeCategory.BGM );
		return ( fSystemVolume > 0f ) ? GetBGMDynamicVolume( _eTableId ) / fSystemVolume : 0f;
	}

	/// <summary>
	/// Takes a fraction and scales it by the BGM option volume, so 0.5 with an option volume of 0.8
	/// sets 0.4. Has no effect when the BGM is not playing.
	/// </summary>
	public void SetBGMDynamicVolume( App.DataTableBGM.ID _eTableId, float _fDynamicVolume )
	{
		var bgmAsc = GetPlayingBGMFromTableID( _eTableId );
		if(null == bgmAsc)
		{
			return;
		}

		bgmAsc.DynamicVolume = CalcSystemVolume( SystemVolumeCategory.BGM ) * _fDynamicVolume;
	}

	public App.DataTableBGM.ID MostRecentlyStartedBGMID
	{
		get
		{
			return m_eMostRecentlyStartedBGMID;
		}
	}

	/// <summary>
	/// Follow-up track of the current or last fade; FadeBGMVolume resets it to NONE after starting
	/// that track.
	/// </summary>
	public App.DataTableBGM.ID eFadeOutNextBGMID
	{
		get
		{
			return m_eFadeOutNextBGMID;
		}
	}

	/// <summary>
	/// Only a BGM that is currently active can be faded; otherwise a warning is logged and nothing
	/// changes. The fields must be written before RestartExec because FadeBGMVolume reads them. A
	/// request while a fade runs overwrites that fade's target and follow-up.
	/// </summary>
	public void RequestFadeOutBGM( App.DataTableBGM.ID _eTargetBGMID, float _fFadeOutDurationSecs,
		App.DataTableBGM.ID _eNextBGMID = App.DataTableBGM.ID.NONE, float _fNextWaitDurationSecs = 0f )
	{
		if(App.DataTableBGM.ID.NONE == _eTargetBGMID)
		{
			Debug.LogWarning( "Cannot fade out DataTableBGM.ID.NONE!" );
			return;
		}

		var targetBgmAsc = GetPlayingBGMFromTableID( _eTargetBGMID );
		if(null == targetBgmAsc)
		{
			Debug.LogWarning( $"Is not playing ${_eTargetBGMID}!" );
			return;
		}

		m_eFadeOutTargetBGMID = _eTargetBGMID;
		m_fFadeOutDurationSecs = _fFadeOutDurationSecs;

		m_eFadeOutNextBGMID = _eNextBGMID;
		m_fFadeOutNextWaitDurationSecs = _fNextWaitDurationSecs;

		m_fadeBGMCancellableTask.RestartExec();
	}

	/// <summary>
	/// Fades whatever PlayBGMFromTableID last recorded, and logs an error when nothing is recorded.
	/// </summary>
	public void RequestFadeMostRecentlyStartedBGMIntoNextBGM( float _fFadeOutDurationSecs,
		App.DataTableBGM.ID _eNextBGMID, float _fNextWaitDurationSecs = 0f )
	{
		if(App.DataTableBGM.ID.NONE == m_eMostRecentlyStartedBGMID)
		{
			Debug.LogError( "m_eMostRecentlyStartedBGMID is NONE!" );
			return;
		}

		RequestFadeOutBGM( m_eMostRecentlyStartedBGMID, _fFadeOutDurationSecs, _eNextBGMID, _fNextWaitDurationSecs );
	}

	private async UniTask FadeBGMVolume( System.Threading.CancellationToken _cancellationToken )
	{
		// The source's current dynamic volume already includes the system scale, and
		// SetBGMDynamicVolume multiplies by that scale again, so the tween starts from the
		// unscaled fraction.
		float fVolume = GetBGMDynamicVolumeFraction( m_eFadeOutTargetBGMID );
		await DOTween.To( () => fVolume, x =>
			{
				fVolume = x;

				SetBGMDynamicVolume( m_eFadeOutTargetBGMID, fVolume );
			}, 0f, m_fFadeOutDurationSecs ).ToUniTask( TweenCancelBehaviour.KillAndCancelAwait, _cancellationToken );

		// Forces zero once the tween completes, then stops the target with false so that this
		// running task is not stopped by its own call.
		SetBGMDynamicVolume( m_eFadeOutTargetBGMID, 0f );

		StopBGMFromTableID( m_eFadeOutTargetBGMID, false );

		if(App.DataTableBGM.ID.NONE != m_eFadeOutNextBGMID)
		{
			if(m_fFadeOutNextWaitDurationSecs > 0f)
			{
				// The tween and this delay observe the cancellation token. A cancel during the wait
				// therefore skips starting the next track, and m_eFadeOutNextBGMID keeps its
				// value.
				await UniTask.Delay(
					System.TimeSpan.FromSeconds( m_fFadeOutNextWaitDurationSecs ),
					cancellationToken: _cancellationToken );
			}

			// Plays with the table's loop setting and default pitch, and this track becomes the
			// most recently started BGM.
			PlayBGMFromTableID( m_eFadeOutNextBGMID, null, null );

			m_eFadeOutNextBGMID = App.DataTableBGM.ID.NONE;
		}
	}

	/// <summary>
	/// True only while the fade task runs and its target is this ID; the wait before a follow-up
	/// track still counts as running.
	/// </summary>
	public bool IsFadingOutBGM( App.DataTableBGM.ID _eTableId )
	{
		if(false == m_fadeBGMCancellableTask.IsRunning)
		{
			return false;
		}

		if(m_eFadeOutTargetBGMID != _eTableId)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Constant false, so CalcSystemVolume always goes on to the saved options.
	/// </summary>
	public bool IsMute
	{
		get
		{
			return false;
		}
	}

	private enum SystemVolumeCategory
	{
		BGM,
		SE,
		Voice,
	}

	/// <summary>
	/// Returns MAX_SYSTEM_VOLUME, which is 1, while slot data is not loaded. After that it returns
	/// the normalized option value for the category.
	/// </summary>
	private float CalcSystemVolume( SystemVolumeCategory _eCategory )
	{
		if(IsMute)
		{
			return 0f;
		}

		var saveDataOrg = App.Core.SaveDataOrganizer.Instance;
		if(false == saveDataOrg.IsSlotDataLoaded)
		{
			return MAX_SYSTEM_VOLUME;
		}

		switch( _eCategory )
		{
		case SystemVolumeCategory.BGM:
			return saveDataOrg.saveData.optionsData.BGMVolumeNormalized;
		case SystemVolumeCategory.SE:
			return saveDataOrg.saveData.optionsData.SEVolumeNormalized;
		case SystemVolumeCategory.Voice:
			return saveDataOrg.saveData.optionsData.VoiceVolumeNormalized;
		}

		Debug.LogError( $"Unsupported _eCategory: {_eCategory}!" );
		return MAX_SYSTEM_VOLUME;
	}

	private const float MIN_SYSTEM_VOLUME = 0f;
	private const float MAX_SYSTEM_VOLUME = 1f;

	public void RequestReflectSystemVolume()
	{
		ReflectSystemVolume();
	}

	/// <summary>
	/// Reapplies the option volumes to active sources only, choosing voice or SE per source by its
	/// IsVoice flag. A BGM source in mid-fade gets the full option volume here until the fade's
	/// next step sets option times fraction again.
	/// </summary>
	private void ReflectSystemVolume()
	{
		float fBgmDynamicVolume = CalcSystemVolume( SystemVolumeCategory.BGM );
		float fSeDynamicVolume = CalcSystemVolume( SystemVolumeCategory.SE );
		float fVoiceDynamicVolume = CalcSystemVolume( SystemVolumeCategory.Voice );

		foreach(var asc in m_seAscObjectList)
		{
			if(false == asc.IsActive)
			{
				continue;
			}

			asc.DynamicVolume = ( asc.IsVoice ? fVoiceDynamicVolume : fSeDynamicVolume );
		}

		foreach(var asc in m_bgmAscObjectList)
		{
			if(false == asc.IsActive)
			{
				continue;
			}

			asc.DynamicVolume = fBgmDynamicVolume;
		}
	}

	/// <summary>
	/// Registers _initialize through the base Entry call; setup starts from that callback.
	/// </summary>
	public override void Register()
	{
		base.Entry( null, _initialize);
	}

	/// <summary>
	/// Starts AsyncInitialize without awaiting it, tied to the app cancel token; fromPool is not
	/// used.
	/// </summary>
	private void _initialize(bool fromPool)
	{
		AsyncInitialize( Rensaren.GameFrame.GameFrame.appCancelToken ).Forget();
	}

	public bool IsSetUp
	{
		get
		{
			return m_bIsSetUp;
		}
	}

	private async UniTaskVoid AsyncInitialize( System.Threading.CancellationToken _ctoken )
	{
		m_addressableHandleList = new List<AsyncOperationHandle<GameObject>>( 2 );

		// The CRI library initializer is instantiated and activated before the CriAtom component
		// is added below.
		var (criWareLibraryInitializer, criWareLibraryInitializerHandle) = await AddressableUtils.LoadAndInstantiatePrefabWithComponent<CriWareInitializer>(
			c_sCriWareLibraryInitializerPrefabAddress, transform, false, null, true);
		m_addressableHandleList.Add(criWareLibraryInitializerHandle);
		criWareLibraryInitializer.gameObject.SetActive(true);

		var (criWareErrorHandler, criWareErrorHandlerHandle) = await AddressableUtils.LoadAndInstantiatePrefabWithComponent<CriWareErrorHandler>(
			c_sCriWareErrorHandlerPrefabAddress, transform, false, null, false);
		m_addressableHandleList.Add(criWareErrorHandlerHandle);

		this.gameObject.AddComponent<CriAtom>();

		// just for keeping instantiated SEs a little organized in the editor
		var seParentGO = new GameObject("SEPoolParent");
		m_seAscPoolParent = seParentGO.transform;
		m_seAscPoolParent.SetParent(this.transform);

		// The pools are created here but fill asynchronously; their object lists are exported only
		// after IsReady further down.
		m_seAscPool = new CachedObjectList<CriAtomSourceController>( c_sAscPrefabAddress, m_seAscPoolParent, c_nSEAscPoolSize, _bIsMasterPool: true );

		// just for keeping instantiated BGMs a little organized in the editor
		var bgmParentGO = new GameObject("BGMPoolParent");
		m_bgmAscPoolParent = bgmParentGO.transform;
		m_bgmAscPoolParent.SetParent(this.transform);

		m_bgmAscPool = new CachedObjectList<CriAtomSourceController>( c_sAscPrefabAddress, m_bgmAscPoolParent, c_nBGMAscPoolSize, _bIsMasterPool: true );

		// wait for DataTable
		await UniTask.WaitUntil(() => App.Core.DataTable.isInstancing);
		var dataTable = App.Core.DataTable.Instance;
		await UniTask.WaitUntil(() => dataTable.IsReady());

		m_seTable = dataTable.GetTable<App.DataTableSE>();
		m_bgmTable = dataTable.GetTable<App.DataTableBGM>();
		m_sheetTable = dataTable.GetTable<App.DataTableSESheet>();
		m_snapshotTable = dataTable.GetTable<App.DataTableSESnapshot>();
		m_selectorNameTable = dataTable.GetTable<App.DataTableSESelectorName>();
		m_selectorLabelTable = dataTable.GetTable<App.DataTableSESelectorLabel>();

		m_workStringBuilder = ZString.CreateStringBuilder();

		m_fadeBGMCancellableTask = new CancellableTask( FadeBGMVolume );

		// Each enum value gets a dictionary entry keyed by its sheet name, so when two sheets
		// share a name only the later one is kept. Only non-empty names enter the three arrays.
		m_seSheetDictionary = new Dictionary<string, SESheetDatum>( m_sheetTable.Count );
		List<string> allSESheetNames = new List<string>( m_sheetTable.Count );
		List<string> nonBGMSheetNames = new List<string>( m_sheetTable.Count );
		List<string> BGMSheetNames = new List<string>( m_sheetTable.Count );
		foreach (App.DataTableSESheet.ID _sheetID in EnumUtils.GetValues<App.DataTableSESheet.ID>())
		{
			var sheetName = m_sheetTable.Data( _sheetID ).name;
			m_seSheetDictionary[sheetName] = new SESheetDatum( m_sheetTable, _sheetID );

			if(false == string.IsNullOrEmpty( sheetName ))
			{
				allSESheetNames.Add( sheetName );

				if(m_sheetTable.Data(_sheetID).isBGM)
				{
					BGMSheetNames.Add(sheetName);
				}
				else
				{
					nonBGMSheetNames.Add(sheetName);
				}
			}
		}
		m_allSESheetNamesArray = allSESheetNames.ToArray();
		m_nonBGMSheetNamesArray = nonBGMSheetNames.ToArray();
		m_BGMSheetNamesArray = BGMSheetNames.ToArray();
		// The lists are temporaries; the arrays keep the names.
		allSESheetNames.Clear();
		nonBGMSheetNames.Clear();
		BGMSheetNames.Clear();

		// BGM sheet loading starts now and runs while the pools finish filling.
		LoadBGM();

		await UniTask.WaitUntil(() => m_bgmAscPool.IsReady);
		m_bgmAscObjectList = m_bgmAscPool.ExportObjectList();

		await UniTask.WaitUntil(() => m_seAscPool.IsReady);
		m_seAscObjectList = m_seAscPool.ExportObjectList();

		await UniTask.WaitUntil(() => false == IsLoadingBGM);

		// Applied only once all BGM sheets are active.
		RequestChangeSnapshotInstant( App.DataTableSESnapshot.ID.Menu );

		await UniTask.WaitUntil(() => App.Core.SaveDataOrganizer.isInstancing);
		await UniTask.WaitUntil(() => App.Core.SaveDataOrganizer.Instance.IsReady());

		// Volumes are applied after the save data organizer reports ready.
		ReflectSystemVolume();

		enabled = true;
		m_bIsSetUp = true;
	}

	/// <summary>
	/// Runs in an order that matters. RequestUnloadAllSESheets needs both m_seSheetDictionary and
	/// m_allSESheetNamesArray, so sheets are unloaded before either is cleared. Sheets blocked by a
	/// pending load are logged and left in CriAtom. Addressable handles are released last, and only
	/// those still valid.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if( m_workStringBuilder.Length > 0 )
		{
			m_workStringBuilder.Dispose();
		}

		if( null != m_seAscPool )
		{
			m_seAscPool.RequestClearAllObjects();
			m_seAscPool = null;
		}
		if( null != m_seAscObjectList )
		{
			m_seAscObjectList.Clear();
			m_seAscObjectList = null;
		}

		if( null != m_bgmAscPool )
		{
			m_bgmAscPool.RequestClearAllObjects();
			m_bgmAscPool = null;
		}
		if( null != m_bgmAscObjectList )
		{
			m_bgmAscObjectList.Clear();
			m_bgmAscObjectList = null;
		}

		if(null != m_seSheetDictionary)
		{
			RequestUnloadAllSESheets();

			m_seSheetDictionary.Clear();
			m_seSheetDictionary = null;
		}

		if(null != m_allSESheetNamesArray)
		{
			for(int nameIndex = 0; nameIndex < m_allSESheetNamesArray.Length; nameIndex++)
			{
				m_allSESheetNamesArray[nameIndex] = null;
			}
			m_allSESheetNamesArray = null;
		}

		if(null != m_nonBGMSheetNamesArray)
		{
			for(int nameIndex = 0; nameIndex < m_nonBGMSheetNamesArray.Length; nameIndex++)
			{
				m_nonBGMSheetNamesArray[nameIndex] = null;
			}
			m_nonBGMSheetNamesArray = null;
		}

		if(null != m_BGMSheetNamesArray)
		{
			for(int nameIndex = 0; nameIndex < m_BGMSheetNamesArray.Length; nameIndex++)
			{
				m_BGMSheetNamesArray[nameIndex] = null;
			}
			m_BGMSheetNamesArray = null;
		}

		if(null != m_fadeBGMCancellableTask) {
			m_fadeBGMCancellableTask.Dispose();
			m_fadeBGMCancellableTask = null;
		}

		if(null != m_addressableHandleList)
		{
			m_addressableHandleList.ForEach(x => {
				if (x.IsValid()) {
					Addressables.Release(x);
				}
			});
			m_addressableHandleList.Clear();
			m_addressableHandleList = null;
		}
	}

	/// <summary>
	/// SESheetDatum
	/// 
	/// Mostly structured as the DataTable entries are.
	/// </summary>
	private class SESheetDatum {

		/// <summary>
		/// Table row taken in the constructor; SheetName reads its name from this row.
		/// </summary>
		App.DataTableSESheet.DataPack m_sheetDatum = default;

		public App.DataTableSESheet.ID SheetID
		{
			get
			{
				return m_eSheetID;
			}
		}

		private App.DataTableSESheet.DataPack SheetDatum
		{
			get
			{
				return m_sheetDatum;
			}
		}

		public string SheetName
		{
			get
			{
				return SheetDatum.name;
			}
		}

		private bool IsInMemory
		{
			get
			{
				var _cueSheet = CriAtom.GetCueSheet(SheetName);
				return ( null != _cueSheet );
			}
		}

		/// <summary>
		/// Requires that no cue sheet load is pending anywhere in CriAtom and that this sheet is
		/// present there.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return (false == CriAtom.CueSheetsAreLoading) && IsInMemory;
			}
		}

		/// <summary>
		/// Reads CriAtom's global loading flag, so any pending load makes every sheet report
		/// loading and blocks every unload.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return CriAtom.CueSheetsAreLoading;
			}
		}

		public bool CanUnload
		{
			get
			{
				return (false == IsLoading);
			}
		}

		/// <summary>
		/// Returns false while any load is pending; otherwise it removes the cue sheet by name and
		/// returns true.
		/// </summary>
		public bool Unload()
		{
			if(false == CanUnload)
			{
				return false;
			}

			if(IsLoading)
			{
				return false;
			}

			CriAtom.RemoveCueSheet( SheetName );

			return true;
		}

		/// <summary>
		/// Set in the constructor; NONE is only the field's initial value.
		/// </summary>
		App.DataTableSESheet.ID m_eSheetID = App.DataTableSESheet.ID.NONE;

		public SESheetDatum( App.DataTableSESheet _sheetTable, App.DataTableSESheet.ID _eSheetID )
		{
			m_eSheetID = _eSheetID;
			m_sheetDatum = _sheetTable.Data( (App.DataTableSESheet.ID)_eSheetID );
		}
	}
}
