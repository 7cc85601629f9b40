using System;

using Rensaren.GameFrame.UI;

using UnityEngine;
using UnityEngine.UI;
using App;

#if false // Duplicate of IUXMuteHandler in CommonInterfaceGenerated.cs, the one the build uses.
public interface IUXMuteHandler
{
    bool IsMute { get; set; }
}
#endif
public static class IUXMuteHandlerExtensions
{
    public static IUXMuteHandler GetIUXMuteHandler( this Selectable _selectable )
    {
        if ( null == _selectable )
        {
            return null;
        }

        return _selectable.GetComponent<IUXMuteHandler>();
    }
    public static void Mute( this Selectable _selectable, bool _bMute )
    {
        IUXMuteHandler muteHandler = _selectable.GetIUXMuteHandler();

        if ( null == muteHandler )
        {
            return;
        }

        muteHandler.IsMute = _bMute;
    }
}

public static class UXSEPlayer
{
    public enum eSE
    {
        OK,
        Cancel,
        ChangeCursor,
        ChangeValue,
        ChangeTab,
        ShowTutorial,
    }
    /// <summary>
    /// Derived from the last enum member, so new sound kinds must be appended after ShowTutorial
    /// and given an entry in s_eSEData.
    /// </summary>
    private const int c_nSECount = (int) eSE.ShowTutorial + 1;

    /// <summary>
    /// Indexed by eSE value, so order must match the enum; ChangeTab reuses the cursor sound.
    /// </summary>
    static readonly App.DataTableSE.ID[] s_eSEData = new App.DataTableSE.ID[]
    {
        App.DataTableSE.ID.SE_UI_OK,
        App.DataTableSE.ID.SE_UI_CANCEL,
        App.DataTableSE.ID.SE_UI_CURSOR,
        App.DataTableSE.ID.SE_UI_CHANGEVALUE,
        App.DataTableSE.ID.SE_UI_CURSOR,
        App.DataTableSE.ID.SE_UI_SHOWTUTORIAL
    };

    private const App.DataTableSESheet.ID c_eUIPersistentSESheetID = App.DataTableSESheet.ID.SE_SYSTEMUI;

    /// <summary>
    /// Playback is skipped with an error log, not an exception, until the data table, sound player
    /// and UI sheet are all loaded.
    /// </summary>
    private static bool CheckSEPrerequisites()
    {
        App.Core.DataTable dataTable = DataTableExtensions.GetDataTable();
        if ( null == dataTable )
        {
            Debug.LogError( "Data table not loaded!" );
            return false;
        }

        App.DataTableSE dataTableSE = dataTable.GetTable<App.DataTableSE>();
        if ( null == dataTableSE )
        {
            Debug.LogError( "DataTableSE not loaded!" );
            return false;
        }

        App.Core.SoundPlayerGF soundGF = App.Core.SoundPlayerGF.Instance;
        if ( null == soundGF )
        {
            Debug.LogError( "SoundPlayerGF Instance null" );
            return false;
        }

        if ( !soundGF.IsReady() )
        {
            Debug.LogError( "Race condition: SoundPlayerGF.Instance IsReady() failed!" );
            return false;
        }

        if ( soundGF.IsLoading )
        {
            Debug.LogError( "Race condition: SoundPlayerGF.Instance IsLoading!" );
            return false;
        }

        if ( !soundGF.AreSESheetsLoaded( c_eUIPersistentSESheetID ) )
        {
            Debug.LogError( string.Format( "Sheet not loaded: {0}!", c_eUIPersistentSESheetID ) );
            return false;
        }

        return true;
    }

