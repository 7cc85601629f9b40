/*
 * Builds and tears down the in-game HUD as one unit. A caller passes the GameManager and
 * WorldObjects to Create, which stores them before the base Create, so that OnCreate can hand them
 * to the panes; OnCreate then builds the aspect fitter and each pane in a fixed order and makes
 * the HUD visible. DoDispose disposes them in the reverse of that order and clears every
 * reference. Hiding only changes the CanvasGroup alpha, so every pane keeps running while hidden.
 */
using App;
using App.Core;
using UnityEngine;

/// <summary>
/// 【B】プレイ中に出てくるUI。体力ゲージとか。
/// Holds every in-game HUD pane: player and party status, remaining time, gold, boss gauges, buddy
/// shortcuts and triggers, buddy items, damage numbers, lock-on marks, continue icons and the
/// statement display. It creates them in order and hides or shows them together.
/// </summary>
public sealed class UXBInGameUIController : UXFormattedComponent, IUXKeySpriteRefreshable
{
	[SerializeField] private UXBPlayerStatusPane m_playerStatusPane = default;
	[SerializeField] private UXBPartyStatusPane m_partyStatusPane = default;
	[SerializeField] private UXBRemainingTimeCounter m_remainingTimeCounter = default;
	[SerializeField] private UXBMissionGoldCounter m_missionGoldCounter = default;
	[SerializeField] private UXBBossGroupPane m_bossGroupPane = default;
	[SerializeField] private UXBBuddyActionShortcutPane m_buddyActionShortcutPane = default;
	[SerializeField] private UXBBuddyActionTriggerPane m_buddyActionTriggerPane = default;
	[SerializeField] private UXBBuddyItemPane m_buddyItemPane = default;
	[SerializeField] private UXBDamageDisplayController m_damageDisplayController = default;
	[SerializeField] private UXBLockOnMarkerPane m_lockOnMarkerPane = default;
	[SerializeField] private UXBContinueIconController m_continueIconController = default;
	[SerializeField] private UXBStatementDisplayPane m_statementDisplayPane = default;

	/// <summary>
	/// Hides or shows the whole HUD without stopping it.
	/// </summary>
	[SerializeField] private CanvasGroup m_canvasGroup = default;

	/// <summary>
	/// Fits the HUD to 16:9 (standard) or to the screen's own ratio.
	/// </summary>
	[SerializeField] private UXJKSNativeOrStandardAspectRatioFitter m_aspectRatioFitter = default;

	/// <summary>
	/// Set by Create(GameManager, WorldObjects) before OnCreate reads them; null again after
	/// DoDispose.
	/// </summary>
	private GameManager m_gameManager;
	private WorldObjects m_worldObjects;

	public UXBPlayerStatusPane PlayerStatusPane => m_playerStatusPane;
	public UXBPartyStatusPane PartyStatusPane => m_partyStatusPane;
	public UXBRemainingTimeCounter RemainingTimeCounter => m_remainingTimeCounter;
	public UXBMissionGoldCounter MissionGoldCounter => m_missionGoldCounter;
	public UXBBossGroupPane BossGroupPane => m_bossGroupPane;
	public UXBBuddyActionShortcutPane BuddyActionShortcutPane => m_buddyActionShortcutPane;
	public UXBBuddyActionTriggerPane BuddyActionTriggerPane => m_buddyActionTriggerPane;
	public UXBBuddyItemPane BuddyItemPane => m_buddyItemPane;
	public UXBDamageDisplayController DamageDisplayController => m_damageDisplayController;
	public UXBLockOnMarkerPane LockOnMarkerPane => m_lockOnMarkerPane;
	public UXBStatementDisplayPane StatementDisplayPane => m_statementDisplayPane;

	/// <summary>
	/// Records the last request even when there is no CanvasGroup, so IsVisible can then be true or
	/// false while nothing on screen changes.
	/// </summary>
	private bool m_bIsVisible = true;
	public bool IsVisible => m_bIsVisible;

	public void RequestSetVisible(bool _bIsVisible)
	{
		m_bIsVisible = _bIsVisible;

		if (null != m_canvasGroup)
		{
			// Only the alpha changes; the group's interactable and raycast settings are left as
			// they are.
			m_canvasGroup.alpha = _bIsVisible ? 1f : 0f;
		}
	}

