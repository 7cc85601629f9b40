/*
 * Abstract list panel for the chapter home's equipment screens, with one list per battle character
 * across four content types. OnCreate sets the optional left and right titles, runs the subclass
 * setup, builds the row data, and builds a per-character dictionary of voiced statements filtered
 * by the subclass predicate. Showing the panel selects the chapter home's active character and
 * shows the gold pane. Cancel and square inputs store an exit action, request a deferred panel
 * change and close; the change is executed once closing completes. The nested BaseListDatum fills
 * an UXHEquippableListItem row from properties each subclass supplies.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	public abstract class UXHBaseEquipPanel :
		UXJKSMultiContentListPanel<BattleCharacterType, UXListDatum>
	{
		#region Statement

		/// <summary>
		/// Title text IDs set in the inspector; NONE makes OnCreate deactivate the matching title
		/// object.
		/// </summary>
		[SerializeField]
		private DataTableText.ID m_leftTitleTextID = DataTableText.ID.NONE;
		[SerializeField]
		private DataTableText.ID m_rightTitleTextID = DataTableText.ID.NONE;

		/// <summary>
		/// Returns a statement ID chosen by the chapter home from the dictionary built in OnCreate;
		/// the ID can later be passed to PlayActionCompleteStatement.
		/// </summary>
		protected DataTableVoicedStatement.ID SelectActionCompleteStatement()
		{
			return ChapterHomeMaster.SelectRandomVoicedStatementForActiveCharacter(m_voicedStatementDictionary);
		}

		protected void PlayActionCompleteStatement(DataTableVoicedStatement.ID _eStatementID, bool _bPlayAnimation = true)
		{
			// A statement requested after this panel stopped being the master's current panel is
			// dropped.
			if (MasterPanel.CurrentPanel != this)
			{
				return;
			}

			ChapterHomeMaster.RequestVoicedStatement(_eStatementID, false, _bPlayAnimation);
		}

		protected void PlayRandomActionCompleteStatement(bool _bPlayAnimation = true)
		{
			if (MasterPanel.CurrentPanel != this)
			{
				return;
			}

			ChapterHomeMaster.RequestRandomVoicedStatementForActiveCharacter(m_voicedStatementDictionary, true, _bPlayAnimation);
		}

		/// <summary>
		/// Predicate that OnCreate uses to decide which voiced statements enter the per-character
		/// dictionary.
		/// </summary>
		protected abstract bool IsVoicedStatementMatch(ref DataTableVoicedStatement.DataPack _statementDatum);

		#endregion // Statement

		#region Content Type

		/// <summary>
		/// Content types are keyed by BattleCharacterType; AsyncInit selects DefaultContentType,
		/// and DoOnShowStart replaces it with the active character.
		/// </summary>
		protected override int ContentTypeCount { get { return 4; } }
		protected override BattleCharacterType DefaultContentType { get { return BattleCharacterType.Tsumugi; } }
		/// <summary>
		/// The character whose list is currently shown.
		/// </summary>
		protected BattleCharacterType TargetBattleCharacterType { get { return ActiveContentType; } }

		#endregion // Content Type

		#region Confirm

		#region UXJKSCommonListPanel

		/// <summary>
		/// Cancel closes back to the equipment top panel, while the square input (OnSquareInput)
		/// moves on to the character viewer.
		/// </summary>
		protected override Action OnCancelInputAction
		{
			get
			{
				return OnCancelInput;
			}
		}

		private void OnCancelInput()
		{
			CloseAndQueueEndpointAction(eEndpointAction.Back);
		}

		protected override Action OnSquareInputAction
		{
			get
			{
				return OnSquareInput;
			}
		}

		private void OnSquareInput()
		{
			CloseAndQueueEndpointAction(eEndpointAction.ToCharacterViewer);
		}

		protected override void DoOnShowStart()
		{
			base.DoOnShowStart();

			ChapterHome thisMasterPanel = ChapterHomeMaster;

			// The list opens on the character active in the chapter home, not on
			// DefaultContentType.
			DataTableBattleCharacter.ID eActiveID = thisMasterPanel.ActiveCharacterID;
			BattleCharacterType eActiveType = thisMasterPanel.BattleCharacterIDToType(eActiveID);
			SetContentType(eActiveType, true);
			// The opened list's selection is set without a change, so its row (the detail pane's
			// target) is announced here.
			ForceRefreshForSelectedIndex();

			UXHGoldPane goldPane = thisMasterPanel.GoldPane;
			// The pane is shown non-instantly and only when hidden, so a pane that is already
			// visible is left as it is.
			if (!goldPane.IsShowing)
			{
				goldPane.IsShowingInstant = false;
				goldPane.IsShowing = true;
			}
		}

		protected override void DoOnHide()
		{
			base.DoOnHide();

			// The gold pane is hidden for both queued exits; with Nothing queued it stays as it
			// was.
			switch (QueuedAction)
			{
				case eEndpointAction.Back:
				case eEndpointAction.ToCharacterViewer:
					ChapterHomeMaster.GoldPane.IsShowing = false;
					break;
			}
		}

		#endregion // UXJKSCommonListPanel

		/// <summary>
		/// Where the panel goes once its close completes; QueuedAction starts at Nothing (0).
		/// </summary>
		public enum eEndpointAction
		{
			Nothing		  = 0,
			Back		  = 1,
			ToCharacterViewer = 2,
		}
		private eEndpointAction QueuedAction { get; set; } = 0;

		/// <summary>
		/// The action is stored first so DoOnHide and OnCloseCompleted can read it, then the target
		/// panel is requested deferred, then Close starts; the panel change itself runs only in
		/// OnCloseCompleted. Passing Nothing requests no panel change.
		/// </summary>
		private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
		{
			QueuedAction = _eQueuedAction;

			switch (QueuedAction)
			{
				case eEndpointAction.Back:
					ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.EquipmentTop);
					break;

				case eEndpointAction.ToCharacterViewer:
					ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.CharacterViewer);
					break;
			}

			Close();
		}

		/// <summary>
		/// Executes the change requested in CloseAndQueueEndpointAction; a close that completes
		/// with Nothing queued only logs an error and changes no panel.
		/// </summary>
		protected sealed override void OnCloseCompleted()
		{
			base.OnCloseCompleted();

			switch (QueuedAction)
			{
				case eEndpointAction.Back:
				case eEndpointAction.ToCharacterViewer:
					ChapterHomeMaster.RequestExecuteDeferredChangePanel();
					break;

				default:
					Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
					break;
			}
		}

		/// <summary>
		/// Plays the OK sound and turns input off as soon as a row is confirmed; input stays off
		/// until something sets AllowInput again.
		/// </summary>
		protected sealed override void OnItemConfirmedImmediate(int _nIdx)
		{
			UXSEPlayer.Play(UXSEPlayer.eSE.OK);

			AllowInput = false;
		}
		#endregion // Confirm

		#region UXJKSCommonListPanel

		/// <summary>
		/// Looks up the confirmed index's row datum and hands it to the subclass.
		/// </summary>
		protected sealed override void OnItemConfirmed(int _nIdx)
		{
			DoOnItemConfirmed(GetRowDatum(_nIdx));
		}

		protected abstract void DoOnItemConfirmed(UXListDatum _listDatum);

		#endregion // UXJKSCommonListPanel

		#region UGUIWidget

		/// <summary>
		/// Reference cast: a master panel that is not a ChapterHome throws InvalidCastException
		/// here.
		/// </summary>
		protected ChapterHome ChapterHomeMaster { get { return (ChapterHome)MasterPanel; } }

		[SerializeField]
		private UXDataTableText m_leftTitle = null;
		[SerializeField]
		private UXDataTableText m_rightTitle = null;
		private App.Core.GameManager m_gameManager = null;
		protected App.Core.GameManager GameManager { get { return m_gameManager; } }

		/// <summary>
		/// Battle character ID to the IDs of statements that pass IsVoicedStatementMatch; built in
		/// OnCreate and cleared through ChapterHome in DoDispose.
		/// </summary>
		private Dictionary<DataTableBattleCharacter.ID, List<DataTableVoicedStatement.ID>> m_voicedStatementDictionary = null;

		protected override void OnCreate()
		{
			base.OnCreate();

			// Read by BaseListDatum.IsPriceAffordable to compare prices with the player's money.
			m_gameManager = Rensaren.GameFrame.CartridgeBase<App.Core.GameManager>.Instance;

			// Each title widget is created before its visibility is decided; with NONE it is
			// deactivated and given no text ID.
			m_leftTitle.Create();
			bool bIsLeftTitleAvailable = DataTableText.ID.NONE != m_leftTitleTextID;
			m_leftTitle.gameObject.SetActive(bIsLeftTitleAvailable);
			if (bIsLeftTitleAvailable) { m_leftTitle.DataTableTextID = m_leftTitleTextID; }
			m_rightTitle.Create();
			bool bIsRightTitleAvailable = DataTableText.ID.NONE != m_rightTitleTextID;
			m_rightTitle.gameObject.SetActive(bIsRightTitleAvailable);
			if (bIsRightTitleAvailable) { m_rightTitle.DataTableTextID = m_rightTitleTextID; }

			// The subclass hook runs before BuildContentTypeRowData, so state it prepares is in
			// place when the rows are built.
			DoCreateEquipPanel();

			BuildContentTypeRowData();

			// The lambda's parameter is a by-value copy, so IsVoicedStatementMatch gets a ref to
			// that copy and its changes do not reach the caller's datum.
			m_voicedStatementDictionary = ChapterHomeMaster.CreateBattleCharacterStatementDict(
				statementDatum => IsVoicedStatementMatch(ref statementDatum));
		}

		protected abstract void DoCreateEquipPanel();

		/// <summary>
		/// Empty hook that AsyncInit awaits once the weapon detail pane is attached; overrides add
		/// loading that must finish before the default list is selected.
		/// </summary>
		protected virtual async UniTask DoAdditionalAsyncInit(System.Threading.CancellationToken _cancellationToken) { }

		protected override Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc
		{
			get
			{
				return AsyncInit;
			}
		}

		/// <summary>
		/// Polls once per Update until the chapter home reports the weapon detail pane attached,
		/// then awaits the subclass hook, then selects DefaultContentType.
		/// </summary>
		private async UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
		{
			await UniTask.WaitUntil(() => ChapterHomeMaster.IsWeaponDetailPaneAttached,
				PlayerLoopTiming.Update);

			await DoAdditionalAsyncInit(_cancellationToken);

			SetContentType(DefaultContentType, true);
		}

		/// <summary>
		/// Releases in reverse of OnCreate's order: the statement dictionary, the right title, then
		/// the left title, and finally the base.
		/// </summary>
		protected override void DoDispose()
		{
			if (null != m_voicedStatementDictionary)
			{
				ChapterHome.ClearBattleCharacterStatementDict(m_voicedStatementDictionary);
				m_voicedStatementDictionary = null;
			}

			if (null != m_rightTitle)
			{
				m_rightTitle.Dispose();
				m_rightTitle = null;
			}

			if (null != m_leftTitle)
			{
				m_leftTitle.Dispose();
				m_leftTitle = null;
			}

			m_gameManager = null;

			base.DoDispose();
		}

		#endregion // UGUIWidget

		#region List Datum

		/// <summary>
		/// Base row datum for the subclasses' lists: it keeps its owning panel and fills an
		/// UXHEquippableListItem from the abstract properties below.
		/// </summary>
		public abstract class BaseListDatum<TMaster> :
			UXListDatum
			where TMaster : UXHBaseEquipPanel
		{
			#region Master

			private TMaster m_master;
			protected TMaster Master { get { return m_master; } }

			#endregion // Master

			public BaseListDatum(int _nIndex, TMaster _master) : base(_nIndex)
			{
				m_master = _master;
			}

			public sealed override void Apply(UXListItem _target)
			{
				// A row bound to any other item type is left untouched.
				UXHEquippableListItem target = _target as UXHEquippableListItem;
				if (null == target)
				{
					return;
				}

				target.Index = DynamicIndex;

				target.SetNameText(NameTextID.GetLocalizedText());
				bool bIsLocked = IsLocked;
				target.IsLocked = bIsLocked;
				// The category sprite is fetched only for unlocked rows; a locked row keeps its
				// old sprite, which the item hides while locked.
				if (!bIsLocked)
				{
					target.CategoryIconSprite = Master.ChapterHomeMaster.EquipmentTopPanel.EquippableItemCategorySpriteManager.GetAsset(EquipableItemCategory);
				}
				// The marker shows only when the subclass wants equipped state shown and the item
				// is equipped.
				target.IsEquippedMarkerActive = ShowEquippedState && IsEquipped;

				bool bShowPrice = ShowPrice;
				target.IsPriceActive = bShowPrice;
				// Affordability and price text are updated only while the price is visible.
				if (bShowPrice)
				{
					target.IsPriceAffordable = IsPriceAffordable;
					target.SetPrice(PriceValue);
				}

				bool bShowUnusable = ShowUnusableExplanation;
				target.IsUnusableExplanationActive = bShowUnusable;
				if (bShowUnusable)
				{
					target.UnusableExplanationTextID = UnusableExplanationTextID;
				}
			}

			/// <summary>
			/// Affordable when the price is at most the current money: a price of 300 with 300
			/// money is affordable, 301 is not.
			/// </summary>
			public bool IsPriceAffordable
			{
				get
				{
					return PriceValue <= Master.GameManager.Money;
				}
			}

			public abstract DataTableText.ID NameTextID { get; }
			protected abstract DataTableEquipableItemCategory.ID EquipableItemCategory { get; }
			protected abstract bool ShowEquippedState { get; }
			protected abstract bool IsEquipped { get; }
			protected abstract bool IsLocked { get; }
			protected abstract bool ShowPrice { get; }
			protected abstract int PriceValue { get; }
			protected abstract bool ShowUnusableExplanation { get; }
			protected abstract DataTableText.ID UnusableExplanationTextID { get; }

			/// <summary>
			/// Drops the master reference before the base dispose runs.
			/// </summary>
			protected override void DoDispose()
			{
				m_master = null;

				base.DoDispose();
			}
		}

		#endregion // List Datum
	}
}