    public static void Play( eSE _eSE )
    {
        if ( !CheckSEPrerequisites() )
        {
            return;
        }

        // An eSE value outside the table range throws IndexOutOfRangeException.
        App.Core.SoundPlayerGF.Instance.PlaySEFromTableID( s_eSEData[ (int) _eSE ] );
    }
    public static void Stop( eSE _eSE )
    {
        if ( !CheckSEPrerequisites() )
        {
            return;
        }

        App.Core.SoundPlayerGF.Instance.StopSEFromTableID( s_eSEData[ (int) _eSE ] );
    }
    public static void Loop( eSE _eSE, bool _bOn )
    {
        if ( !CheckSEPrerequisites() )
        {
            return;
        }

        App.DataTableSE.ID eID = s_eSEData[ (int) _eSE ];

        bool bIsPlaying = App.Core.SoundPlayerGF.Instance.IsPlayingSEFromTableID( eID );

        // Only starts or stops on a state change, so repeated calls with the same flag do nothing.
        if ( !bIsPlaying && _bOn )
        {
            App.Core.SoundPlayerGF.Instance.PlaySEFromTableID( eID );
        }
        else if ( bIsPlaying && !_bOn )
        {
            App.Core.SoundPlayerGF.Instance.StopSEFromTableID( eID );
        }
    }
}

public abstract class UXListScrollArea : Selectable, IUXMuteHandler, IDisposable
{
    public enum Layout
    {
        Horizontal,
        Vertical
    };

    public abstract bool NeedsNavigationInputForLayout( Layout _eLayout );

    //
    // Lifecycle.
    //
    public UXListPanel Master { get; set; }
    
    protected IUXListDataSource DataSource { get { return m_dataSource; } }
    /// <summary>
    /// Do not call this after Start() unless you always disable the entire game object, create or replace all data source-derivative objects, interact with the master panel again, and re-enable the game object.
    /// </summary>
    public virtual void SetDataSource( IUXListDataSource _dataSource )
    {
        // A null source is replaced by an empty one so members using m_dataSource never see null.
        if ( null == _dataSource )
        {
            _dataSource = new EmptyDataSource( 0 );
        }

        _dataSource.ListScrollArea = this;
        // Snapshot taken here is what RevertToBackup restores.
        _dataSource.BackupActiveIndex = _dataSource.SelectedIndex;

        m_dataSource = _dataSource;

        // Pushes the current mute flag to the new source, which otherwise would not inherit it.
        ReflectMuteState();
    }

    public int SelectedIndex { get { return m_dataSource.SelectedIndex; } }

    //
    // @NOTE - Implementation requirements:
    // Must only change the highlighted state if the OnPointerEnter event is dispatched by the scroll area
    // Must NOT change the highlighted state if the OnPointerEnter event is dispatched by any one of its item clones
    //
    public abstract void SetSelectedItem( int _nIdx, UXListItem.eSelectionCause _eSelectionCause = UXListItem.eSelectionCause.Navigation, int _nNavigationDirection = (int) Layout.Horizontal );

    public UXMutableValue.eSelectionType SelectionType
    {
        get
        {
            if ( null == m_dataSource )
            {
                return UXMutableValue.eSelectionType.Single;
            }
            return m_dataSource.SelectionType;
        }
    }

    //
    // Public interface.
    //
    public virtual void SetActiveItem( int _nIdx, bool _bIsActive = true, bool _bCallSecondaryEvents = true )
    {
        if ( !IsAcceptingInput )
        {
            return;
        }

        switch ( m_dataSource.SelectionType )
        {
            case UXMutableValue.eSelectionType.Single:
                m_dataSource.ActiveIndex = _nIdx;
                break;
            case UXMutableValue.eSelectionType.Multi:
                m_dataSource.SetDataMultiSelectedActive( _nIdx, _bIsActive );
                break;
            case UXMutableValue.eSelectionType.Static:
                m_dataSource.ActiveIndex = _nIdx;
                break;
        }
    }
    //
    // Our selectables pass pointer entry focus requests to us to set which one of our child UXListItems is the active one.
    // This action can be reversed using RevertToBackup().
    //
    // Individual UXListItem pointer entry selection requests end up in this point of indirection b/c this method can be
    // blocked by whatever additional event-driven routines affect things like whether or not active item can change.
    //
    // Params:
    //   [in] _nIdx  -- The index of the item which has requested to be selected.
    // Returns true if the new item becomes selected, false with no side effects.
    //
    public bool RequestSelectItem( int _nIdx, UXListItem.eSelectionCause _eSelectionCause = UXListItem.eSelectionCause.Navigation )
    {
        // Master is not null-checked here, so it must be assigned before items forward selection
        // requests.
        if ( !Master.AllowInput )
        {
            return false;
        }

        if ( !m_dataSource.GetDataSelectable( _nIdx ) )
        {
            return false;
        }

        // Re-selecting the current index is refused so selection handlers do not fire again.
        if ( m_dataSource.SelectedIndex == _nIdx )
        {
            return false;
        }

        SetSelectedItem( _nIdx, _eSelectionCause );

        return true;
    }

