/*
 * Shows the key sprites for one default key type in a UXTextKeySprite and tints its text with an
 * enabled or disabled colour. Content comes from the persistent UI controller's
 * KeySpriteController, optionally with input rebinding applied. It is generated on create and
 * again on each RequestKeySpriteRefresh. m_createAutomatically decides whether creation runs on
 * Awake.
 */
using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

[RequireComponent(typeof(UXTextKeySprite))]
public sealed class UXSingleKeySpriteController : UXBehaviour, IUXKeySpriteRefreshable
{
	[SerializeField]
	private DataTableHelpBarDefaultKeyType.ID m_defaultKeyTypeID = DataTableHelpBarDefaultKeyType.ID.NONE;

	[SerializeField]
	private Color m_enabledColor = Color.white;

	[SerializeField]
	private Color m_disabledColor = new Color(1f, 1f, 1f, 0.5f);

	/// <summary>
	/// The value starts true, so creation applies the enabled colour. It is cached so the setter
	/// can skip redundant recolouring.
	/// </summary>
	private bool m_bIsEnabledCached = true;

	[SerializeField]
	private bool m_replaceContentInputRebinding;

	[SerializeField]
	private bool m_createAutomatically;

	private UXTextKeySprite m_textKeySprite;

	private void RefreshContent()
	{
		CacheReferences();
		DataTableKeySpriteType.ID[] keySpriteContent = CartridgeBase<PersistentUIControllerGF>.Instance.KeySpriteController.GenerateKeySpriteContent(m_defaultKeyTypeID, m_replaceContentInputRebinding);
		m_textKeySprite.SetKeyTextContent(keySpriteContent);
	}

	public void RequestKeySpriteRefresh()
	{
		RefreshContent();
	}

	public bool IsEnabled
	{
		get
		{
			return m_bIsEnabledCached;
		}
		set
		{
			// Recolouring only happens on a real change. Because it touches m_textKeySprite, that
			// reference must already be cached.
			if (m_bIsEnabledCached != value)
			{
				m_bIsEnabledCached = value;
				ReflectIsEnabled();
			}
		}
	}

	private void ReflectIsEnabled()
	{
		m_textKeySprite.Text.color = ((!m_bIsEnabledCached) ? m_disabledColor : m_enabledColor);
	}

	protected override bool RunCreateOnAwake => m_createAutomatically;

	protected override void OnCacheReferences()
	{
		base.OnCacheReferences();
		// The text component is fetched only when both DataTable and PersistentUIControllerGF
		// exist. Otherwise it stays null and only an error is logged.
		if (!CartridgeBase<DataTable>.isInstancing)
		{
			Debug.LogError("DataTable is necessary!");
		}
		else if (!CartridgeBase<PersistentUIControllerGF>.isInstancing)
		{
			Debug.LogError("PersistentUIControllerGF is necessary!");
		}
		else if (null == m_textKeySprite)
		{
			m_textKeySprite = GetComponent<UXTextKeySprite>();
		}
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		m_textKeySprite.Create();
		// The colour is applied explicitly at creation, because the IsEnabled setter acts only on
		// changes.
		ReflectIsEnabled();
		RefreshContent();
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		if (null != m_textKeySprite)
		{
			m_textKeySprite.Dispose();
			m_textKeySprite = null;
		}
	}
}
