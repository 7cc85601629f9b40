/*
 * Runs an options screen whose rows edit saved settings in three groups: general game settings,
 * gamepad controls and keyboard key bindings. OnCreate builds one row datum per EditElement, each
 * reading and writing save data through delegates, then groups the elements into per-content-type
 * lists for the base list panel. Changing the content type updates the title, help bar, scrollbar
 * and gamepad detail pane, while the form type moves the layout and shows or hides the tab field.
 * Confirming a keyboard row starts an interactive rebind that holds input until it ends and marks
 * key data dirty for handling after close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using App.UI;

/// <summary>
/// Subclasses use three abstract flags to decide whether the force feedback and BGM rows appear and
/// whether the help bar is refreshed on each content change. They can also override the BGM-changed
/// hooks and the hook that runs after closing with dirty key data.
/// </summary>
public abstract class UXBaseOptionsListPanel :
	UXJKSEditElementMultiContentListPanel<UXBaseOptionsListPanel.ContentType, UXBaseOptionsListPanel.EditElement>
{
	/// <summary>
	/// Panel layout. NonTabbed hides the internal tab field. Tabbed shows it and moves the scroll
	/// view, scrollbar and detail pane down to make room for it. Count is a sentinel and is not a
	/// layout.
	/// </summary>
	private enum FormType
	{
		NonTabbed = 0,
		Tabbed,

		Count
	}

	private const FormType c_eDefaultFormType = FormType.NonTabbed;

	/// <summary>
	/// Key sprite types that the key sprite table flags as disallowAsRebindTarget. OnCreate fills
	/// this list, and each keyboard row reads it to exclude those keys from interactive rebinding.
	/// It is null before OnCreate and again after DoDispose.
	/// </summary>
	private List<DataTableKeySpriteType.ID> m_assignTargetIllegalKeySpriteTypeList = null;
	public List<DataTableKeySpriteType.ID> AssignTargetIllegalKeySpriteTypeList => m_assignTargetIllegalKeySpriteTypeList;

	#region RectTransform Settings

	private FormType m_eActiveFormType = FormType.NonTabbed;
	private int FormTypeCount => (int) FormType.Count;
	/// <summary>
	/// The setter reapplies the whole layout at once. Assign it only after OnCreate has captured
	/// the default positions, or the 1.0 fallback tops would be applied.
	/// </summary>
	private FormType ActiveFormType
	{
		get => m_eActiveFormType;
		set
		{
			m_eActiveFormType = value;
			ReflectActiveFormType();
		}
	}

	/// <summary>
	/// Fallback top used until OnCreate reads the real values. ReflectActiveFormType also uses it
	/// for every layout value when the form type is unknown.
	/// </summary>
	private const float c_fMinRectTransformTop = 1.0f;

	/// <summary>
	/// The non-tabbed tops are read from the RectTransforms in OnCreate, so the prefab's own layout
	/// is the non-tabbed one. The serialized tabbed values replace those tops while tabs are shown.
	/// </summary>
	private float m_fDefaultScrollViewRectTransformTop = c_fMinRectTransformTop;
	[SerializeField]
	private float m_tabbedScrollViewRectTransformTop = 116.0f;

	[SerializeField]
	private RectTransform m_scrollViewRectTransform = null;

	private float m_fDefaultVerticalScrollbarRectTransformTop = c_fMinRectTransformTop;
	[SerializeField]
	private float m_tabbedVerticalScrollbarRectTransformTop = 116.0f;

	[SerializeField]
	private RectTransform m_verticalScrollbarRectTransform = null;
	private GameObject m_verticalScrollbarGameObject = null;

	/// <summary>
	/// The default Y is the detail pane's position when the panel is created. The serialized tabbed
	/// Y is used instead while the tab field is visible.
	/// </summary>
	private float m_fDefaultGamePadDetailPaneLocalPositionY = 0.0f;
	[SerializeField]
	private float m_tabbedGamePadDetailPaneLocalPositionY = 188.0f;

	/// <summary>
	/// Chooses all four layout values in one switch and applies them together, so the tab field,
	/// scroll view, scrollbar and detail pane always match the same form. An unknown form type logs
	/// an error, hides the tab field and uses the 1.0 fallback for every value, including the
	/// pane's Y.
	/// </summary>
	private void ReflectActiveFormType()
	{
		bool internalTabFieldActive;
		float scrollViewRectTransformTop;
		float verticalScrollbarRectTransformTop;
		float gamePadDetailPaneLocalPositionY;
		switch (m_eActiveFormType)
		{
			case FormType.NonTabbed:
				internalTabFieldActive = false;
				scrollViewRectTransformTop = m_fDefaultScrollViewRectTransformTop;
				verticalScrollbarRectTransformTop = m_fDefaultVerticalScrollbarRectTransformTop;
				gamePadDetailPaneLocalPositionY = m_fDefaultGamePadDetailPaneLocalPositionY;
				break;
			case FormType.Tabbed:
				internalTabFieldActive = true;
				scrollViewRectTransformTop = m_tabbedScrollViewRectTransformTop;
				verticalScrollbarRectTransformTop = m_tabbedVerticalScrollbarRectTransformTop;
				gamePadDetailPaneLocalPositionY = m_tabbedGamePadDetailPaneLocalPositionY;
				break;
			default:
				Debug.LogError($"Unsupported {nameof(m_eActiveFormType)}: {m_eActiveFormType}!");
				internalTabFieldActive = false;
				scrollViewRectTransformTop = verticalScrollbarRectTransformTop = gamePadDetailPaneLocalPositionY
					= c_fMinRectTransformTop;
				break;
		}

		InternalTabField.IsActive = internalTabFieldActive;

		// With the serialized defaults, Tabbed gives both the scroll view and the scrollbar a top
		// of 116 and the detail pane a Y of 188. NonTabbed restores the values captured in
		// OnCreate.
		m_scrollViewRectTransform.SetTop(scrollViewRectTransformTop);
		m_verticalScrollbarRectTransform.SetTop(verticalScrollbarRectTransformTop);

		m_gamePadDetailPane.LocalPositionY = gamePadDetailPaneLocalPositionY;
	}

	/// <summary>
	/// Reads and toggles the scrollbar's GameObject, which OnCreate caches. Touching this property
	/// before OnCreate would dereference null.
	/// </summary>
	private bool IsScrollbarActive
	{
		get => m_verticalScrollbarGameObject.activeSelf;
		set => m_verticalScrollbarGameObject.SetActive(value);
	}

	#endregion // RectTransform Settings

	#region EditElement

	/// <summary>
	/// Count is the last member, so its integer equals the number of real EditElement values. It
	/// serves only as the starting capacity of the element lists in OnCreate.
	/// </summary>
	private const int EditElementCount = (int) EditElement.Count;

	/// <summary>
	/// Maps each EditElement to the datum that renders and edits its row. OnCreate fills it, the
	/// base panel reads it through EditElementData, and DoDispose sets it back to null.
	/// </summary>
	private Dictionary<EditElement, EditElementDatum> m_editElementData = null;
	protected override Dictionary<EditElement, EditElementDatum> EditElementData => m_editElementData;

	/// <summary>
	/// Horizontal offset for the name text, passed by most rows. The controller preset row passes 0
	/// and the keyboard rows pass 0.0 instead.
	/// </summary>
	private const float c_fMaximizeSpaceUsageNameTextXOffset = -20.0f;

	/// <summary>
	/// Lets any row be reset to its default without knowing its concrete type.
	/// RequestReflectSystemVolume tells whether a change must also make the sound player re-apply
	/// system volume.
	/// </summary>
	private interface ISetToDefaultElementDatum
	{
		void SetToDefault();
		bool RequestReflectSystemVolume { get; }
	}

	/// <summary>
	/// Slider row bound to a saved float through a getter and a setter. Values pass through
	/// RangeScaleDown on read and RangeScaleUp on write, so the slider works in its own range while
	/// the save keeps its own form.
	/// </summary>
	private abstract class BaseSavedFloatSliderElementDatum :
		SliderElementDatum, ISetToDefaultElementDatum
	{
		private Func<float> m_getFunc = null;
		private Action<float> m_setAction = null;
		private bool m_bRequestReflectSystemVolume;

		//---------------------------------------------------------------------

		public override float BackupValue
		{
			// Calls the getter on each access instead of caching, so a change made elsewhere to
			// the save data shows here without any syncing.
			get => RangeScaleDown(m_getFunc());
			protected set
			{
				// Writes through the setter first, then asks the sound player to re-apply system
				// volume if the row was built with that flag. The three volume sliders pass true,
				// so the new level takes effect as the slider moves.
				m_setAction(RangeScaleUp(value));

				if (RequestReflectSystemVolume)
				{
					CartridgeBase<SoundPlayerGF>.Instance.RequestReflectSystemVolume();
				}
			}
		}

		/// <summary>
		/// Always reports initialized, because the value is read live from the getter and never
		/// held in a stored copy that would need loading.
		/// </summary>
		public override bool IsInit => true;

		//---------------------------------------------------------------------

		public void SetToDefault()
		{
			// Goes through the BackupValue setter, so a reset saves the default and, for volume
			// rows, also re-applies system volume.
			BackupValue = DefaultValue;
		}

		public bool RequestReflectSystemVolume => m_bRequestReflectSystemVolume;

		//---------------------------------------------------------------------

		public BaseSavedFloatSliderElementDatum(
			DataTableText.ID _eTextID,
			float _fRangeMin,
			float _fRangeMax,
			int _nStepCount,
			float _fDefaultValue,
			Func<float> _getFunc,
			Action<float> _setAction,
			string _sValueFormat,
			bool _bRequestReflectSystemVolume = false)
			: base(_eTextID, _fRangeMin, _fRangeMax, _nStepCount, _fDefaultValue, 1.0f, _sValueFormat,
				c_fMaximizeSpaceUsageNameTextXOffset)
		{
			// The delegates are stored before the raw-value callback is installed, so any callback
			// that fires already has a getter and setter to use.
			m_getFunc = _getFunc;
			m_setAction = _setAction;
			m_bRequestReflectSystemVolume = _bRequestReflectSystemVolume;

			// Each raw slider change is saved at once through BackupValue. There is no separate
			// confirm step for sliders.
			SliderOnRawValueChangedAction = (fRawValue) =>
			{
				BackupValue = fRawValue;
			};
		}

		/// <summary>
		/// Drops both delegates so this row no longer references the save data or the closures
		/// around it. Disposal then continues in the base.
		/// </summary>
		protected override void DoDispose()
		{
			m_setAction = null;
			m_getFunc = null;
			base.DoDispose();
		}
	}

	/// <summary>
	/// Fixes the step count at 10 and formats the shown value with {0:0}, which prints it with no
	/// decimal places.
	/// </summary>
	private class SavedFloatSliderElementDatum : BaseSavedFloatSliderElementDatum
	{
		private const int c_nStepCount = 10;
		private const string c_sValueFormat = "{0:0}";

		public SavedFloatSliderElementDatum(
			DataTableText.ID _eTextID,
			float _fRangeMin,
			float _fRangeMax,
			float _fDefaultValue,
			Func<float> _getFunc,
			Action<float> _setAction,
			bool _bRequestReflectSystemVolume = false)
			: base(_eTextID, _fRangeMin, _fRangeMax, c_nStepCount, _fDefaultValue, _getFunc, _setAction, c_sValueFormat,
				_bRequestReflectSystemVolume)
		{
		}
	}

	/// <summary>
	/// Adds no behaviour to its parent and passes every argument straight through. Only its type
	/// differs, so it can be picked out by type.
	/// </summary>
	private sealed class MouseSensitivitySliderElementDatum : SavedFloatSliderElementDatum
	{
		public MouseSensitivitySliderElementDatum(
			DataTableText.ID _eTextID,
			float _fRangeMin,
			float _fRangeMax,
			float _fDefaultValue,
			Func<float> _getFunc,
			Action<float> _setAction,
			bool _bRequestReflectSystemVolume = false)
			: base(_eTextID, _fRangeMin, _fRangeMax, _fDefaultValue, _getFunc, _setAction, _bRequestReflectSystemVolume)
		{
		}
	}

	/// <summary>
	/// Selector row over an enum T. The current value comes from the getter, and each selection
	/// goes straight to the selected action, which saves it. The constructor builds the option list
	/// from every enum value, filters and sorts it when asked to, then hands it to Init.
	/// </summary>
	private abstract class SavedSelectorElementDatum<T> :
		SelectorElementDatum<T>, ISetToDefaultElementDatum
			where T : Enum
	{
		private T m_eDefaultValue = default;
		protected Func<SelectorElementDatum<T>, T> m_getFunc = null;

		//---------------------------------------------------------------------

		public override int BackupValueIndex
		{
			// Uses the enum's integer as the list index. This only holds when the options are the
			// whole enum in declaration order starting at 0. The BGM row remaps its getter result,
			// and the background row overrides this property.
			get => (int) (object) m_getFunc(this);
			// Setting an index takes the option at that position and passes it to the selected
			// action, which saves it.
			set => SelectorOnSelectedAction(IndexToSelectorContentValue(value));
		}

		private T DefaultValue => m_eDefaultValue;

		//---------------------------------------------------------------------

		public void SetToDefault()
		{
			// Uses the default value's integer as an index, so it relies on the same
			// declaration-order rule as the getter.
			BackupValueIndex = (int) (object) DefaultValue;
		}

		public bool RequestReflectSystemVolume => m_bRequestReflectSystemVolume;
		private bool m_bRequestReflectSystemVolume;

		//---------------------------------------------------------------------

		public SavedSelectorElementDatum(
			DataTableText.ID _eTextID,
			T _eDefaultValue,
			Func<T, string> _displayFunc,
			Func<SelectorElementDatum<T>, T> _getFunc,
			Action<T> _onSelectedAction,
			float _fMaximizeSpaceUsageXOffset,
			Func<T, bool> _passFilterValueFunc = null,
			Comparison<T> _sortComparison = null,
			bool _bRequestReflectSystemVolume = false)
			: base(_eTextID, _fMaximizeSpaceUsageXOffset)
		{
			m_eDefaultValue = _eDefaultValue;
			m_getFunc = _getFunc;
			m_bRequestReflectSystemVolume = _bRequestReflectSystemVolume;

			// Starts from every value of T, including any sentinel value. Only the filter, when
			// one is given, removes values from this list.
			T[] allValues = EnumUtils.GetValues<T>();
			List<T> allowedValues;
			if (null == _passFilterValueFunc)
			{
				allowedValues = allValues.ToList();
			}
			else
			{
				allowedValues = new List<T>(allValues.Length);
				foreach (var eValue in allValues)
				{
					if (_passFilterValueFunc(eValue))
					{
						allowedValues.Add(eValue);
					}
				}
			}

			// Sorting runs after filtering, so the comparison only sees allowed values. The
			// resulting order is the order the selector shows.
			if (null != _sortComparison)
			{
				allowedValues.Sort(_sortComparison);
			}

			// Init comes last, once the option list is final, together with the label function and
			// the selected action.
			Init(allowedValues, _displayFunc, _onSelectedAction);
		}

		/// <summary>
		/// Drops the getter and leaves the rest of disposal to the base.
		/// </summary>
		protected override void DoDispose()
		{
			m_getFunc = null;
			base.DoDispose();
		}
	}

	/// <summary>
	/// On/Off selector whose labels come from the localized On and Off texts. Any value other than
	/// On is labelled Off.
	/// </summary>
	private sealed class OnOffSavedSelectorElementDatum : SavedSelectorElementDatum<OptionsData.OnOff>
	{
		public OnOffSavedSelectorElementDatum(
			DataTableText.ID _eTextID,
			OptionsData.OnOff _eDefaultValue,
			Func<SelectorElementDatum<OptionsData.OnOff>, OptionsData.OnOff> _getFunc,
			Action<OptionsData.OnOff> _onSelectedAction)
			: base(_eTextID, _eDefaultValue,
				(eOnOff) => DataTableExtensions.GetLocalizedText(eOnOff == OptionsData.OnOff.On
					? DataTableText.ID.Options_Selection_On
					: DataTableText.ID.Options_Selection_Off), _getFunc, _onSelectedAction,
				c_fMaximizeSpaceUsageNameTextXOffset)
		{
		}
	}

	/// <summary>
	/// Normal/Reversed selector. An unrecognised value is labelled Normal.
	/// </summary>
	private sealed class SelectDirectionSavedSelectorElementDatum : SavedSelectorElementDatum<OptionsData.SelectDirection>
	{
		public SelectDirectionSavedSelectorElementDatum(
			DataTableText.ID _eTextID,
			OptionsData.SelectDirection _eDefaultValue,
			Func<SelectorElementDatum<OptionsData.SelectDirection>, OptionsData.SelectDirection> _getFunc,
			Action<OptionsData.SelectDirection> _onSelectedAction)
			: base(_eTextID, _eDefaultValue,
				(eSelectDirection) => DataTableExtensions.GetLocalizedText(eSelectDirection
				switch
				{
						OptionsData.SelectDirection.Normal => DataTableText.ID.Options_Selection_Normal,
						OptionsData.SelectDirection.Reversed => DataTableText.ID.Options_Selection_Reversed,
						_ => DataTableText.ID.Options_Selection_Normal
				}),
				_getFunc, _onSelectedAction,
				c_fMaximizeSpaceUsageNameTextXOffset)
		{
		}
	}

	/// <summary>
	/// Per-buddy cut-in selector that defaults to FixedMaxLevel. An unrecognised value is labelled
	/// FixedMaxLevel.
	/// </summary>
	private sealed class BattleCutInToPlayForBuddySavedSelectorElementDatum :
		SavedSelectorElementDatum<OptionsData.BattleCutInToPlayForBuddy>
	{
		public BattleCutInToPlayForBuddySavedSelectorElementDatum(
			DataTableText.ID _eTextID,
			Func<SelectorElementDatum<OptionsData.BattleCutInToPlayForBuddy>, OptionsData.BattleCutInToPlayForBuddy> _getFunc,
			Action<OptionsData.BattleCutInToPlayForBuddy> _onSelectedAction)
			: base(_eTextID, OptionsData.BattleCutInToPlayForBuddy.FixedMaxLevel,
				(eBattleCutInToPlayForBuddy) => DataTableExtensions.GetLocalizedText(eBattleCutInToPlayForBuddy
				switch
				{
						OptionsData.BattleCutInToPlayForBuddy.FixedMaxLevel => DataTableText.ID.Options_Selection_FixedMaxLevel,
						OptionsData.BattleCutInToPlayForBuddy.Random => DataTableText.ID.Options_Selection_Random,
						_ => DataTableText.ID.Options_Selection_FixedMaxLevel
				}),
				_getFunc, _onSelectedAction,
				c_fMaximizeSpaceUsageNameTextXOffset)
		{
		}
	}

	/// <summary>
	/// BGM override selector. The filter keeps only options whose DLC entitlement the platform
	/// manager reports as held, so the list can skip values. For that reason the getter maps the
	/// saved value to its position in the list instead of using it as an index.
	/// </summary>
	private sealed class OverrideBGMSelectorElementDatum : SavedSelectorElementDatum<OptionsData.BGMOverrideIndex>
	{
		public OverrideBGMSelectorElementDatum(
			DataTableText.ID _eTextID,
			Action<OptionsData.BGMOverrideIndex> _onSelectedAction,
			Func<OptionsData.BGMOverrideIndex> _getIndexFunc)
			: base(_eTextID, OptionsData.BGMOverrideIndex.NONE,
				(eBGMOverrideIndex) => DataTableExtensions.GetLocalizedText(
					DataTableExtensions.GetNameTextID(eBGMOverrideIndex)),
				(eSelectorEditElementDatum) =>
				{
					// This is dirty but since we stuff NONE (-1) into the list, 
					// we can't just assume getFunc will return us a good index.
					// So we have to map it. It's lame.
					int nOverrideAsInt = (int) _getIndexFunc();
					// Finds the saved value among the shown options. For example, if the options
					// hold -1, 0 and 2 and the saved value is 2, the position is 2.
					int nIndex = eSelectorEditElementDatum.SelectorContentList.IndexOf(nOverrideAsInt);
					if (-1 == nIndex)
					{
						Debug.LogWarning(
							$"OverrideIndex: {_getIndexFunc()} not found, falling back to using {nameof(nOverrideAsInt)} {nOverrideAsInt} directly as index!");
						// When the saved value is not among the options, the code logs a warning
						// and uses the raw value itself as the index.
						nIndex = nOverrideAsInt;
					}

					// The position is cast to the enum only so that the base getter can cast it
					// straight back to an int index.
					return (OptionsData.BGMOverrideIndex) nIndex;
				}, _onSelectedAction, c_fMaximizeSpaceUsageNameTextXOffset,
				eBGMOverrideIndex =>
				{
					// An option passes only if the platform manager reports the DLC entitlement
					// mapped to that BGM.
					var eDLCID = DataTableExtensions.GetDLCEntitlementID(eBGMOverrideIndex);
					return CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.HasDLCEntitlement(eDLCID);
				})
		{
		}
	}

	/// <summary>
	/// Camp background selector over camp map IDs. A static allowed list is built on first use from
	/// save progress and the data tables. It serves both as the option filter and as the list used
	/// to turn the saved ID into an index.
	/// </summary>
	private sealed class OverrideBackgroundSelectorElementDatum :
		SavedSelectorElementDatum<DataTableCampMap.ID>
	{
		/// <summary>
		/// Shared by all instances. It is null until InitStatic runs and is reset to null when any
		/// instance is disposed, so the next use rebuilds it from current progress.
		/// </summary>
		private static List<DataTableCampMap.ID> s_allowedCampMapIDList = null;

		public OverrideBackgroundSelectorElementDatum(
			DataTableText.ID _eTextID)
			: base(_eTextID, CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.CampBackgroundOverrideID,
				(eCampMapID) =>
				{
					DataTableText.ID nameTextID = DataTableCampMap.ID.NONE == eCampMapID
						? DataTableText.ID.Options_CampBackground_Default
						: eCampMapID.GetNameTextID();
					return DataTableExtensions.GetLocalizedText(nameTextID);
				},
				(_) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.CampBackgroundOverrideID,
				(eSelection) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.CampBackgroundOverrideID = eSelection,
				c_fMaximizeSpaceUsageNameTextXOffset,
				(eCampMapID) =>
				{
					// The base constructor calls this filter before this constructor's body runs,
					// so the filter builds the list itself first.
					InitStatic();
					return s_allowedCampMapIDList.Contains(eCampMapID);
				},
				ListComparison)
		{
			// When the filter has already built the list, this call returns at once.
			InitStatic();
		}

		/// <summary>
		/// Builds the allowed list in this order: NONE for the Default option, then maps flagged as
		/// always selectable, then the camp map of each non-debug mission the player may access.
		/// Duplicates are skipped and the list is sorted at the end. A mission counts if the main
		/// campaign is cleared or the mission is opened on its initial difficulty.
		/// </summary>
		private static void InitStatic()
		{
			if (null != s_allowedCampMapIDList)
			{
				return;
			}

			MissionProgress missionProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;
			var dataTable = DataTableExtensions.GetDataTable();
			var missionTable = dataTable.GetTable<DataTableMission>();
			var campMapTable = dataTable.GetTable<DataTableCampMap>();
			var campMapIDValues = EnumUtils.GetValues<DataTableCampMap.ID>();
			s_allowedCampMapIDList = new List<DataTableCampMap.ID>(campMapIDValues.Length);

			// Always allow the Default option.
			s_allowedCampMapIDList.Add(DataTableCampMap.ID.NONE);

			foreach (var eCampMapID in campMapIDValues)
			{
				// The Contains check keeps NONE from being added twice if its own table row is
				// flagged as always selectable.
				if (campMapTable.Data(eCampMapID).isAlwaysSelectable && !s_allowedCampMapIDList.Contains(eCampMapID))
				{
					s_allowedCampMapIDList.Add(eCampMapID);
				}
			}

			bool bMainCampaignCleared = missionProgress.CalcIsMainCampaignCleared();

			foreach (var missionID in EnumUtils.GetValues<DataTableMission.ID>())
			{
				if (DataTableMission.ID.NONE == missionID)
				{
					continue;
				}

				var missionDatum = missionTable.Data(missionID);
				if (missionDatum.debugMission)
				{
					continue;
				}

				if (!bMainCampaignCleared && !missionProgress.IsOpenedMissionOnInitialDifficulty(missionID))
				{
					continue;
				}

				// The mission's camp map field is cast to an ID. Missions whose map is NONE add
				// nothing.
				var eCampMapID = (DataTableCampMap.ID) missionDatum.campMapID;
				if (DataTableCampMap.ID.NONE != eCampMapID && !s_allowedCampMapIDList.Contains(eCampMapID))
				{
					s_allowedCampMapIDList.Add(eCampMapID);
				}
			}

			// Uses the same comparison the base constructor uses on its option list, so indexes in
			// this list match positions in the selector.
			s_allowedCampMapIDList.Sort(ListComparison);
		}

		/// <summary>
		/// Puts NONE before every other ID and orders the rest by their table index. For example,
		/// indices 3 and 7 give -4, so the map with index 3 comes first.
		/// </summary>
		private static int ListComparison(DataTableCampMap.ID _eX, DataTableCampMap.ID _eY)
		{
			var campMapTable = DataTableExtensions.GetDataTable().GetTable<DataTableCampMap>();
			if (DataTableCampMap.ID.NONE == _eX)
			{
				return int.MinValue;
			}
			if (DataTableCampMap.ID.NONE == _eY)
			{
				return int.MaxValue;
			}

			return campMapTable.Data(_eX).index - campMapTable.Data(_eY).index;
		}

		//---------------------------------------------------------------------

		public override int BackupValueIndex
		{
			// Returns the saved ID's position in the static allowed list, which matches the
			// selector because both lists are filtered and sorted the same way. IndexOf returns -1
			// when the saved ID is not in the list.
			get
			{
				var eCampMapID = m_getFunc(this);
				return s_allowedCampMapIDList.IndexOf(eCampMapID);
			}
			set => SelectorOnSelectedAction(IndexToSelectorContentValue(value));
		}

		//---------------------------------------------------------------------

		protected override void DoDispose()
		{
			// Resets the shared list for all instances. The next construction or filter call
			// rebuilds it from current progress.
			if (null != s_allowedCampMapIDList)
			{
				s_allowedCampMapIDList.Clear();
				s_allowedCampMapIDList = null;
			}

			base.DoDispose();
		}
	}

	/// <summary>
	/// Selector for controller presets A, B and C. A change saves the preset, updates the gamepad
	/// detail pane and marks key data dirty. Choosing the preset that is already saved does
	/// nothing.
	/// </summary>
	private sealed class ControllerPresetSelectorElementDatum : SavedSelectorElementDatum<OptionsData.ControllerPreset>
	{
		public ControllerPresetSelectorElementDatum(UXBaseOptionsListPanel _master, UXOptionsGamePadDetailPane _detailPane)
			: base(DataTableText.ID.Options_Setting_InputType, OptionsData.ControllerPreset.A,
				(eControllerPreset) => DataTableExtensions.GetLocalizedText(eControllerPreset
				switch
				{
						OptionsData.ControllerPreset.A => DataTableText.ID.Options_Selection_PresetA,
						OptionsData.ControllerPreset.B => DataTableText.ID.Options_Selection_PresetB,
						OptionsData.ControllerPreset.C => DataTableText.ID.Options_Selection_PresetC,
						_ => DataTableText.ID.Options_Selection_PresetA
				}),
				(_) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.ActiveControllerPreset,
				(eControllerPreset) =>
				{
					var saveDataOptionsData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;
					if (eControllerPreset == saveDataOptionsData.ActiveControllerPreset)
					{
						return;
					}

					saveDataOptionsData.ActiveControllerPreset = eControllerPreset;
					_detailPane.ControllerPreset = eControllerPreset;
					_master.SetKeyDataDirty();
				}
				, 0
				)
		{
		}
	}

	/// <summary>
	/// Chooses which device's key guide sprites are shown. The value is stored in steamData, not
	/// optionsData. A change saves it, has the key sprite controller re-read the active input UI
	/// type from save data, refreshes the help bar and marks key data dirty.
	/// </summary>
	private sealed class GuideKeyHelpSavedSelectorElementDatum : SavedSelectorElementDatum<OptionsData.GuideHelpDisplay>
	{
		public GuideKeyHelpSavedSelectorElementDatum(UXBaseOptionsListPanel _master)
			: base(DataTableText.ID.Options_Setting_GuideKeyHelp, OptionsData.GuideHelpDisplay.XInputController,
				(eGuideHelpDisplay) =>
				{
					DataTableText.ID eTextID;
					switch (eGuideHelpDisplay)
					{
						case OptionsData.GuideHelpDisplay.XInputController:
							eTextID = DataTableText.ID.Options_Selection_Controller_Xbox;
							break;
						case OptionsData.GuideHelpDisplay.Keyboard:
							eTextID = DataTableText.ID.Options_Selection_Keyboard;
							break;
						case OptionsData.GuideHelpDisplay.PS4Controller:
							eTextID = DataTableText.ID.Options_Selection_Controller_PS4;
							break;
						case OptionsData.GuideHelpDisplay.PS5Controller:
							eTextID = DataTableText.ID.Options_Selection_Controller_PS5;
							break;
						case OptionsData.GuideHelpDisplay.SwitchController:
							eTextID = DataTableText.ID.Options_Selection_Controller_Switch;
							break;
						default:
							// An unsupported value is logged and shown with a generic controller
							// label.
							Debug.Log($"Unsupported eGuideHelpDisplay: {eGuideHelpDisplay}");
							eTextID = DataTableText.ID.Options_Selection_Controller;
							break;
					}

					return DataTableExtensions.GetLocalizedText(eTextID);
				},
				(_) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData.GuideHelpDisplay,
				(eGuideHelpDisplay) =>
				{
					SteamData steamData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData;
					if (eGuideHelpDisplay == steamData.GuideHelpDisplay)
					{
						return;
					}

					CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData.GuideHelpDisplay = eGuideHelpDisplay;
					// This runs after the save write because it reads the choice back from saved
					// data.
					CartridgeBase<PersistentUIControllerGF>.Instance.KeySpriteController.ReflectActiveInputUITypeFromSavedData();

					_master.RefreshHelpBarProfile();
					_master.SetKeyDataDirty();
				}, c_fMaximizeSpaceUsageNameTextXOffset)
		{
		}
	}

	/// <summary>
	/// Row that shows the key bound to one keyboard function and starts an interactive rebind when
	/// confirmed. While locked it shows the rebind prompt text. Otherwise it formats the bound key
	/// sprite's character index into the sprite template.
	/// </summary>
	private sealed class KeyboardMappingElementDatum : LockElementDatum
	{
		/// <summary>
		/// Binding group the rebind is limited to. Overrides in this group are removed once the
		/// rebind completes.
		/// </summary>
		private static readonly string c_sKeyboardMouseBindingGroup = "PCMac";

		private UXBaseOptionsListPanel m_master = null;

		private DataTableKeyboardFunction.ID m_eID = DataTableKeyboardFunction.ID.NONE;

		private const DataTableText.ID c_eLockTextID = DataTableText.ID.Options_Selection_KeyRebind;

		/// <summary>
		/// Reusable builder created in the constructor. Both the row label and the rebind filter
		/// format their text through it.
		/// </summary>
		private Utf16ValueStringBuilder m_workStringBuilder;

		/// <summary>
		/// Clears the builder before formatting, so each call returns only its own text from the
		/// shared builder.
		/// </summary>
		private string GetTextFormatted<T1>(string _sFormat, T1 _arg1)
		{
			m_workStringBuilder.Clear();
			m_workStringBuilder.AppendFormat(_sFormat, _arg1);
			return m_workStringBuilder.ToString();
		}

		private App.DataTableKeyboardFunction.DataPack m_datum;
		/// <summary>
		/// This function's table index, which OnCreate uses to order the keyboard rows.
		/// </summary>
		public int SortIndex => m_datum.index;

		public KeyboardMappingElementDatum(UXBaseOptionsListPanel _master, DataTableKeyboardFunction.ID _eID)
			: base((DataTableText.ID)CartridgeBase<DataTable>.Instance.GetTable<DataTableKeyboardFunction>()
				.Data(_eID).textID, 0.0f)
		{
			m_master = _master;
			m_workStringBuilder = ZString.CreateStringBuilder();

			var dataTable = CartridgeBase<DataTable>.Instance;
			m_eID = _eID;
			m_datum = dataTable.GetTable<DataTableKeyboardFunction>().Data(_eID);
			var keySpriteTypeTable = dataTable.GetTable<DataTableKeySpriteType>();
			// Label callback. It reads the current binding from the input bindings manager on
			// every refresh, so a completed rebind appears once RefreshTextEvent fires.
			Init((bIsLocked) =>
			{
				if (bIsLocked)
				{
					return DataTableExtensions.GetLocalizedText(c_eLockTextID);
				}

				var id = CartridgeBase<GameManager>.Instance.InputBindingsManager.GetInMissionKeyboardFunctionInput(m_eID);
				return GetTextFormatted(KeySpriteController.SpriteIndexTemplate, keySpriteTypeTable.Data(id).characterTableIndex);
			});
		}

		protected override void DoDispose()
		{
			if (m_workStringBuilder.Length > 0)
			{
				m_workStringBuilder.Dispose();
			}

			m_master = null;
			base.DoDispose();
		}

		/// <summary>
		/// Starts the rebind without waiting for it. The callback runs when the rebind ends unless
		/// the app token cancels the wait. A null callback is logged and nothing starts, so the
		/// caller's input state stays as it was.
		/// </summary>
		public void RequestRebind(Action _doOnCompleteAction)
		{
			if (null == _doOnCompleteAction)
			{
				Debug.Log("_doOnCompleteAction is required!");
				return;
			}

			DoKeyRebindTask(_doOnCompleteAction, GameFrame.appCancelToken).Forget();
		}

		/// <summary>
		/// Limits the rebind to keyboard and mouse controls in the keyboard-mouse group. It
		/// excludes each key flagged illegal in the key sprite table plus a fixed set of keyboard
		/// controls, and lets Escape cancel.
		/// </summary>
		private InputActionRebindingExtensions.RebindingOperation KeyboardMouseRebindOperationFilter(
			InputActionRebindingExtensions.RebindingOperation _input)
		{
			_input.WithBindingGroup(c_sKeyboardMouseBindingGroup)
				.WithControlsHavingToMatchPath("<Keyboard>")
				.WithControlsHavingToMatchPath("<Mouse>");
			var keySpriteTypeTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableKeySpriteType>();
			foreach (var eInputRebindingIllegalKeySpriteType in m_master.AssignTargetIllegalKeySpriteTypeList)
			{
				// Each illegal type's input system path becomes a keyboard control path that the
				// operation excludes.
				_input.WithControlsExcluding(GetTextFormatted("<Keyboard>/{0}",
					keySpriteTypeTable.Data(eInputRebindingIllegalKeySpriteType).inputSystemPath));
			}
			_input.WithControlsExcluding("<Keyboard>/OEM1")
				.WithControlsExcluding("<Keyboard>/OEM2")
				.WithControlsExcluding("<Keyboard>/OEM3")
				.WithControlsExcluding("<Keyboard>/OEM4")
				.WithControlsExcluding("<Keyboard>/OEM5")
				.WithControlsExcluding("<Keyboard>/IMESelected")
				.WithControlsExcluding("<Keyboard>/numLock")
				.WithControlsExcluding("<Keyboard>/backquote")
				.WithControlsExcluding("<Keyboard>/leftMeta")
				.WithControlsExcluding("<Keyboard>/contextMenu")
				.WithControlsExcluding("<Keyboard>/anykey")
				.WithCancelingThrough("<Keyboard>/escape");
			return _input;
		}

		/// <summary>
		/// If no input arrives within this many seconds, the rebind operation times out, which ends
		/// the wait below.
		/// </summary>
		private const float c_fRebindEmergencyTimeoutSecs = 10.0f; 
		private async UniTaskVoid DoKeyRebindTask(Action _doOnCompleteAction, CancellationToken _cancellationToken)
		{
			// With no target action, the callback runs at once so the panel gets input back, and
			// no rebind starts.
			InputAction targetAction = m_datum.GetInputAction(out var nTargetInputActionBindingIdx);
			if (targetAction is null)
			{
				_doOnCompleteAction?.Invoke();
				return;
			}

			Debug.Log($"Initial {nameof(targetAction)} state: {targetAction}");

			// Locks the row so its label shows the rebind prompt while waiting for a key.
			IsLocked = true;

			// The action stays disabled for the whole interactive rebind and is enabled again once
			// the wait ends.
			targetAction.Disable();
			_ = targetAction.ChangeBindingWithGroup(c_sKeyboardMouseBindingGroup).binding.path;
			var rebindOperation = KeyboardMouseRebindOperationFilter(targetAction.PerformInteractiveRebinding())
				.WithTimeout(c_fRebindEmergencyTimeoutSecs)
				.OnComplete((operation) =>
				{
					Debug.Log($"OnComplete {nameof(targetAction)} state: {targetAction}");
					Debug.Log($"{nameof(operation)}: {operation}");

					// The control is turned into a key sprite type: keyboard keys through their
					// key code, mouse buttons through their control name.
					InputControl selectedControl = operation.selectedControl;
					Debug.Log($"{nameof(selectedControl)} type: {selectedControl.GetType()}");

					DataTableKeySpriteType.ID eTargetKeySpriteType = DataTableKeySpriteType.ID.NONE;

					if (selectedControl is KeyControl keyControl)
					{
						var eKey = keyControl.keyCode;
						eTargetKeySpriteType = eKey.ToKeySpriteType();
						Debug.Log($"{nameof(eKey)}: {eKey} converted to {nameof(eTargetKeySpriteType)}: {eTargetKeySpriteType}");
					}

					// KeyControl is itself a ButtonControl, so keys also reach this branch. Their
					// names match none of the mouse cases, so the type from the key code stays.
					if (selectedControl is ButtonControl buttonControl)
					{
						Debug.Log($"{nameof(ButtonControl)} name: {buttonControl.name}");

						switch (buttonControl.name)
						{
							case "leftButton":
								eTargetKeySpriteType = DataTableKeySpriteType.ID.MouseLeftButton;
								break;
							case "middleButton":
								eTargetKeySpriteType = DataTableKeySpriteType.ID.MouseCenterButton;
								break;
							case "rightButton":
								eTargetKeySpriteType = DataTableKeySpriteType.ID.MouseRightButton;
								break;
							case "backButton":
								eTargetKeySpriteType = DataTableKeySpriteType.ID.MouseButton4;
								break;
							case "forwardButton":
								eTargetKeySpriteType = DataTableKeySpriteType.ID.MouseButton5;
								break;
						}
					}

					// Only a recognised control is saved and shown. Otherwise the function keeps
					// its previous key.
					if (DataTableKeySpriteType.ID.NONE != eTargetKeySpriteType)
					{
						CartridgeBase<GameManager>.Instance.InputBindingsManager.SetKeyboardFunctionInput(m_eID, eTargetKeySpriteType);
						RefreshTextEvent.Invoke();
					}

					// Removes the override the interactive rebind left in the group. Bindings are
					// then reapplied through the game manager from its own saved data.
					targetAction.RemoveBindingOverride(new InputBinding { groups = c_sKeyboardMouseBindingGroup });

					CartridgeBase<GameManager>.Instance.RequestReapplyInputBindings();
				});

			// A value of -1 means no particular binding. Only a real index narrows the operation
			// to one binding of the action.
			if (-1 != nTargetInputActionBindingIdx)
			{
				rebindOperation.WithTargetBinding(nTargetInputActionBindingIdx);
			}

			rebindOperation.Start();
			// Polls once per Update until the operation is completed or canceled. Escape and the
			// timeout both end the wait this way.
			await UniTask.WaitUntil(() => rebindOperation.completed || rebindOperation.canceled,
				PlayerLoopTiming.Update, _cancellationToken);

			// Cleanup order is: enable the action, dispose the operation, unlock the label, then
			// hand control back through the callback.
			targetAction.Enable();

			rebindOperation.Dispose();
			rebindOperation = null;
			IsLocked = false;

			_doOnCompleteAction?.Invoke();
		}
	}

	/// <summary>
	/// One value per settings row. Each needs a datum in OnCreate, and the keyboard page is built
	/// by picking out rows whose datum is a keyboard mapping. Count is a sentinel.
	/// </summary>
	public enum EditElement
	{
		BGMVolume = 0,
		SEVolume,
		VoiceVolume,

		CameraVerticalDirection,
		CameraVerticalStrength,

		CameraHorizontalDirection,
		CameraHorizontalStrength,

		BuddySelectDirection,
		BuddyItemSelectDirection,

		ControllerForceFeedback,

		GuideKeyHelp,

		MouseSensitivity,

		PlayBattleCutIn,
		BattleCutInToPlayForIyo,
		BattleCutInToPlayForHagane,
		BattleCutInToPlayForKomimi,

		CampBGM,
		BattleBGM,

		CampBackground,

		ControllerPreset,

		KeyboardFunction_BuddyChangeRegress,
		KeyboardFunction_BuddyChangeAdvance,
		KeyboardFunction_ItemChangeRegress,
		KeyboardFunction_ItemChangeAdvance,
		KeyboardFunction_Jump,
		KeyboardFunction_ShinobiAttack,
		KeyboardFunction_LightAttack,
		KeyboardFunction_HeavyAttack,
		KeyboardFunction_Ninjutsu,
		KeyboardFunction_MovementForward,
		KeyboardFunction_MovementBackward,
		KeyboardFunction_MovementLeft,
		KeyboardFunction_MovementRight,
		KeyboardFunction_CameraUp,
		KeyboardFunction_CameraDown,
		KeyboardFunction_CameraLeft,
		KeyboardFunction_CameraRight,
		KeyboardFunction_LockOn,
		KeyboardFunction_ShinobiAttackShift,
		KeyboardFunction_BuddyChangeShift,
		KeyboardFunction_Parry,
		KeyboardFunction_LoyaltyAttackDirect,

		Count,
	}

	/// <summary>
	/// These flags are read once in OnCreate when the Game page list is built, and on each content
	/// change for the help bar.
	/// </summary>
	protected abstract bool IncludeControllerForceFeedbackElement { get; }
	protected abstract bool IncludeChangeBGMOptionElements { get; }
	protected abstract bool ShouldRefreshHelpBarProfileOnSetContentType { get; }

	/// <summary>
	/// Called only when the user picks a camp BGM different from the saved one, and after the new
	/// index has been saved.
	/// </summary>
	protected virtual void OnCampBGMChangedByUser(OptionsData.BGMOverrideIndex _eBGMOverrideIndex)
	{
	}

	protected virtual void OnBattleBGMChangedByUser(OptionsData.BGMOverrideIndex _eBGMOverrideIndex)
	{
	}

	#endregion // EditElement

	#region KeyData

	/// <summary>
	/// Set by preset, guide help and rebind changes. It is consumed once in OnCloseCompleted.
	/// </summary>
	private bool IsKeyDataDirty => m_bIsKeyDataDirty;
	private const bool c_bIsKeyDataDirtyDefault = false;
	private bool m_bIsKeyDataDirty = c_bIsKeyDataDirtyDefault;

	private void SetKeyDataDirty()
	{
		m_bIsKeyDataDirty = true;
	}

	private void ClearKeyDataDirty()
	{
		m_bIsKeyDataDirty = false;
	}

	#endregion // KeyData

	#region ContentType

	public enum ContentType
	{
		Game = 0,
		ControlsGamePad,
		ControlsKeyboard,

		Count
	}

	protected override int ContentTypeCount => (int) ContentType.Count;
	protected override ContentType DefaultContentType => ContentType.Game;

	private Dictionary<ContentType, ContentTypeEditElementListDatum> m_contentTypeData = null;
	protected override Dictionary<ContentType, ContentTypeEditElementListDatum> ContentTypeData => m_contentTypeData;

	/// <summary>
	/// Sets the title from the content data, shows the detail pane only for ControlsGamePad and the
	/// scrollbar only for the other types, and picks a help bar profile. ControlsGamePad uses the
	/// keyboard controls profile on platforms that support mouse and keyboard.
	/// </summary>
	protected override void DoOnSetContentTypeBeforeReplaceRowData(ContentType _eContentType)
	{
		base.DoOnSetContentTypeBeforeReplaceRowData(_eContentType);

		m_titleText.DataTableTextID = m_contentTypeData[_eContentType].TextID;

		IsGamePadDetailPaneActive = _eContentType == ContentType.ControlsGamePad;
		IsScrollbarActive = _eContentType != ContentType.ControlsGamePad;

		switch (_eContentType)
		{
			case ContentType.Game:
			default:
				DynamicHelpBarProfileID = DataTableHelpBarProfile.ID.Options_SettingList_Game;
				break;
			case ContentType.ControlsGamePad:
				DynamicHelpBarProfileID = CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.SupportsMouseAndKeyboard
					? DataTableHelpBarProfile.ID.Options_SettingList_ControlsKeyboard
					: DataTableHelpBarProfile.ID.Options_SettingList_ControlsGamePad_Console;
				break;
			case ContentType.ControlsKeyboard:
				DynamicHelpBarProfileID = DataTableHelpBarProfile.ID.Options_SettingList_ControlsKeyboard;
				break;
		}

		if (ShouldRefreshHelpBarProfileOnSetContentType)
		{
			RefreshHelpBarProfile();
		}
	}

	/// <summary>
	/// Picks the first page. Game uses the non-tabbed form. Controls use the tabbed form only where
	/// mouse and keyboard are supported and start on the gamepad page.
	/// </summary>
	protected void SetInitialContentTypeIsGame(bool _bIsGame)
	{
		if (_bIsGame)
		{
			ActiveFormType = FormType.NonTabbed;
			SetContentType(ContentType.Game, true);
		}
		else
		{
			bool bSupportsMouseAndKeyboard = CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.SupportsMouseAndKeyboard;
			ActiveFormType = bSupportsMouseAndKeyboard ? FormType.Tabbed : FormType.NonTabbed;

			SetContentType(ContentType.ControlsGamePad, true);

			// The tab field is shown only in the Tabbed form, so the gamepad tab is selected only
			// then.
			if (bSupportsMouseAndKeyboard)
			{
				InternalTabField.SelectedTab = (int) Tab.ControlsGamePad;
			}
		}
	}

	#endregion // ContentType

	#region TabbedMode

	private enum Tab
	{
		ControlsGamePad = 0,
		ControlsKeyboard,

		Count
	}

	private int TabCount => (int) Tab.Count;

	private const Tab c_eDefaultTab = Tab.ControlsGamePad;

	/// <summary>
	/// Ignored in the NonTabbed form. In the Tabbed form it range-checks the index, then sends tab
	/// 0 to the gamepad page and tab 1 to the keyboard page. Any other tab falls back to the
	/// gamepad page.
	/// </summary>
	protected override void OnTabChanged(int _nTabIdx)
	{
		switch (ActiveFormType)
		{
			case FormType.NonTabbed:
				return;
			case FormType.Tabbed:
				break;
			default:
				Debug.LogError($"Unsupported {nameof(ActiveFormType)}: {ActiveFormType}!");
				return;
		}

		if (!CheckTabIndexIsInRangeWithError(_nTabIdx, TabCount))
		{
			return;
		}

		Tab eTab = (Tab)_nTabIdx;
		switch (eTab)
		{
			case Tab.ControlsGamePad:
				SetContentType(ContentType.ControlsGamePad, false);
				return;
			case Tab.ControlsKeyboard:
				SetContentType(ContentType.ControlsKeyboard, false);
				return;
			default:
				Debug.LogError($"Unsupported {nameof(eTab)}: {eTab}!");
				SetContentType(ContentType.ControlsGamePad, false);
				return;
		}
	}

	#endregion // TabbedMode

	private bool IsGamePadDetailPaneActive
	{
		get => m_gamePadDetailPane.IsActive;
		set => m_gamePadDetailPane.IsActive = value;
	}

	/// <summary>
	/// Plays the confirm sound and blocks input at once. OnItemConfirmed must turn input back on
	/// along every path.
	/// </summary>
	protected override void OnItemConfirmedImmediate(int _nIdx)
	{
		UXSEPlayer.Play(UXSEPlayer.eSE.OK);

		AllowInput = false;
	}

	/// <summary>
	/// Only keyboard rows can be confirmed. Each exit turns input back on and scrolls back to the
	/// selection; on the rebind path this happens in its completion callback.
	/// </summary>
	protected override void OnItemConfirmed(int _nIdx)
	{
		UXEditElementListDatum rowDatum = GetRowDatum(_nIdx);
		if (ActiveContentType != ContentType.ControlsKeyboard)
		{
			Debug.LogError($"Confirmed on {nameof(ContentType)}: {ActiveContentType} that should not be IsConfirmable!");
			AllowInput = true;
			SetScrollIndexWithoutSelectionSE(SelectedIndex);
			return;
		}

		// The point of this function is to ensure we reselect the clicked index
		// after we finish our rebind.
		int nReselectDatumIdx = SelectedIndex;
		var keyboardMappingEditElementDatum = rowDatum.EditElementDatum as KeyboardMappingElementDatum;
		if (null == keyboardMappingEditElementDatum)
		{
			Debug.LogError($"Could not retrieve {nameof(KeyboardMappingElementDatum)} for {nameof(rowDatum)} with EditElement: {rowDatum.EditElement}!");
			AllowInput = true;
			SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
			return;
		}

		keyboardMappingEditElementDatum.RequestRebind(
			() =>
			{
				AllowInput = true;
				SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
				SetKeyDataDirty();
			});
	}

	[SerializeField]
	private UXDataTableText m_titleText = null;

	[SerializeField]
	private UXOptionsGamePadDetailPane m_gamePadDetailPane = null;

	/// <summary>
	/// Asks the detail pane to refresh its gamepad image before the panel hides.
	/// </summary>
	protected override void DoBeforeHide()
	{
		base.DoBeforeHide();

		m_gamePadDetailPane.RequestRefreshGamePadImage();
	}

	/// <summary>
	/// Runs the dirty-key hook once per close, then clears the flag so a later close does not
	/// repeat it.
	/// </summary>
	protected override void OnCloseCompleted()
	{
		base.OnCloseCompleted();

		if (IsKeyDataDirty)
		{
			DoOnCloseCompletedWithKeyDataDirty();
			ClearKeyDataDirty();
		}
	}

	protected virtual void DoOnCloseCompletedWithKeyDataDirty()
	{
	}

	/// <summary>
	/// Builds in this order: the illegal key list, every row datum, the per-content element lists
	/// and row data. It then creates the title and detail pane, captures the default layout,
	/// applies the form type and shows the Game page. The row datums need m_gamePadDetailPane
	/// assigned, and the layout must be captured before any form change.
	/// </summary>
	protected override void OnCreate()
	{
		base.OnCreate();

		var keySpriteTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableKeySpriteType>();
		// Every keyboard row's rebind filter reads this list, so it is built before the rows that
		// use it.
		m_assignTargetIllegalKeySpriteTypeList =
			EnumUtils.GetValues<DataTableKeySpriteType.ID>().Where(
				(eID) => keySpriteTable.Data(eID).disallowAsRebindTarget).ToList();

		// Volume sliders run 0–100, default to 100 and re-apply system volume. Camera strength
		// runs 50–150 with a default of 100, and mouse sensitivity runs 0–100 with a default of
		// 50. The volume and camera setters cast to int.
		m_editElementData = new Dictionary<EditElement, EditElementDatum>()
		{
			{
				EditElement.BGMVolume,
				new SavedFloatSliderElementDatum(DataTableText.ID.Options_Setting_BGMVolume, 0.0f, 100.0f, 100.0f,
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.BGMVolumeAbsolute,
					(value) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.BGMVolumeAbsolute = (int) value,
					true)
			},

			{
				EditElement.SEVolume,
				new SavedFloatSliderElementDatum(DataTableText.ID.Options_Setting_SEVolume, 0.0f, 100.0f, 100.0f,
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.SEVolumeAbsolute,
					(value) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.SEVolumeAbsolute = (int) value,
					true)
			},

			{
				EditElement.VoiceVolume,
				new SavedFloatSliderElementDatum(DataTableText.ID.Options_Setting_VoiceVolume, 0.0f, 100.0f, 100.0f,
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.VoiceVolumeAbsolute,
					(value) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.VoiceVolumeAbsolute = (int) value,
					true)
			},

			{
				EditElement.CameraVerticalDirection,
				new SelectDirectionSavedSelectorElementDatum(DataTableText.ID.Options_Setting_CameraVerticalDirection,
					OptionsData.SelectDirection.Normal,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.CameraVerticalDirection,
					(eSelectDirection) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraVerticalDirection = eSelectDirection)
			},

			{
				EditElement.CameraVerticalStrength,
				new SavedFloatSliderElementDatum(DataTableText.ID.Options_Setting_CameraVerticalStrength, 50.0f, 150.0f, 100.0f,
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraVerticalStrengthAbsolute,
					(value) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraVerticalStrengthAbsolute = (int)value)
			},

			{
				EditElement.CameraHorizontalDirection,
				new SelectDirectionSavedSelectorElementDatum(DataTableText.ID.Options_Setting_CameraHorizontalDirection,
					OptionsData.SelectDirection.Normal,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraHorizontalDirection,
					(eSelectDirection) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraHorizontalDirection = eSelectDirection)
			},

			{
				EditElement.CameraHorizontalStrength,
				new SavedFloatSliderElementDatum(DataTableText.ID.Options_Setting_CameraHorizontalStrength, 50.0f, 150.0f,
					100.0f,
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraHorizontalStrengthAbsolute,
					(value) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CameraHorizontalStrengthAbsolute = (int)value)
			},

			{
				EditElement.BuddySelectDirection,
				new SelectDirectionSavedSelectorElementDatum(DataTableText.ID.Options_Setting_BuddySelectDirection,
					OptionsData.SelectDirection.Normal,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.BuddySelectDirection,
					(eSelectDirection) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BuddySelectDirection = eSelectDirection)
			},

			{
				EditElement.BuddyItemSelectDirection,
				new SelectDirectionSavedSelectorElementDatum(DataTableText.ID.Options_Setting_ItemSelectDirection,
					OptionsData.SelectDirection.Normal,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BuddyItemSelectDirection,
					(eSelectDirection) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BuddyItemSelectDirection = eSelectDirection)
			},

			{
				EditElement.ControllerForceFeedback,
				new OnOffSavedSelectorElementDatum(DataTableText.ID.Options_Setting_ControllerForceFeedback,
					OptionsData.OnOff.On,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.ControllerForceFeedbackOnOff,
					(eOnOff) =>
					{
						// Does nothing when the value is unchanged. Otherwise it saves, enables or
						// disables force feedback to match, and requests a 0.2 High vibration at
						// High priority.
						var saveDataOptionsData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;
						if (eOnOff == saveDataOptionsData.ControllerForceFeedbackOnOff)
						{
							return;
						}
						saveDataOptionsData.ControllerForceFeedbackOnOff = eOnOff;

						var gfcInput = CartridgeBase<GFCInput>.Instance;
						gfcInput.EnableControllerForceFeedback(saveDataOptionsData.IsControllerForceFeedbackOn);
						gfcInput.RequestVibration(GFCInput.VibrationType.High, 0.2f, GFCInput.VibrationPriority.High);
					})
			},

			{
				EditElement.GuideKeyHelp,
				new GuideKeyHelpSavedSelectorElementDatum(this)
			},

			{
				EditElement.MouseSensitivity,
				new MouseSensitivitySliderElementDatum(DataTableText.ID.Options_Setting_MouseSensitivity, 0.0f, 100.0f,
					50.0f,
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData.MouseTrackballSensitivityAbsolute,
					(value) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.steamData
						.MouseTrackballSensitivityAbsolute = value)
			},

			{
				EditElement.PlayBattleCutIn,
				new OnOffSavedSelectorElementDatum(DataTableText.ID.Options_Setting_PlayBattleCutIn, OptionsData.OnOff.On,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.PlayBattleCutInOnOff,
					(eOnOff) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.PlayBattleCutInOnOff = eOnOff)
			},

			{
				EditElement.BattleCutInToPlayForIyo,
				new BattleCutInToPlayForBuddySavedSelectorElementDatum(DataTableText.ID.Options_Setting_PlayBattleCutIn_Iyo,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleCutInToPlayForIyo,
					(eBattleCutIn) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleCutInToPlayForIyo = eBattleCutIn)
			},

			{
				EditElement.BattleCutInToPlayForHagane,
				new BattleCutInToPlayForBuddySavedSelectorElementDatum(
					DataTableText.ID.Options_Setting_PlayBattleCutIn_Hagane,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleCutInToPlayForHagane,
					(eBattleCutIn) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleCutInToPlayForHagane = eBattleCutIn)
			},

			{
				EditElement.BattleCutInToPlayForKomimi,
				new BattleCutInToPlayForBuddySavedSelectorElementDatum(
					DataTableText.ID.Options_Setting_PlayBattleCutIn_Komimi,
					(ourEED) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleCutInToPlayForKomimi,
					(eBattleCutIn) => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleCutInToPlayForKomimi = eBattleCutIn)
			},

			{
				EditElement.CampBGM,
				new OverrideBGMSelectorElementDatum(DataTableText.ID.Options_Setting_CampBGM,
					(eBGMOverrideIndex) =>
					{
						// Saves and notifies subclasses only when the selection differs from the
						// saved index.
						var saveDataOptionsData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;
						if (eBGMOverrideIndex == saveDataOptionsData.CampBGMOverrideIndex)
						{
							return;
						}

						saveDataOptionsData.CampBGMOverrideIndex = eBGMOverrideIndex;
						OnCampBGMChangedByUser(eBGMOverrideIndex);
					},
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.CampBGMOverrideIndex)
			},

			{
				EditElement.BattleBGM,
				new OverrideBGMSelectorElementDatum(DataTableText.ID.Options_Setting_BattleBGM,
					(eBGMOverrideIndex) =>
					{
						var saveDataOptionsData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData;
						if (eBGMOverrideIndex == saveDataOptionsData.BattleBGMOverrideIndex)
						{
							return;
						}

						saveDataOptionsData.BattleBGMOverrideIndex = eBGMOverrideIndex;
						OnBattleBGMChangedByUser(eBGMOverrideIndex);
					},
					() => CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData
						.BattleBGMOverrideIndex)
			},

			{
				EditElement.CampBackground,
				new OverrideBackgroundSelectorElementDatum(DataTableText.ID.Options_Setting_CampBackground)
			},

			{
				EditElement.ControllerPreset,
				new ControllerPresetSelectorElementDatum(this, m_gamePadDetailPane)
			},

			{
				EditElement.KeyboardFunction_BuddyChangeRegress,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.BuddyChangeRegress)
			},

			{
				EditElement.KeyboardFunction_BuddyChangeAdvance,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.BuddyChangeAdvance)
			},

			{
				EditElement.KeyboardFunction_ItemChangeRegress,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.ItemChangeRegress)
			},

			{
				EditElement.KeyboardFunction_ItemChangeAdvance,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.ItemChangeAdvance)
			},

			{
				EditElement.KeyboardFunction_Jump,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.Jump)
			},

			{
				EditElement.KeyboardFunction_ShinobiAttack,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.ShinobiAttack)
			},

			{
				EditElement.KeyboardFunction_LightAttack,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.LightAttack)
			},

			{
				EditElement.KeyboardFunction_HeavyAttack,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.HeavyAttack)
			},

			{
				EditElement.KeyboardFunction_Ninjutsu,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.Ninjutsu)
			},

			{
				EditElement.KeyboardFunction_MovementForward,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.MovementForward)
			},

			{
				EditElement.KeyboardFunction_MovementBackward,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.MovementBackward)
			},

			{
				EditElement.KeyboardFunction_MovementLeft,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.MovementLeft)
			},

			{
				EditElement.KeyboardFunction_MovementRight,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.MovementRight)
			},

			{
				EditElement.KeyboardFunction_CameraUp,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.CameraUp)
			},

			{
				EditElement.KeyboardFunction_CameraDown,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.CameraDown)
			},

			{
				EditElement.KeyboardFunction_CameraLeft,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.CameraLeft)
			},

			{
				EditElement.KeyboardFunction_CameraRight,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.CameraRight)
			},

			{
				EditElement.KeyboardFunction_LockOn,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.LockOn)
			},

			{
				EditElement.KeyboardFunction_ShinobiAttackShift,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.ShinobiAttackShift)
			},

			{
				EditElement.KeyboardFunction_BuddyChangeShift,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.BuddyChangeShift)
			},

			{
				EditElement.KeyboardFunction_Parry,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.Parry)
			},

			{
				EditElement.KeyboardFunction_LoyaltyAttackDirect,
				new KeyboardMappingElementDatum(this, DataTableKeyboardFunction.ID.LoyaltyAttackDirect)
			},
		};

		// Game page order: the volumes, the camera rows and the select-direction rows, then
		// optional and conditional rows, ending with the camp background.
		var editElementList_Game = new List<EditElement>(EditElementCount)
		{
			EditElement.BGMVolume,
			EditElement.SEVolume,
			EditElement.VoiceVolume,
			EditElement.CameraVerticalDirection,
			EditElement.CameraVerticalStrength,
			EditElement.CameraHorizontalDirection,
			EditElement.CameraHorizontalStrength,
			EditElement.BuddySelectDirection,
			EditElement.BuddyItemSelectDirection,
		};

		if (IncludeControllerForceFeedbackElement)
		{
			editElementList_Game.Add(EditElement.ControllerForceFeedback);
		}

		editElementList_Game.Add(EditElement.GuideKeyHelp);
		editElementList_Game.Add(EditElement.MouseSensitivity);

		// The cut-in rows appear only once the save reports that loyalty skills are unlocked.
		if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.HasUnlockedLoyaltySkills)
		{
			editElementList_Game.Add(EditElement.PlayBattleCutIn);
			editElementList_Game.Add(EditElement.BattleCutInToPlayForIyo);
			editElementList_Game.Add(EditElement.BattleCutInToPlayForHagane);
			editElementList_Game.Add(EditElement.BattleCutInToPlayForKomimi);
		}

		if (IncludeChangeBGMOptionElements)
		{
			editElementList_Game.Add(EditElement.CampBGM);
			editElementList_Game.Add(EditElement.BattleBGM);
		}

		editElementList_Game.Add(EditElement.CampBackground);

		var editElementList_ControlsGamePad = new List<EditElement>(EditElementCount)
		{
			EditElement.ControllerPreset,
		};

		// The keyboard page holds each element whose datum is a KeyboardMappingElementDatum,
		// ordered by its table SortIndex. An element with no datum is logged and left out.
		var editElementList_ControlsKeyboard = EnumUtils.GetValues<EditElement>()
			.Where((eEditElement) =>
			{
				if (EditElement.Count == eEditElement)
				{
					return false;
				}

				if (!m_editElementData.ContainsKey(eEditElement))
				{
					Debug.LogError($"Missing {nameof(eEditElement)}: {eEditElement}!");
					return false;
				}

				return m_editElementData[eEditElement] is KeyboardMappingElementDatum;
			})
			.OrderBy((eEditElement) =>
			{
				if (!m_editElementData.ContainsKey(eEditElement))
				{
					return -1;
				}

				var keyboardMappingEditElementDatum = m_editElementData[eEditElement] as KeyboardMappingElementDatum;
				if (null == keyboardMappingEditElementDatum)
				{
					return -1;
				}

				return keyboardMappingEditElementDatum.SortIndex;
			})
			.ToList();

		m_contentTypeData = new Dictionary<ContentType, ContentTypeEditElementListDatum>()
		{
			{
				ContentType.Game,
				new ContentTypeEditElementListDatum(DataTableText.ID.Options_Category_Game, editElementList_Game)
			},

			{
				ContentType.ControlsGamePad,
				new ContentTypeEditElementListDatum(DataTableText.ID.Options_Category_Controls,
					editElementList_ControlsGamePad)
			},

			{
				ContentType.ControlsKeyboard,
				new ContentTypeEditElementListDatum(DataTableText.ID.Options_Category_Controls,
					editElementList_ControlsKeyboard)
			},
		};
		// Called only after both dictionaries are filled.
		BuildContentTypeRowData();

		m_titleText.Create();
		m_gamePadDetailPane.Create(this);
		IsGamePadDetailPaneActive = false;

		// Captured from the prefab before the first ReflectActiveFormType. Otherwise the 1.0
		// fallback tops would be applied.
		m_fDefaultScrollViewRectTransformTop = m_scrollViewRectTransform.GetTop();
		m_fDefaultVerticalScrollbarRectTransformTop = m_verticalScrollbarRectTransform.GetTop();
		m_verticalScrollbarGameObject = m_verticalScrollbarRectTransform.gameObject;
		m_fDefaultGamePadDetailPaneLocalPositionY = m_gamePadDetailPane.LocalPositionY;
		ReflectActiveFormType();

		// Starts on the Game page. SetInitialContentTypeIsGame can change the page and form
		// afterwards.
		SetContentType(DefaultContentType, true);
	}

	protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;
	/// <summary>
	/// Initialization finishes only once the detail pane reports that it has been created.
	/// </summary>
	private async UniTask AsyncInit(CancellationToken _cancellationToken)
	{
		await UniTask.WaitUntil(() => m_gamePadDetailPane.IsCreated);
	}

	/// <summary>
	/// Child panes and cached references are released before base disposal. The content and element
	/// dictionaries are set to null only after base.DoDispose.
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_assignTargetIllegalKeySpriteTypeList)
		{
			m_assignTargetIllegalKeySpriteTypeList.Clear();
			m_assignTargetIllegalKeySpriteTypeList = null;
		}

		m_verticalScrollbarGameObject = null;

		m_verticalScrollbarRectTransform = null;
		m_scrollViewRectTransform = null;

		if (null != m_gamePadDetailPane)
		{
			m_gamePadDetailPane.Dispose();
			m_gamePadDetailPane = null;
		}

		if (null != m_titleText)
		{
			m_titleText.Dispose();
			m_titleText = null;
		}

		base.DoDispose();

		m_contentTypeData = null;
		m_editElementData = null;
	}

	#region ListRow

	/// <summary>
	/// Row datum type for this panel. It adds nothing to its base and passes the index, panel and
	/// element straight through.
	/// </summary>
	public sealed class ListDatum : UXEditElementListDatum
	{
		public ListDatum(int _nIndex, UXBaseOptionsListPanel _master, EditElement _eEditElement)
			: base(_nIndex, _master, _eEditElement)
		{
		}
	}

	#endregion // ListRow
}
