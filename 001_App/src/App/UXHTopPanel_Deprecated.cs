/*
 * Chapter home top panel with four buttons that each get a placeholder submit value, a battle
 * character ring that slides between characters, and a cancel input that leaves the chapter.
 * Cancel stores RegressChapter and closes the panel. OnCloseCompleted then asks the chapter home
 * to regress, or opens mission select for AdvanceChapter. The ring master built in OnCreate turns
 * itself off while a character slide runs and is turned back on by the slide's completion
 * callback.
 */
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace App
{
    public class UXHTopPanel_Deprecated : UXMutableButtonGroupPanel
    {
        /// <summary>
        /// Indices into the button array; Count is the value ExpectedButtonCount reports.
        /// </summary>
        public static class MainButtonIndex
        {
            public const int Mission = 0;
            public const int Equipment = 1;
            public const int Shop = 2;
            public const int Options = 3;

            public const int Count = 4;
            public const int Undefined = -1;
        }

        public enum eEndpointAction
        {
            Nothing = 0,
            AdvanceChapter,
            RegressChapter,
        }

        /// <summary>
        /// Single layout, applied on every show and exposed through CharacterLayoutMode.
        /// </summary>
        private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Single;

        /// <summary>
        /// Serialized, but replaced by a new instance in OnCreate.
        /// </summary>
        [InspectorReadOnly]
        [SerializeField]
        private UXHBattleCharacterRingMaster m_battleCharacterRingMaster;

        private ChapterHome ChapterHomeMaster => (ChapterHome)MasterPanel;

        public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode => c_eCharacterLayoutMode;

        protected override int ExpectedButtonCount => MainButtonIndex.Count;

        /// <summary>
        /// Every button gets its own endpoint value that calls OnUnimplementedDummy on submit.
        /// </summary>
        protected override void CreateTopStructure()
        {
            UXMutableButton[] mutableButtonArray = m_mutableButtonArray;
            foreach (UXMutableButton mutableButton in mutableButtonArray) {
                mutableButton.MutableValue = CreateUnimplementedDummyIMutable();
            }
        }

        private IUXMutableValue CreateUnimplementedDummyIMutable()
        {
            UXMutableValue mutableDummy = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableDummy.onSubmit.AddListener(OnUnimplementedDummy);

            return mutableDummy;
        }

        private eEndpointAction QueuedAction { get; set; }

        /// <summary>
        /// Cancel is blocked when the base blocks it or the chapter home cannot regress, so
        /// OnCancelInput only runs when regression is allowed.
        /// </summary>
        protected override bool BlockOnCancelAdditional
        {
            get {
                if (base.BlockOnCancelAdditional) {
                    return true;
                }
                return !ChapterHomeMaster.CanRegressChapter;
            }
        }

        protected override Action OnCancelInputAction => OnCancelInput;

        private void OnCancelInput()
        {
            CloseAndQueueEndpointAction(eEndpointAction.RegressChapter);
        }

        protected override void DoOnShowStart()
        {
            base.DoOnShowStart();

            ChapterHomeMaster.RequestChangeCharacterLayoutMode(ChapterHomeCharacterController.CharacterLayoutMode.Single);
        }

        /// <summary>
        /// No panel change is registered here; OnCloseCompleted decides what follows from the
        /// stored action.
        /// </summary>
        private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
        {
            QueuedAction = _eQueuedAction;

            Close();
        }

        protected override void OnCloseCompleted()
        {
            base.OnCloseCompleted();

            // AdvanceChapter switches immediately with RequestChangeActivePanel rather than
            // through a deferred change; Nothing only logs an error.
            switch (QueuedAction) {
                case eEndpointAction.AdvanceChapter:
                    ChapterHomeMaster.RequestChangeActivePanel(ChapterHome.SubPanel.MissionSelect);
                    break;
                case eEndpointAction.RegressChapter:
                    ChapterHomeMaster.RequestRegressChapter();
                    break;
                default:
                    Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
                    break;
            }
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // When a character is selected, the ring is turned off so no second slide can start.
            // The slide direction follows whether the last reselection advanced, and the
            // completion callback turns the ring back on.
            m_battleCharacterRingMaster = new UXHBattleCharacterRingMaster(this, ChapterHomeMaster, UXRingInputController.CycleMethod.ShoulderPads, (DataTableBattleCharacter.ID _eID) => {
                UXRingMaster<UXBattleCharacterRingTargetDatum> ringMaster = m_battleCharacterRingMaster.TargetRingMaster;
                ringMaster.IsEnabled = false;
                ChapterHomeMaster.StartCharacterSlideChange(_eID, ringMaster.LastReselectionWasAdvance, () => {
                    ringMaster.IsEnabled = true;
                });
            });
        }

        protected override void DoDispose()
        {
            // The ring master is disposed after the base class has finished disposing.
            base.DoDispose();

            if (m_battleCharacterRingMaster != null) {
                m_battleCharacterRingMaster.Dispose();
                m_battleCharacterRingMaster = null;
            }
        }

        protected override bool CanQuicksortButtonHierarchy => true;

        private bool IsAltAction {
            get {
                if (!GameFrame.IsAllReady()) {
                    return false;
                }

                GFCInput cartridgeInput = CartridgeBase<GFCInput>.Instance;
                return cartridgeInput.Button(GFCInput.ButtonType.PadDown);
            }
        }
    }
}
