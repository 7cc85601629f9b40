/*
 * Base for the content items a modal list item switches between. Every capability defaults to
 * absent: no external transition, no name text, not confirmable, no axes, and a move request that
 * does nothing, so a subclass overrides only what it has. Creation does not run on Awake. The
 * owner calls Create with the list panel, which is stored before the base Create runs so OnCreate
 * overrides can already read ListPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class UXJKSCommonModalContentItemBase : UXFormattedComponent
{
	IUXJKSCommonListPanel m_listPanel;

	public bool IsActive  {
		get {
			return gameObject.activeSelf;
		} set {
			gameObject.SetActive(value);
		}
	}

	public virtual UXSelectableExternalTransitionBase SelectableExternalTransition  {
		get {
			return null;
		}
	}
	/// <summary>
	/// True only when a subclass overrides SelectableExternalTransition and returns a non-null
	/// value.
	/// </summary>
	public bool HasSelectableExternalTransition  {
		get {
			return (null != SelectableExternalTransition);
		}
	}
	public virtual bool IsConfirmable {
		get {
			return false;
		}
	}

	public virtual TextMeshProUGUI NameText  {
		get {
			return null;
		}
	}
	public bool HasNameText  {
		get {
			return (null != NameText);
		}
	}

	public virtual bool HasHorizontalAxis  {
		get {
			return false;
		}
	}
	public virtual bool HasVerticalAxis  {
		get {
			return false;
		}
	}
	public virtual void RequestSetOnMoveEvent(bool _bPositive)
	{}

	/// <summary>
	/// Sealed as false so no subclass can restore creation on Awake; creation waits for
	/// Create(IUXJKSCommonListPanel).
	/// </summary>
	protected sealed override bool RunCreateOnAwake  {
		get {
			return false;
		}
	}
	protected IUXJKSCommonListPanel ListPanel  {
		get {
			return m_listPanel;
		}
	}

	public void Create(IUXJKSCommonListPanel _listPanel)
	{
		m_listPanel = _listPanel;
		Create();
	}
	protected override void OnCreate()
	{
		base.OnCreate();
	}
	protected override void DoDispose()
	{
		m_listPanel = null;
		base.DoDispose();
	}
}
