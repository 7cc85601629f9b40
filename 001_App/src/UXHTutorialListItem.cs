/*
 * Draws one row of the tutorial list as either a category header or a page entry. Each Refresh
 * method sets the row's mode and then shows the localized name or title text looked up in the
 * category or page table. Those tables are fetched in OnCreate, so a row must be created before it
 * is refreshed, and they are released again in DoDispose.
 */
using UnityEngine;
using UnityEngine.UI;

using App.Core;
using App;

public sealed class UXHTutorialListItem : UXJKSModalListItem<UXHTutorialListItem.Mode, UXHTutorialListContentItemBase>
{
	public enum Mode
	{
		/// <summary>
		/// Header rows show the category's name text; page rows show the page's title text.
		/// </summary>
		CategoryHeader,
		Page,

		/// <summary>
		/// Count follows the real modes and gives ModeCount; Undefined and Default sit outside that
		/// range, with Default equal to CategoryHeader.
		/// </summary>
		Count,

		Undefined = -1,
		Default = UXHTutorialListItem.Mode.CategoryHeader,
	};

	private const int c_nModeCount = (int)Mode.Count;

	protected override int ModeCount { get { return (int)Mode.Count; } }
	protected override UXHTutorialListItem.Mode ModeUndefined { get { return UXHTutorialListItem.Mode.Undefined; } }
	protected override UXHTutorialListItem.Mode ModeDefault { get { return UXHTutorialListItem.Mode.CategoryHeader; } }

	/// <summary>
	/// Rows in this list are not confirmable.
	/// </summary>
	protected override bool IsConfirmable { get { return false; } }

	private App.DataTableTutorialCategory m_tutorialCategoryTable;
	private App.DataTableTutorialPage m_tutorialPageTable;

	//
	// "Semi-public" Interface
	//

	public void RefreshAsCategoryHeader( App.DataTableTutorialCategory.ID _eCategoryID )
	{
		this.ActiveMode = Mode.CategoryHeader;
		this.RefreshCommon( this.m_tutorialCategoryTable.Data( _eCategoryID ).nameTextID );
	}

	public void RefreshAsPage( App.DataTableTutorialPage.ID _ePageID )
	{
		this.ActiveMode = Mode.Page;
		this.RefreshCommon( this.m_tutorialPageTable.Data( _ePageID ).titleTextID );
	}

	private void RefreshCommon( int _nTextID )
	{
		// The table stores the text ID as an int, so it is cast to a text ID before localizing.
		this.SetNameText( ( (App.DataTableText.ID)_nTextID ).GetLocalizedText() );
	}

	//
	// UI / UX Event Handlers
	//

	protected override void OnCreate()
	{
		base.OnCreate();

		var _dataTable = App.Core.DataTable.Instance;
		this.m_tutorialCategoryTable = _dataTable.GetTable<App.DataTableTutorialCategory>();
		this.m_tutorialPageTable = _dataTable.GetTable<App.DataTableTutorialPage>();
	}

	//
	// Native / Internal Events
	//

	protected override void DoDispose()
	{
		// The table references are cleared before the base class disposes.
		this.m_tutorialPageTable = null;
		this.m_tutorialCategoryTable = null;

		base.DoDispose();
	}
}
