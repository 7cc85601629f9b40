/*
 * Drives a shortcut icon whose sprite state follows the buddy-or-action mode and whose look
 * follows two flags. Each setter stores its value and calls ReflectState. That hides the icon and
 * key sprite while the buddy is locked, and greys the icon only when the mode is Action and the
 * action is unavailable. Before creation ReflectState returns early, and OnCreate applies the
 * stored values.
 */
using UnityEngine;
using App;

/// <summary>
/// UXBBuddyActionShortcut的状态：buddy action ON/OFF
/// 会根据是buddy还是action切换贴图
/// </summary>
public sealed class UXBBuddyActionShortcutIcon : UXSpriteSetStateImage, IUXKeySpriteRefreshable
{
	private static readonly Color m_ActionAvailableIconColor = Color.white;

	[SerializeField]
    private Color m_actionUnavailableIconColor = ColorUtils.ColorFromRGB(78, 78, 78);

    [SerializeField]
	private UXSingleKeySpriteController m_keySprite;

	public App.BuddyOrAction BuddyOrActionMode
	{
		get => (App.BuddyOrAction)State;
		set
		{
			State = (int)value;
			ReflectState();
		}
	}

    /// <summary>
    /// Both flags start true, so a new icon is usable.
    /// </summary>
    private bool m_bIsIsBuddyUnlocked = true;
	public bool IsBuddyUnlocked
	{
		get => m_bIsIsBuddyUnlocked;
		set
		{
			if (m_bIsIsBuddyUnlocked == value)
			{
				return;
			}
			m_bIsIsBuddyUnlocked = value;
			ReflectState();
		}
	}

    private bool m_bIsIsActionAvailable = true;
	public bool IsActionAvailable
	{
		get => m_bIsIsActionAvailable;
		set
		{
			if (m_bIsIsActionAvailable == value)
			{
				return;
			}
			m_bIsIsActionAvailable = value;
			ReflectState();
		}
	}

	public bool IsUsable
	{
		get
		{
			if (!m_bIsIsBuddyUnlocked)
			{
				return false;
			}

			if (!m_bIsIsActionAvailable)
			{
				return false;
			}

			return true;
		}
	}

	private void ReflectState()
	{
		if (!IsCreated)
		{
			return;
		}
		// Availability matters only in Action mode: in any other mode the icon stays white even
		// when the flag is false.
		var bIsActionAvailable = m_bIsIsActionAvailable || App.BuddyOrAction.Action != BuddyOrActionMode;
		Image.gameObject.SetActive(m_bIsIsBuddyUnlocked);
		Image.color = bIsActionAvailable ? m_ActionAvailableIconColor : m_actionUnavailableIconColor;
		m_keySprite.gameObject.SetActive(m_bIsIsBuddyUnlocked);
	}

	public void RequestKeySpriteRefresh()
	{
		m_keySprite?.RequestKeySpriteRefresh();
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();

		m_keySprite.Create();

		ReflectState();
	}

	protected override void DoDispose()
	{
		if (null != m_keySprite)
		{
			m_keySprite.Dispose();
			m_keySprite = null;
		}

		base.DoDispose();
	}
}
