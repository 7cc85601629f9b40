/*
 * Runs a one-time chain of pop-ups over a menu panel: plain alert dialogs, and tutorial pages that
 * the save data has not yet marked as seen. A factory call turns the caller's id lists into one
 * ordered element list. Alerts come first, in first-seen order without repeats, then tutorials
 * without repeats, sorted by their table display order. CheckStartPopUpSequence blocks panel
 * input, waits out any loading screen and the configured delay, then shows each element in turn
 * and waits for it to close. After the last one closes, input and initial selection come back and
 * the chain is marked done for good.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using Unity.Mathematics;
using UnityEngine;
using App;
using App.Core;

/// <summary>
/// This class handles pop-up sequencing aspects for certain panels that want to 
/// trigger additional UI elements, such as a new feature notice or tutorial overlay.
/// </summary>

public sealed class UXMenuPanelPopUpSequenceManager : IDisposable
{
    /// <summary>
    /// One step of the sequence. ShouldShow decides whether the sequence needs to start at all.
    /// ShowIfNeeded must call the open callback when a pop-up appears and the closed callback when
    /// it goes away, because the manager waits on that pair.
    /// </summary>
    public abstract class UXMenuPopUpSequenceElement
    {
        public abstract bool ShouldShow { get; }
        protected abstract void DoShowIfNeeded(Action _onOpenCallback, Action<object> _onClosedCallback);
        /// <summary>
        /// Public entry that forwards to the subclass hook, so the manager can run a step without
        /// reaching the protected override.
        /// </summary>
        public void ShowIfNeeded(Action _onOpenCallback, Action<object> _onClosedCallback)
        {
            DoShowIfNeeded(_onOpenCallback, _onClosedCallback);
        }
    }

    /// <summary>
    /// An alert with a localized body and a localized confirm label. It always reports that it
    /// should show, so any list holding one of these starts the sequence until it has run once.
    /// </summary>
    public sealed class UXMenuPopUpSequenceSimpleDialogElement : UXMenuPopUpSequenceElement
    {
        public override bool ShouldShow => true;

        protected override void DoShowIfNeeded(Action _onOpenCallback, Action<object> _onClosedCallback)
        {
            // Open is signalled before the alert is requested, so the waiting flag is already set
            // even if the alert closes and calls back at once.
            _onOpenCallback();
            CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert(DataTableExtensions.GetLocalizedText(m_eTextID),
                                                                               DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Check),
                                                                               _onClosedCallback);
        }

        private DataTableText.ID m_eTextID = DataTableText.ID.NONE;
        public UXMenuPopUpSequenceSimpleDialogElement(DataTableText.ID _eTextID)
        {
            m_eTextID = _eTextID;
        }
    }

    /// <summary>
    /// A tutorial page that wants to show only while the save data says it has not been seen.
    /// </summary>
    public sealed class UXMenuPopUpSequenceTutorialElement : UXMenuPopUpSequenceElement
    {
        public override bool ShouldShow
        {
            get
            {
                return !CartridgeBase<SaveDataOrganizer>.Instance.saveData.tutorialData.IsPageShown(m_eTutorialPageID);
            }
        }

        protected override void DoShowIfNeeded(Action _onOpenCallback, Action<object> _onClosedCallback)
        {
            // Whether the page opens is left to ShowTutorialIfNew. If it never calls the open
            // callback, the manager's wait for this element ends immediately.
            CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.ShowTutorialIfNew(m_eTutorialPageID,
                                                                            _onOpenCallback,
                                                                            _onClosedCallback);
        }

        private DataTableTutorialPage.ID m_eTutorialPageID = DataTableTutorialPage.ID.NONE;
        public UXMenuPopUpSequenceTutorialElement(DataTableTutorialPage.ID _eTutorialPageID)
        {
            m_eTutorialPageID = _eTutorialPageID;
        }
    }

    /// <summary>
    /// Panel whose input is blocked during the sequence and whose initial selection is set again
    /// afterward.
    /// </summary>
    private UXSlavePanel m_targetPanel;
    /// <summary>
    /// Elements in display order, built once in the constructor and released on Dispose.
    /// </summary>
    private List<UXMenuPopUpSequenceElement> m_showElementList;

    private const float c_fDefaultPrePopUpSequenceDelaySecs = 0.0f;
    private float m_fPrePopUpSequenceDelaySecs = c_fDefaultPrePopUpSequenceDelaySecs;
    /// <summary>
    /// Set only after every element has closed. Once true, HasAnyPopUpsToShow is false, so this
    /// instance never starts the sequence again.
    /// </summary>
    private bool m_bHasShownPopUpSequence = false;
    /// <summary>
    /// True from the start of the async task, including the loading-screen wait and the delay,
    /// until the last element has closed.
    /// </summary>
    private bool m_bIsInPopUpSequence = false;

    /// <summary>
    /// Call whenever the panel may want to show its pop-ups. An inactive panel, or nothing left to
    /// show, leaves input untouched. The task runs detached on the app cancel token, so this
    /// returns before any pop-up appears.
    /// </summary>
    public void CheckStartPopUpSequence()
    {
        if (!m_targetPanel.IsActive)
        {
            return;
        }

        if (!HasAnyPopUpsToShow)
        {
            return;
        }

        // Input is blocked here, before the first await. This keeps the panel from taking input
        // during the loading-screen wait and the delay.
        m_targetPanel.AllowInput = false;

        DisplayPopUpSequenceTask(GameFrame.appCancelToken).Forget();
    }
    private bool HasAnyPopUpsToShow
    {
        get
        {
            if (m_bHasShownPopUpSequence)
            {
                return false;
            }

            // One element wanting to show is enough to start. The sequence then walks every
            // element, and each one decides in ShowIfNeeded whether it actually appears.
            foreach (UXMenuPopUpSequenceElement ePopUpElement in m_showElementList)
            {
                if (ePopUpElement.ShouldShow)
                {
                    return true;
                }
            }

            return false;
        }
    }
    public bool IsInPopUpSequence
    {
        get { return m_bIsInPopUpSequence; }
    }

    private async UniTaskVoid DisplayPopUpSequenceTask(System.Threading.CancellationToken _cancellationToken)
    {
        m_bIsInPopUpSequence = true;
        // prevent any popups from overlapping with a loading screen
        await UniTask.WaitUntil(() => !CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.IsLoadingScreenActive,
                    cancellationToken: _cancellationToken);
        // The wait is unscaled, so a paused or slowed time scale does not stretch it. With the
        // default of zero seconds there is no extra hold.
        await UniTask.Delay(TimeSpan.FromSeconds(m_fPrePopUpSequenceDelaySecs),
                            ignoreTimeScale: true,
                            cancellationToken: _cancellationToken);

        // Elements run strictly one at a time: the next one is not asked to show until the
        // previous one has reported closed.
        foreach (UXMenuPopUpSequenceElement ePopUpElement in m_showElementList)
        {
            await DisplayIndividualDialogTask(ePopUpElement,
                                              _cancellationToken);
        }
        // Input and selection return only after every element has closed. The done flag is set
        // after that.
        m_targetPanel.AllowInput = true;
        m_targetPanel.SetInitialSelection();
        m_bHasShownPopUpSequence = true;

        m_bIsInPopUpSequence = false;
    }

    private async UniTask DisplayIndividualDialogTask(UXMenuPopUpSequenceElement _ePopUpElement,
                                                      System.Threading.CancellationToken _cancellationToken)
    {
        // Shared by both callbacks: the open callback sets it and the closed callback clears it,
        // and the wait below ends once it is false. If the open callback is never called, it stays
        // false and the wait ends at once.
        bool bIsWaiting = false;
        _ePopUpElement.ShowIfNeeded(_onOpenCallback: () =>
                                    {
                                        bIsWaiting = true;
                                        return;
                                    },
                                    _onClosedCallback: (object selection) =>
                                    {
                                        bIsWaiting = false;
                                        return;
                                    });

        // Checked every frame by UniTask. The closed callback's selection argument is ignored.
        await UniTask.WaitUntil(() => !bIsWaiting, cancellationToken: _cancellationToken);
    }

    /// <summary>
    /// Tutorial-only sequence. All three overloads feed the private constructor, passing null for
    /// any kind of list not given.
    /// </summary>
    public static UXMenuPanelPopUpSequenceManager FactoryCreate(UXSlavePanel _targetPanel,
                                                                List<DataTableTutorialPage.ID> _showTutorialList,
                                                                float _fPrePopUpSequenceDelaySecs = c_fDefaultPrePopUpSequenceDelaySecs)
    {
        return new UXMenuPanelPopUpSequenceManager(_targetPanel, null, _showTutorialList, _fPrePopUpSequenceDelaySecs);
    }

    public static UXMenuPanelPopUpSequenceManager FactoryCreate(UXSlavePanel _targetPanel,
                                                                List<DataTableText.ID> _showSimpleDialogList,
                                                                float _fPrePopUpSequenceDelaySecs = c_fDefaultPrePopUpSequenceDelaySecs)
    {
        return new UXMenuPanelPopUpSequenceManager(_targetPanel, _showSimpleDialogList, null, _fPrePopUpSequenceDelaySecs);
    }

    /// <summary>
    /// Sequence with both kinds. Alerts always come before tutorials, whatever the order of the
    /// arguments.
    /// </summary>
    public static UXMenuPanelPopUpSequenceManager FactoryCreate(UXSlavePanel _targetPanel,
                                                                List<DataTableText.ID> _showSimpleDialogList,
                                                                List<DataTableTutorialPage.ID> _showTutorialList,
                                                                float _fPrePopUpSequenceDelaySecs = c_fDefaultPrePopUpSequenceDelaySecs)
    {
        return new UXMenuPanelPopUpSequenceManager(_targetPanel,
                                                   _showSimpleDialogList,
                                                   _showTutorialList,
                                                   _fPrePopUpSequenceDelaySecs);
    }

    private UXMenuPanelPopUpSequenceManager(UXSlavePanel _targetPanel,
                                            List<DataTableText.ID> _showSimpleDialogList,
                                            List<DataTableTutorialPage.ID> _showTutorialList,
                                            float _fPrePopUpSequenceDelaySecs)
    {
        m_targetPanel = _targetPanel;

        // Capacity is the raw total before duplicates are removed, so it can be larger than the
        // final element count.
        int nNumElements = 0;
        if (_showSimpleDialogList != null)
        {
            nNumElements += _showSimpleDialogList.Count;
        }
        if (_showTutorialList != null)
        {
            nNumElements += _showTutorialList.Count;
        }
        m_showElementList = new List<UXMenuPopUpSequenceElement>(nNumElements);

        // Build list of dialogs in order from type-specific lists
        if (_showSimpleDialogList != null)
        {
            // Distinct keeps the first occurrence of each id, so [A, A, B] gives alerts A then B.
            _showSimpleDialogList = _showSimpleDialogList.Distinct().ToList(); // prune duplicates
            foreach (DataTableText.ID ePopupText in _showSimpleDialogList)
            {
                m_showElementList.Add(new UXMenuPopUpSequenceSimpleDialogElement(ePopupText));
            }
        }
        if (_showTutorialList != null)
        {
            DataTableTutorialPage tutorialPageTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableTutorialPage>();
            // Tutorials have repeats removed, then are sorted by popUpDisplayOrder from the
            // tutorial page table. OrderBy is stable, so ties keep their first-seen order.
            // Example: [T2 (order 5), T1 (order 1), T2] becomes T1, T2, and after alerts A, B the
            // final list is A, B, T1, T2.
            _showTutorialList = _showTutorialList.Distinct().OrderBy(eID => tutorialPageTable.Data(eID).popUpDisplayOrder).ToList(); // prune duplicates and sort by popup display order
            foreach (DataTableTutorialPage.ID eTutID in _showTutorialList)
            {
                m_showElementList.Add(new UXMenuPopUpSequenceTutorialElement(eTutID));
            }
        }

        // Remove duplicate lists after sorting and pruning
        _showSimpleDialogList?.Clear();
        // Both Clear calls act on the copies made by ToList above, because the parameters were
        // reassigned. The caller's own lists are left as they were.
        _showTutorialList?.Clear();

        m_fPrePopUpSequenceDelaySecs = _fPrePopUpSequenceDelaySecs;
    }

    /// <summary>
    /// Releases the element list and the panel reference. Repeated calls are harmless because the
    /// list is null-checked first.
    /// </summary>
    public void Dispose()
    {
        if (m_showElementList != null)
        {
            m_showElementList.Clear();
            m_showElementList = null;
        }
        m_targetPanel = null;
    }
}
