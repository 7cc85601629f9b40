/*
 * Options list panel inside ChapterHome that opens on either the game or the controls content,
 * chosen from the action the options top panel queued before it closed. The force feedback entry
 * is always included, while BGM override entries appear only once save data has unlocked them.
 * Cancel follows the same order as the other option sub-panels: store Back, defer a change to
 * OptionsTop, close, then run the deferred change when closing completes. A camp BGM change by the
 * user also reapplies camp BGM if none is playing.
 */
#define MALICE
using System;

using UnityEngine;

using Rensaren.GameFrame;

using Rensaren.GameFrame.Cartridge;


using App;
using App.Core;

public sealed class UXHOptionsListPanel : UXBaseOptionsListPanel {

    public enum eEndpointAction {
        Nothing = 0,

        Back    = 1
    }

    private ChapterHome ChapterHomeMaster {
        get {
            return (ChapterHome)MasterPanel;
        }
    }

    protected override void        OnCampBGMChangedByUser(OptionsData.BGMOverrideIndex _eBGMOverrideIndex) {
        base.OnCampBGMChangedByUser(_eBGMOverrideIndex);

        // Runs after the base handling of the change so that the camp BGM can be reapplied when it
        // is not playing.
        ChapterHome.ReapplyCampBGMIfNotPlaying();
    }

    #region UXBaseOptionsListPanel

    protected override bool IncludeControllerForceFeedbackElement {
        get {
            return true;
        }
    }

    protected override bool IncludeChangeBGMOptionElements {
        get {
            // Read from save data each time the property is queried.
            return CartridgeBase<SaveDataOrganizer>.Instance.saveData.HasUnlockedChangeBGMOptions;
        }
    }

    protected override bool ShouldRefreshHelpBarProfileOnSetContentType {
        get {
            // The help bar profile is refreshed only while this panel is the master's current
            // panel.
            return ChapterHomeMaster.CurrentPanel == this;
        }
    }

    #endregion UXBaseOptionsListPanel

    #region UXFullscreenPanel

    private eEndpointAction QueuedAction {
        get;
        set;
    }

    protected override Action OnCancelInputAction {
        get {
            return OnCancelInput;
        }
    }

    private void OnCancelInput() {
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    protected override void DoOnShowStart() {
        base.DoOnShowStart();

        // Depends on the options top panel having set QueuedAction before closing; Game opens game
        // content and Controls opens controls content.
        switch (ChapterHomeMaster.OptionsTopPanel.QueuedAction) {
        case UXHOptionsTopPanel.eEndpointAction.Game:           SetInitialContentTypeIsGame(true);      break;
        case UXHOptionsTopPanel.eEndpointAction.Controls:       SetInitialContentTypeIsGame(false);     break;
        // Any other value logs an error and falls back to game content, so the panel still opens.
        default:
            Debug.LogError($"Unsupported QueuedAction: {ChapterHomeMaster.OptionsTopPanel.QueuedAction}!");
            SetInitialContentTypeIsGame(true);
            break;
        }
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction) {
        QueuedAction = _eQueuedAction;

        // Registered before Close so OnCloseCompleted can execute it.
        if (QueuedAction == eEndpointAction.Back) {
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.OptionsTop);
        }

        Close();
    }

    /// <summary>
    /// Sealed, so no subclass can change this close flow.
    /// </summary>
    protected sealed override void OnCloseCompleted() {
        base.OnCloseCompleted();

        // Only Back is expected; other values log an error and no panel change runs.
        if (QueuedAction == eEndpointAction.Back) {
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
        } else {
            Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
        }
    }

    #endregion UXFullscreenPanel

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();
    }

    #endregion UXPanel

}
