/*
 * A list item that holds one content item per enum mode and shows only the active one. Setting
 * ActiveMode checks the mode's integer against ModeCount, hands the new content's external
 * transition and name text to the item, then turns on only the content whose index matches.
 * Confirmability, axis queries and move requests go to the active content. Under automatic
 * navigation, a content with an axis hides the neighbours on that axis, so OnMove turns the press
 * into a value change instead of a selection move. OnCreate creates every content with the list
 * panel before the base creation runs.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

// Wraps the implementations of multiple "Value Modal Content Item" classes
public abstract class UXJKSModalListItem<TModeEnum, TModeContent> : UXJKSCommonListItem
	where TModeEnum : Enum
	where TModeContent : UXJKSCommonModalContentItemBase
{
	/// <summary>
	/// Initial mode is -1 cast through object, outside every valid index, so the first valid
	/// ActiveMode assignment never matches it and is always applied.
	/// </summary>
	private static readonly TModeEnum s_eModeUndefinedStatic = (TModeEnum) ((object) (-1));
	private const int c_nModeUndefined = -1;

	/// <summary>
	/// Indexed by the mode's integer, so element i is the content for mode i; GetModeContent only
	/// checks against ModeCount, so the array needs at least that many entries.
	/// </summary>
	[SerializeField]
	TModeContent[] m_modeContentItemArray;

	TModeEnum m_eActiveMode = s_eModeUndefinedStatic;

	protected abstract int ModeCount  {
		get;
	}

	protected abstract TModeEnum ModeUndefined  {
		get;
	}
	protected abstract TModeEnum ModeDefault  {
		get;
	}

	/*
	 * Accessors.
	 */
	protected int GetModeContentAccessor(TModeEnum _eMode)
	{
		// Converts through object because a generic Enum cannot be cast to int directly; for
		// example Slider gives 1 and passes with ModeCount 3, while Undefined gives -1, is logged
		// and returns -1.
		int a__nModeAccessor = ((int)(object) _eMode);

		if (a__nModeAccessor < 0 || a__nModeAccessor >= ModeCount) {
			Debug.LogError(string.Format("_eMode out of range: {0}!", _eMode));
			return -1;
		}

		return a__nModeAccessor;
	}

	protected TModeContent GetModeContent(TModeEnum _eMode)
	{
		int a__nAccessor = GetModeContentAccessor(_eMode);
		if (-1 == a__nAccessor) {
			return null;
		}

		return m_modeContentItemArray[a__nAccessor];
	}
	/// <summary>
	/// Null while ActiveMode still equals ModeUndefined (the initial -1 in the subclass shown);
	/// otherwise looked up through GetModeContent, which also yields null for out-of-range modes.
	/// </summary>
	protected TModeContent ActiveModeContent  {
		get {
			if (((int)(object) ModeUndefined) == ((int)(object) ActiveMode)) {
				return null;
			}

			return GetModeContent(ActiveMode);
		}
	}
	protected TModeEnum ActiveMode  {
		get {
			return m_eActiveMode;
		} set {
			// An invalid mode is logged by the accessor and ignored, and the current mode stays.
			int a__nEnum = GetModeContentAccessor(value);
			if (-1 == a__nEnum) {
				return;
			}

			// Reassigning the current mode returns here, so transitions, name text and active
			// flags are not reapplied.
			if (a__nEnum == ((int)((object) m_eActiveMode))) {
				return;
			}

			TModeContent a__newModeContent = m_modeContentItemArray[a__nEnum];
			// The item's transition and name text are replaced only when the new content has one;
			// otherwise no replacement call is made.
			if (a__newModeContent.HasSelectableExternalTransition) {
				ReplaceSelectableExternalTransition(a__newModeContent.SelectableExternalTransition);
			}
			DoOnContentReplaced(a__newModeContent);

			// Affect all, enable only active.
			for (int i = 0; i < m_modeContentItemArray.Length; ++ i) {
				m_modeContentItemArray[i].IsActive = (a__nEnum == i);
			}

			m_eActiveMode = value;
		}
	}
	/// <summary>
	/// Runs before the active flags change. Overrides that skip base lose the name-text
	/// replacement.
	/// </summary>
	protected virtual void DoOnContentReplaced(TModeContent _newModeContent)
	{
		if (_newModeContent.HasNameText) {
			ReplaceNameText(_newModeContent.NameText);
		}
	}


	/// <summary>
	/// With no active content the item cannot be confirmed.
	/// </summary>
	protected override bool IsConfirmable  {
		get {
			TModeContent a__activeModeContent = ActiveModeContent;
			if (null == a__activeModeContent) {
				return false;
			}

			return a__activeModeContent.IsConfirmable;
		}
	}

	bool HasHorizontalAxis  {
		get {
			TModeContent a__activeModeContent = ActiveModeContent;
			if (null == a__activeModeContent) {
				return false;
			}

			return a__activeModeContent.HasHorizontalAxis;
		}
	}
	bool HasVerticalAxis  {
		get {
			TModeContent a__activeModeContent = ActiveModeContent;
			if (null == a__activeModeContent) {
				return false;
			}

			return a__activeModeContent.HasVerticalAxis;
		}
	}

	/// <summary>
	/// With no active content the move request is dropped.
	/// </summary>
	void SetOnMoveEvent(bool _bPositive)
	{
		TModeContent a__activeModeContent = ActiveModeContent;
		if (null == a__activeModeContent) {
			return;
		}

		a__activeModeContent.RequestSetOnMoveEvent(_bPositive);
	}

	// Routes moves along an axis without a neighbouring selectable to the active content.
	public override void OnMove(AxisEventData eventData)
	{
		// While the master panel blocks input or animates, moves are swallowed and not even passed
		// to the base.
		if (!MasterPanelAllowsInput || MasterPanel.IsAnimating) {
			return;
		}

		// An inactive or non-interactable item falls back to ordinary Selectable movement.
		if (!IsActive() || !IsInteractable()) {
			base.OnMove(eventData);
			return;
		}

		switch (eventData.moveDir) {
		// Any other direction, such as None, is ignored and never reaches the base.
		default:
			return;
		// Left and Down send false, Right and Up send true. For example, a slider content with a
		// horizontal axis under automatic navigation gets Right as RequestSetOnMoveEvent(true),
		// because FindSelectableOnRight returns null.
		case MoveDirection.Left:
			if (HasHorizontalAxis) {
				if (null == FindSelectableOnLeft()) {
					SetOnMoveEvent(false);
					return;
				}
			}
			break;
		case MoveDirection.Right:
			if (HasHorizontalAxis) {
				if (null == FindSelectableOnRight()) {
					SetOnMoveEvent(true);
					return;
				}
			}
			break;
		case MoveDirection.Up:
			if (HasVerticalAxis) {
				if (null == FindSelectableOnUp()) {
					SetOnMoveEvent(true);
					return;
				}
			}
			break;
		case MoveDirection.Down:
			if (HasVerticalAxis) {
				if (null == FindSelectableOnDown()) {
					SetOnMoveEvent(false);
					return;
				}
			}
			break;
		}

		base.OnMove(eventData);
	}

	public override Selectable FindSelectableOnLeft()
	{
		// Adding lateral behavior.
		if (navigation.mode == Navigation.Mode.Automatic && HasHorizontalAxis) {
			// Returning null under automatic navigation is what makes OnMove route the press to
			// the content; explicit navigation modes keep their configured targets.
			return null;
		}

		return base.FindSelectableOnLeft();
	}
	public override Selectable FindSelectableOnRight()
	{
		// Adding lateral behavior.
		if (navigation.mode == Navigation.Mode.Automatic && HasHorizontalAxis) {
			return null;
		}

		return base.FindSelectableOnRight();
	}
	public override Selectable FindSelectableOnUp()
	{
		// Adding lateral behavior.
		if (navigation.mode == Navigation.Mode.Automatic && HasVerticalAxis) {
			return null;
		}

		return base.FindSelectableOnUp();
	}
	public override Selectable FindSelectableOnDown()
	{
		// Adding lateral behavior.
		if (navigation.mode == Navigation.Mode.Automatic && HasVerticalAxis) {
			return null;
		}

		return base.FindSelectableOnDown();
	}

	protected override void DoResetTransitionStates()
	{
		base.DoResetTransitionStates();

		// Resets every content's transition, not only the active one's, skipping null slots and
		// contents without a transition.
		for (int i = 0; i < m_modeContentItemArray.Length; ++ i) {
			if (null == m_modeContentItemArray[i]) {
				continue;
			}

			if (!m_modeContentItemArray[i].HasSelectableExternalTransition) {
				continue;
			}

			m_modeContentItemArray[i].SelectableExternalTransition.RequestResetTransitionStates();
		}
	}

	protected override void OnCreate()
	{
		// Create all content items.
		for (int i = 0; i < m_modeContentItemArray.Length; ++ i) {
			// Each content receives the list panel before its own creation runs.
			m_modeContentItemArray[i].Create(ListPanel);

			// Auto-populate the Active Mode.
			ActiveMode = ModeDefault;
		}

		// The base creation runs after all contents exist and a mode is active.
		base.OnCreate();
	}

	protected override void DoDispose()
	{
		// Each content is disposed with the item, and the array is then dropped.
		if (null != m_modeContentItemArray) {
			for (int i = 0; i < m_modeContentItemArray.Length; ++ i) {
				if (null != m_modeContentItemArray[i]) {
					m_modeContentItemArray[i].Dispose();
					m_modeContentItemArray[i] = null;
				}
			}
			m_modeContentItemArray = null;
		}

		base.DoDispose();
	}
}
