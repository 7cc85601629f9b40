/*
 * A debug list panel that shows every mission from the mission data table as a row and lets the
 * pad toggle per-difficulty flags on the selected row. Once the data table is ready,
 * AsyncInitialize builds one datum per mission, sorted by the table's order index. It then waits
 * for the persistent UI controller and fills the button hint sprites. Submit, square and triangle
 * each route to the selected datum's SwitchFlag with a different difficulty. Cancel clears the
 * selection frame, closes the panel and asks the owning save data master panel to show its top
 * panel.
 */
using App;
using App.Core;
using static App.DataTableHelpBarDefaultKeyType;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UXDebugMissionProgressPanel : UXGridScrollListPanel<UXDebugMissionProgressPanel.UXHDebugMissionListDatum>, IUXJKSCommonListPanel, IUXAnimationSynchronizer
{
	#region Sub-classes, Structs & Enums
	/// <summary>
	/// Row data for one mission. It keeps the last list item it was applied to, so flag switches
	/// and frame clearing reach whatever item currently displays this row.
	/// </summary>
	public sealed class UXHDebugMissionListDatum : UXListDatum
	{
		/*=======================================================================================*/
		#region Fields, Properties & Events
		/*-------------------------------------------------------------------------------------------*/
		#region Fields
		private UXHDebugMissionListItem m_targetItem = default;
		public UXHDebugMissionListItem TargetItem => m_targetItem;

		/// <summary>
		/// Fixed at construction; used on every Apply and SwitchFlag, so a recycled item always
		/// shows and edits this mission.
		/// </summary>
		private DataTableMission.ID m_missionId = DataTableMission.ID.NONE;

		#endregion // Fields
		/*-------------------------------------------------------------------------------------------*/

		#endregion // Fields, Properties & Events

		public UXHDebugMissionListDatum(int _nIndex, DataTableMission.ID _missionId) : base(_nIndex)
		{
			m_missionId = _missionId;
		}

		/*=======================================================================================*/
		#region ClassMethods & InstanceMethods
		public override void Apply(UXListItem _target)
		{
			m_targetItem = _target as UXHDebugMissionListItem;
			// A non-matching item type leaves the row unbound, and the later null-conditional
			// calls then do nothing.
			if (m_targetItem == null) { return; }
			
			m_targetItem.Index = DynamicIndex;
			m_targetItem.UpdateInfo(m_missionId);
		}

		public void SwitchFlag(UXHDebugMissionListItem.DifficultyIndex _difficulty)
		{
			// Does nothing if the row has never been bound to an item.
			m_targetItem?.SwitchFlag(m_missionId, _difficulty);
		}

		public void ClearSelectedFrame()
        {
            m_targetItem?.SetSelectedFrameEnabled(false);
        }
		#endregion // ClassMethods & InstanceMethods
	}

	#endregion // Sub-classes, Structs & Enums

	#region Constituent Values
	/// <summary>
	/// Slots 0 to 2 hold the cross, square and triangle hints and are indexed by literal numbers in
	/// AsyncInitialize. Max is the required length of the serialized sprite array.
	/// </summary>
	private enum OtherInformationIndex
    {
		SelectContents = 3,
		Back = 4,

		Max = 5,
	}

	#endregion Constituent Values

	/*===========================================================================================*/
	#region Fields, Properties & Events

	/*-------------------------------------------------------------------------------------------*/
	#region Fields
	[SerializeField]
	private UXTextKeySprite[] m_textKeySprites = new UXTextKeySprite[(int)OtherInformationIndex.Max];
	private KeySpriteController m_keySpriteController = default;

	/// <summary>
	/// True right after the panel is created and again after each cancel; the next submit press is
	/// consumed only to clear it.
	/// </summary>
	private bool m_isFirstTransition = true;

	#endregion // Fields
	/*-------------------------------------------------------------------------------------------*/
	#region Parameters
	private CommonEvents.FloatChangedEvent m_onRefreshEnabledDuration = new CommonEvents.FloatChangedEvent();
	public CommonEvents.FloatChangedEvent OnRefreshEnabledDuration => m_onRefreshEnabledDuration;

	private UXDebugSaveDataMasterPanel SaveDataMasterPanel => (UXDebugSaveDataMasterPanel)MasterPanel;
	#endregion // Parameters

	#endregion // Fields, Properties & Events

	protected override System.Action OnSubmitInputAction
    {
		get => () =>
				{
					// Swallows one submit per opening, so the first confirm never toggles a flag.
					if (m_isFirstTransition)
                    {
						m_isFirstTransition = false;
						return;
                    }
					GetRowDatum(m_nSelectedIndex).SwitchFlag(UXHDebugMissionListItem.DifficultyIndex.Normal);
				};
    }

	protected override System.Action OnSquareInputAction
	{
		get => () =>
		{
			GetRowDatum(m_nSelectedIndex).SwitchFlag(UXHDebugMissionListItem.DifficultyIndex.Hard);
		};
	}

	protected override System.Action OnTriangleInputAction
	{
		get => () =>
		{
			GetRowDatum(m_nSelectedIndex).SwitchFlag(UXHDebugMissionListItem.DifficultyIndex.VeryHard);
		};
	}

	protected override System.Action OnCancelInputAction
	{
		get => () =>
		{
			GetRowDatum(m_nSelectedIndex).ClearSelectedFrame();
			// Reset before closing so the next opening again ignores its first submit.
			m_isFirstTransition = true;
			Close();
			SaveDataMasterPanel.RequestChangeActivePanel(UXDebugSaveDataMasterPanel.Panel.TopPanel);
		};
	}

	/*===========================================================================================*/
	#region BaseLifeCycleRensarenElementFormatted Implementation
	protected override void OnCreate()
	{
		base.OnCreate();

		// Fire-and-forget: rows and key hints appear after OnCreate returns, once the awaited
		// tables are ready.
		AsyncInitialize().Forget();

		(m_cancelSelectable as UXEventButton).OnIsSelectionConfirmedEvent.AddListener((UXEventButton _eventButton) => { OnCancelInputAction(); });
	}

	private async UniTaskVoid AsyncInitialize()
	{
		if (!DataTable.isInstancing || !DataTable.Instance.IsReady())
		{
			System.Func<bool> waitUntil =
				() => DataTable.isInstancing && DataTable.Instance.IsReady();
			await UniTask.WaitUntil(waitUntil, PlayerLoopTiming.Update);
		}

        DataTableMission missionTable = DataTable.Instance.GetTable<DataTableMission>();
		List<DataTableMission.ID> missionIdList = new List<DataTableMission.ID>(missionTable.dictionary().Keys);
		// The NONE key is dropped so that no placeholder row is listed.
		if (missionIdList.Contains(DataTableMission.ID.NONE)) { missionIdList.Remove(DataTableMission.ID.NONE); }
		// Sorts ascending by orderIndex; for example, missions with orderIndex 3 and 1 end up as
		// rows 1 then 3.
		missionIdList.Sort((x, y) => (missionTable.Data(x).orderIndex - missionTable.Data(y).orderIndex));
		
        // The loop position becomes the row index, so the index follows the sorted order, not the
        // table's key order.
        for (int i = 0; i < missionIdList.Count; i++)
        {
			AddRowDatum(new UXHDebugMissionListDatum(i, missionIdList[i]));
		}
		
		// With a wrongly sized sprite array the rows still exist, but no key hints are set up.
		if (m_textKeySprites.Length != (int)OtherInformationIndex.Max) { return; }
		if (!PersistentUIControllerGF.isInstancing || !PersistentUIControllerGF.Instance.IsReady())
		{
			System.Func<bool> waitUntil =
				() => PersistentUIControllerGF.isInstancing && PersistentUIControllerGF.Instance.IsReady();
			await UniTask.WaitUntil(waitUntil, PlayerLoopTiming.Update);
		}
		
        // Built only after both the data table and the persistent UI controller report ready.
        m_keySpriteController = new KeySpriteController(DataTable.Instance);
		
		// Slots 0 to 2 match the Normal, Hard and VeryHard toggles bound to cross, square and
		// triangle above.
		m_textKeySprites[0].Create();
		m_textKeySprites[0].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(ID.ButtonCross, false, false));
		m_textKeySprites[1].Create();
		m_textKeySprites[1].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(ID.ButtonSquare, false, false));
		m_textKeySprites[2].Create();
		m_textKeySprites[2].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(ID.ButtonTriangle, false, false));
		m_textKeySprites[(int)OtherInformationIndex.SelectContents].Create();
		m_textKeySprites[(int)OtherInformationIndex.SelectContents].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(ID.PadVertical, false, false));
        m_textKeySprites[(int)OtherInformationIndex.Back].Create();
        m_textKeySprites[(int)OtherInformationIndex.Back].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(ID.ButtonCircle, false, false));
    }

    protected override void OnItemConfirmed(int _nIdx)
	{
		base.OnItemConfirmed(_nIdx);
	}
	#endregion // BaseLifeCycleRensarenElementFormatted Implementation
}