    public void SetSelectedItemActive()
    {
        OnSelectedItemSetActive();

        switch ( m_dataSource.SelectionType )
        {
            case UXMutableValue.eSelectionType.Single:
                SetActiveItem( m_dataSource.SelectedIndex );
                break;
            case UXMutableValue.eSelectionType.Multi:
                SetActiveItem( m_dataSource.SelectedIndex );
                break;
            case UXMutableValue.eSelectionType.Static:
                SetActiveItem( m_dataSource.SelectedIndex );
                break;
        }
    }
    protected virtual void OnSelectedItemSetActive() { }

    public void SetActiveItemSelected()
    {
        SetSelectedItem( m_dataSource.ActiveIndex );
    }

    public void RevertToBackup()
    {
        // Only single-selection lists keep a meaningful backup index.
        if ( UXMutableValue.eSelectionType.Single != m_dataSource.SelectionType )
        {
            return;
        }

        // Restore the active index first, then select it and rebind data for the restored
        // selection.
        m_dataSource.ActiveIndex = m_dataSource.BackupActiveIndex;

        SetActiveItemSelected();
        m_dataSource.SetData( m_dataSource.SelectedIndex );
    }

    public virtual void ForceRefreshSelections() { }

    public void ResetListAnimations()
    {
        //
        // @NOTE - Evil technique to get Unity to re-evaluate animator components and their clip properties.
        // This is necessary because the animation state machine occasionally sometimes re-populates all its clips through
        // static representation instead of by reflection.  This often causes visual artifacts when we are working with UI
        // clips but the player has changed master resolution level.  Remove this at your own risk.
        //
        gameObject.SetActive( false );
        gameObject.SetActive( true );
    }
    
    //
    // Application state specifier.
    //
    public bool IsAcceptingInput
    {
        get
        {
            return m_bIsAcceptingInput;
        }
        set
        {
            m_bIsAcceptingInput = value;
        }
    }
    //
    // @NOTE - Using this mute functionality requires somewhat more of an inspector workflow than prior UX components,
    // because the actual user interaction with the UI is just accomplished by just changing the values of Unity Selectable properties
    // to the desired states, e.g. a value of "true" for the 'interactable' property on a Button.
    //
    // This may change depending on client project needs, however, because this component represents a supplier of a source of data already,
    // you can determine specifics about speaker mute state, e.g. value of shouldspeakerbemute, currently speaker mute state of the current
    // speaker selection, etc.
    //
    public bool IsMute
    {
        get
        {   
            return m_bIsMute;
        }
        set
        {
            m_bIsMute = value;

            ReflectMuteState();
        }
    }
    protected bool m_bIsMute;
    /// <summary>
    /// Safe to call before a source exists; the flag is applied later in SetDataSource.
    /// </summary>
    private void ReflectMuteState()
    {
        if ( null != m_dataSource )
        {
            m_dataSource.IsMute = m_bIsMute;
        }  
    }

    public void PlayCursorSE()
    {
        if ( IsMute )
        {
            return;
        }

        DoPlayCursorSE();
    }
    protected virtual void DoPlayCursorSE()
    {
        UXSEPlayer.Play( UXSEPlayer.eSE.ChangeCursor );
    }

    //
    // IDisposable interface.
    // Idempotent.
    //
    protected virtual void DoDispose()
    {
        // Clears references only; a second call leaves the same null state.
        Master = null;

        m_dataSource = null;
    }
    public void Dispose()
    {
        DoDispose();
    }

    protected override void OnDestroy()
    {
        // base.OnDestroy is not called here, unlike in UXListItem.
        DoDispose();
    }

    //
    // The data source interface.
    //
    private IUXListDataSource m_dataSource = new EmptyDataSource( 0 );
    //
    // Essentially a bool flag.
    //
    protected bool m_bIsAcceptingInput = true;
}