	public void RequestShowContinueIconCount(int _nCount, bool _bForceRefresh = false)
	{
		m_continueIconController.RequestShowIconCount(_nCount, _bForceRefresh);
	}

	public bool IsAspectRatioStandard
	{
		get
		{
			// With no fitter the HUD reports standard mode, and the setter below does nothing.
			return (null == m_aspectRatioFitter) || m_aspectRatioFitter.IsStandardMode;
		}
		set
		{
			if (null != m_aspectRatioFitter)
			{
				m_aspectRatioFitter.IsStandardMode = value;
			}
		}
	}

	public void RequestKeySpriteRefresh()
	{
		// Only these three panes take key sprite refreshes; the other panes are not told.
		m_buddyActionShortcutPane?.RequestKeySpriteRefresh();
		m_buddyActionTriggerPane?.RequestKeySpriteRefresh();
		m_buddyItemPane?.RequestKeySpriteRefresh();
	}

	/// <summary>
	/// Creation waits for Create(GameManager, WorldObjects) instead of Awake, because the panes
	/// need the manager and the world objects.
	/// </summary>
	protected override bool RunCreateOnAwake => false;

	public void Create(GameManager _gameManager, WorldObjects _worldObjects)
	{
		m_gameManager = _gameManager;
		m_worldObjects = _worldObjects;
		// The fields are set first because OnCreate passes them on to the panes.
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		if (null != m_aspectRatioFitter)
		{
			m_aspectRatioFitter.Create();
		}

		// The player pane gets the player parameter collection from WorldObjects, so a null
		// m_worldObjects here throws.
		m_playerStatusPane.Create(m_gameManager, m_worldObjects.playerParameterCollection);
		m_partyStatusPane.Create(m_gameManager);
		m_remainingTimeCounter.Create(m_gameManager);
		m_missionGoldCounter.Create(m_gameManager);
		// The boss, damage, lock-on, continue icon and statement panes take no manager when
		// created.
		m_bossGroupPane.Create();
		m_buddyActionShortcutPane.Create(m_gameManager);
		m_buddyActionTriggerPane.Create(m_gameManager);
		m_buddyItemPane.Create(m_gameManager);
		m_damageDisplayController.Create();
		m_lockOnMarkerPane.Create();
		m_continueIconController.Create();
		m_statementDisplayPane.Create();

		// Each creation starts visible, whatever visibility was requested before.
		RequestSetVisible(true);
	}

	protected override void DoDispose()
	{
		// Reverse of the OnCreate order; each reference is nulled after its dispose, so a second
		// DoDispose skips it.
		if (null != m_statementDisplayPane) { m_statementDisplayPane.Dispose(); m_statementDisplayPane = null; }
		if (null != m_continueIconController) { m_continueIconController.Dispose(); m_continueIconController = null; }
		if (null != m_lockOnMarkerPane) { m_lockOnMarkerPane.Dispose(); m_lockOnMarkerPane = null; }
		if (null != m_damageDisplayController) { m_damageDisplayController.Dispose(); m_damageDisplayController = null; }
		if (null != m_buddyItemPane) { m_buddyItemPane.Dispose(); m_buddyItemPane = null; }
		if (null != m_buddyActionTriggerPane) { m_buddyActionTriggerPane.Dispose(); m_buddyActionTriggerPane = null; }
		if (null != m_buddyActionShortcutPane) { m_buddyActionShortcutPane.Dispose(); m_buddyActionShortcutPane = null; }
		if (null != m_bossGroupPane) { m_bossGroupPane.Dispose(); m_bossGroupPane = null; }
		if (null != m_missionGoldCounter) { m_missionGoldCounter.Dispose(); m_missionGoldCounter = null; }
		if (null != m_remainingTimeCounter) { m_remainingTimeCounter.Dispose(); m_remainingTimeCounter = null; }
		if (null != m_partyStatusPane) { m_partyStatusPane.Dispose(); m_partyStatusPane = null; }
		if (null != m_playerStatusPane) { m_playerStatusPane.Dispose(); m_playerStatusPane = null; }
		if (null != m_aspectRatioFitter) { m_aspectRatioFitter.Dispose(); m_aspectRatioFitter = null; }

		// The CanvasGroup is only dropped, not disposed.
		m_canvasGroup = null;
		m_gameManager = null;
		m_worldObjects = null;

		base.DoDispose();
	}
}
