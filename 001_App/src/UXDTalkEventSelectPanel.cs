/*
 * List panel for the talk event debug menu. On create it sorts every talk event ID by its table
 * index, skips NONE, and adds one row per remaining ID, numbered from 0. Confirming a row plays
 * the OK sound and turns off input at once. The later confirm step hands the ID to the master
 * controller and closes the panel. When the close completes, the controller is asked to advance
 * its chapter.
 */
using System;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;

using UnityEngine.InputSystem;

using DG.Tweening;

using Rensaren.GameFrame;

using App;
using App.Core;



public sealed class UXDTalkEventSelectPanel
:	UXJKSCommonListPanel<UXDTalkEventSelectPanel.ListDatum>
{
	protected override void			OnCloseCompleted()
	{
		base.OnCloseCompleted();

		DebugMenuMaster.RequestAdvanceChapter();
	}
	
	protected override void			OnItemConfirmedImmediate(int _nIdx)
	{
		UXSEPlayer.Play(UXSEPlayer.eSE.OK);
		
		// Input goes off as soon as a row is confirmed, so no further row can be confirmed while
		// the panel closes.
		AllowInput						= false;
	}
	
	protected override void			OnItemConfirmed(int _nIdx)
	{
		ListDatum						datum		= GetRowDatum(_nIdx);
		
		DebugMenuMaster.LockLoadTalkEventSequence(datum.TalkEventID);

		Close();
	}
	
	public void						RequestSelectTalkEventOnNextActive(DataTableTalkEvent.ID _eTalkEventID)
	{
		// Row 0 is used when no row has the requested ID.
		int								nSelectIndex	= 0;
		
		for (int nRowIdx = 0; nRowIdx < RowDataCount; ++nRowIdx)
		{
			ListDatum						datum		= GetRowDatum(nRowIdx);
			if (null == datum)
				continue;
			
			if (datum.TalkEventID == _eTalkEventID)
			{
				// The row's DynamicIndex is the number it was given when added in OnCreate.
				nSelectIndex					= datum.DynamicIndex;
				break;
			}
		}
	
		SelectIndexOnShowStart				= nSelectIndex;
	}

#region	Common Implimentation
	protected override void			OnCreate()
	{
		base.OnCreate();

		// Table Setup
		DataTable						dataTable		= CartridgeBase<DataTable>.Instance;
		DataTableTalkEvent				talkEventTable= dataTable.GetTable<DataTableTalkEvent>();
		List<DataTableTalkEvent.ID>		enumValues		= EnumUtils.GetValues<DataTableTalkEvent.ID>().ToList();
		// Ascending by the table's index column: IDs with index 3 and 1 end up ordered 1, 3.
		enumValues.Sort((eX, eY) =>
			talkEventTable.Data(eX).index - talkEventTable.Data(eY).index
		);
			
		int								nValidIndex		= 0;

		foreach (DataTableTalkEvent.ID sceneID in enumValues)
		{
			// NONE is skipped without using up a row number, so row numbers stay contiguous.
			if (DataTableTalkEvent.ID.NONE == sceneID) continue;
			
			AddRowDatum(new ListDatum(nValidIndex++, sceneID));
		}
		
		RefreshRowData();
	}
		

	private TalkEventDebugMenuController DebugMenuMaster
	{
		get { return (TalkEventDebugMenuController)MasterPanel; }
	}
#endregion


#region Structures
	public sealed class	ListDatum
	:	UXListDatum
	{
		public ListDatum(int _nIndex, DataTableTalkEvent.ID _eTalkEventID) : base(_nIndex)
		{
			m_eTalkEventID				= _eTalkEventID;
		}
		
		public DataTableTalkEvent.ID	TalkEventID							{ get { return m_eTalkEventID; } }

		public override void			Apply(UXListItem _target)
		{
			UXJKSCommonListItem			item		= _target as UXJKSCommonListItem;
			if (null == item)			return;

			// Each row shows its number and the enum name; the badge is never shown.
			item.Index						= this.DynamicIndex;
			item.SetNameText(m_eTalkEventID.ToString());
			item.IsBadgeActive				= false;
		}
		
		private	DataTableTalkEvent.ID		m_eTalkEventID					= DataTableTalkEvent.ID.NONE;
	}
#endregion
}
