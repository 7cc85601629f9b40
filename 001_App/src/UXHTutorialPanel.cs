/*
 * Shows the tutorial browser: a list of category headers, each followed by its pages, beside a
 * pane that displays the chosen page. AsyncInit fetches both tables, builds the rows, creates the
 * pane and waits until it reports created before refreshing the rows. Selecting a page row calls
 * RequestRefreshGenericPane with its page ID. Cancel input queues Back, asks the chapter home for
 * a deferred switch to panel 0 and closes; OnCloseCompleted then runs that deferred switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Cysharp.Threading.Tasks;
using UnityEngine;

using App.Core;
using App;

public sealed class UXHTutorialPanel : UXJKSCommonListPanel<UXHTutorialPanel.ListDatum>
{
	/// <summary>
	/// Only Back is handled when closing finishes; any other queued value logs an error instead.
	/// </summary>
	public enum eEndpointAction
	{
		Nothing,

		Back,
	}

	public sealed class ListDatum : UXListDatum
	{
		public override void Apply( UXListItem _target )
		{
            // Items of any other type are ignored.
            var _item = _target as UXHTutorialListItem;
            if( null == _item ) { return; }

            _item.Index = DynamicIndex;

            if( this.IsHeader )
            {
                _item.RefreshAsCategoryHeader( this.CategoryID );
            }
            else
            {
                _item.RefreshAsPage( this.PageID );
            }
		}

		/// <summary>
		/// Header rows are never selectable, so OnSelected on a header only logs an error.
		/// </summary>
		public override bool IsSelectable { get { return ( !this.IsHeader ); } }

		public override void OnSelected()
		{
            if( this.IsHeader )
            {
				UnityEngine.Debug.LogError( "Header was selected!" );
                return;
            }

            m_master.RequestRefreshGenericPane( this.PageID );
		}

		private App.DataTableTutorialCategory.ID m_eCategoryID = App.DataTableTutorialCategory.ID.NONE;
		private App.DataTableTutorialPage.ID m_ePageID = App.DataTableTutorialPage.ID.NONE;

		public App.DataTableTutorialCategory.ID CategoryID { get { return this.m_eCategoryID; } }
		public App.DataTableTutorialPage.ID PageID { get { return this.m_ePageID; } } // NONE - Used for header rows!

		/// <summary>
		/// A row counts as a header exactly when its page ID is NONE, which is how AsyncInit builds
		/// header rows.
		/// </summary>
		public bool IsHeader{ get { return ( App.DataTableTutorialPage.ID.NONE == this.PageID ); } }

		/// <summary>
		/// Back reference used to forward a selected page to the panel; cleared on dispose.
		/// </summary>
		private UXHTutorialPanel m_master;

		public ListDatum( int _nIndex,
			UXHTutorialPanel _master,
			App.DataTableTutorialCategory.ID _eCategoryID, App.DataTableTutorialPage.ID _ePageID
			) : base( _nIndex )
		{
			this.m_eCategoryID = _eCategoryID;
			this.m_ePageID = _ePageID;

			this.m_master = _master;
		}

		//
		// Native / Internal Events
		//

		protected override void DoDispose()
		{
			base.DoDispose();

			this.m_master = null;
		}
	}

	//
	// Static
	//

	private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.None;

	public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode { get { return ( UXHTutorialPanel.c_eCharacterLayoutMode ); } }

	private App.DataTableTutorialCategory m_tutorialCategoryTable;
	private App.DataTableTutorialPage m_tutorialPageTable;

    [SerializeField]
    private UXTutorialGenericPane m_tutorialGenericPane;

	/// <summary>
	/// The master panel is cast to ChapterHome, so this panel must be shown under a chapter home.
	/// </summary>
	private ChapterHome ChapterHomeMaster { get { return (ChapterHome)this.MasterPanel; } }

	//
	// Panel Stack / Ring Master Events
	//

	protected override Action OnCancelInputAction { get { return this.OnCancelInput; } }

	private void OnCancelInput()
	{
		this.CloseAndQueueEndpointAction( UXHTutorialPanel.eEndpointAction.Back );
	}

	protected override void DoOnShowStart()
	{
		base.DoOnShowStart();
		// The opened list's selection is set without a change, so its page is shown here.
		this.ForceRefreshForSelectedIndex();

		var _tempHomeMaster = this.ChapterHomeMaster;
		// Each time the panel opens, the home's character layout is switched to None.
		_tempHomeMaster.RequestChangeCharacterLayoutMode( UXHTutorialPanel.CharacterLayoutMode );
	}

	/// <summary>
	/// Holds Nothing (the enum's default) until cancel input sets Back.
	/// </summary>
	private eEndpointAction QueuedAction { get; set; }

	private void CloseAndQueueEndpointAction( UXHTutorialPanel.eEndpointAction _eQueuedAction )
	{
		this.QueuedAction = _eQueuedAction;
		if( this.QueuedAction == UXHTutorialPanel.eEndpointAction.Back)
		{
			// The panel change is only queued here; it runs in OnCloseCompleted after Close
			// finishes.
			this.ChapterHomeMaster.RequestChangeActivePanelDeferred( 0 );
		}

		// Common Close function gets called after our pre-processing...
		this.Close();
	}

	protected override void OnCloseCompleted()
	{
		base.OnCloseCompleted();

		if( this.QueuedAction == UXHTutorialPanel.eEndpointAction.Back)
		{
			this.ChapterHomeMaster.RequestExecuteDeferredChangePanel();
		}
		else
		{
			UnityEngine.Debug.LogError( string.Format( "Close completed with unsupported QueuedAction: {0}!", this.QueuedAction ) );
		}
	}

	//
	// SGI / ItemMaster Events
	//

	protected override void OnItemConfirmedImmediate( int _nIdx )
	{
		UXSEPlayer.Play( UXSEPlayer.eSE.OK );
		// Input stays off once an item is confirmed.
		this.AllowInput = false;
	}

	public void RequestRefreshGenericPane( App.DataTableTutorialPage.ID _ePageID )
	{
        // NONE marks header rows and has no page to show.
        if( App.DataTableTutorialPage.ID.NONE == _ePageID )
        {
            UnityEngine.Debug.LogError( "DataTableTutorialPage.ID.NONE!" );
            return;
        }

        m_tutorialGenericPane.RequestRefresh( _ePageID );
	}

	//
	// Template Virtual Interface
	//

	protected override Func<CancellationToken, UniTask> AsyncInitFunc { get { return this.AsyncInit; } }

	private async UniTask AsyncInit( CancellationToken _cancellationToken )
	{
		var _dataTable = DataTable.Instance;
		m_tutorialCategoryTable = _dataTable.GetTable<App.DataTableTutorialCategory>();
		m_tutorialPageTable = _dataTable.GetTable<App.DataTableTutorialPage>();

		// NOTE: Categories are currently a one-to-one match for .index - So sorting is unnecessary, but
		// just in case:
		var categoryIDList = EnumUtils.GetValues<App.DataTableTutorialCategory.ID>()
			.Where( eCategoryID => App.DataTableTutorialCategory.ID.NONE != eCategoryID )
			.OrderBy( eCategoryID => m_tutorialCategoryTable.Data( eCategoryID ).index ).ToList();

        // Every page ID, including NONE, which the filters below drop.
        var tutorialPageIDArray = EnumUtils.GetValues<App.DataTableTutorialPage.ID>();

        // Collects pages that other pages name as their Steam override, each added once. For
        // example, if pages P1 and P2 both point to P9, P9 is stored once and gets no row of its
        // own.
        var steamOverridePageIDList = new List<App.DataTableTutorialPage.ID>( tutorialPageIDArray.Length );
        foreach( var ePageID in tutorialPageIDArray )
        {
            if( App.DataTableTutorialPage.ID.NONE != ePageID )
            {
                var _pagePack = m_tutorialPageTable.Data( ePageID );

                if( DataTableExtensions.HasSteamKeyboardOverride( ref _pagePack ) )
                {
                    var eOverridePageID = (App.DataTableTutorialPage.ID)_pagePack.steamOverrideID;

                    if( !steamOverridePageIDList.Contains( eOverridePageID ) )
                    {
                        steamOverridePageIDList.Add( eOverridePageID );
                    }
                }
            }
        }

        // NOTE: NONE and the Steam override pages are left out of the list.
        var pageIDList = tutorialPageIDArray.Where( ePageID => ( App.DataTableTutorialPage.ID.NONE != ePageID ) && !steamOverridePageIDList.Contains( ePageID ) ).ToList();

		// One running row index across headers and pages. For example, C1 with two pages and C2
		// with one page gives 0 C1, 1 and 2 its pages, 3 C2, 4 its page.
		var _nIndex = 0;

		// Create Rows
		foreach( var eCategoryID in categoryIDList )
		{
		    AddRowDatum( new ListDatum( _nIndex++, this, eCategoryID, App.DataTableTutorialPage.ID.NONE ) );

            var categoryDatum = m_tutorialCategoryTable.Data( eCategoryID );
            // Pages are matched to this category through their int category ID and ordered by the
            // index built from the category index and the page's in-category index. A page whose
            // category is not in the list gets no row.
            var filterSortedPageIDList = pageIDList.Where( ePageID => ( eCategoryID == EnumUtils.IntCast<App.DataTableTutorialCategory.ID>( m_tutorialPageTable.Data( ePageID ).categoryID ) ) )
                .OrderBy( ePageID => DataTableExtensions.BuildTutorialPageIndex( categoryDatum.index, m_tutorialPageTable.Data( ePageID ).inCategoryIndex ) ).ToList();

            foreach( var ePageID in filterSortedPageIDList )
            {
                AddRowDatum( new ListDatum( _nIndex++, this, eCategoryID, ePageID ) );
            }

            // The temporary lists are only needed while building rows and are emptied afterwards.
            filterSortedPageIDList.Clear();
        }

		pageIDList.Clear();
        steamOverridePageIDList.Clear();
		categoryIDList.Clear();

        m_tutorialGenericPane.Create();
        
        // Checks the pane once per Update frame and resumes only after it reports created.
        await UniTask.WaitUntil(
            predicate: () => m_tutorialGenericPane.IsCreated,
            PlayerLoopTiming.Update
            );

        // The rows are refreshed only once the pane exists.
        RefreshRowData();
	}

	//
	// Native / Internal Events
	//

	protected override void DoDispose()
	{
	    // The pane is disposed and dropped before the tables and the base class.
	    if( null != m_tutorialGenericPane )
        {
            m_tutorialGenericPane.Dispose();
            m_tutorialGenericPane = null;
        }

		m_tutorialPageTable = null;
		m_tutorialCategoryTable = null;

		base.DoDispose();
	}
}
