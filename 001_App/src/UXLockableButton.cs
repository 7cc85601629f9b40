/*
 * A button that mirrors its lock state onto other IUXLockable components found on a search
 * transform, which defaults to its own transform. Highlighting unlocks and returning to normal
 * locks, and each IsLocked change is pushed to the collected components by ReflectLocks. While
 * KeepLocked is set, the setter does nothing. AutoPopulate runs during creation and leaves the
 * button itself out, and ReflectLocks runs again at creation and at Start. Finish cascades to the
 * collected components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class UXLockableButton : UXEventButton, IUXLockable, IUXLockableMaster
{
	[SerializeField]
	Transform m_childSearchBasis;

	IUXLockable[] m_lockableArray;

	[SerializeField]
	[InspectorReadOnly]
	// No editor script for updating this.  It's purely for adding lock while developing (since, purposefully, some lockable components will automatically unlock, initially, at Create()).
	bool m_keepLocked;

	/// <summary>
	/// Starts locked, so collected components are locked at creation until a highlight unlocks
	/// them.
	/// </summary>
	protected bool m_bIsLocked = true;

	public bool IsLocked  {
		get {
			return m_bIsLocked;
		} set {
			// With KeepLocked set, every assignment is ignored, whichever value it carries, so the
			// current state stays and nothing is reflected.
			if (m_keepLocked) {
				return;
			}
			m_bIsLocked = value;
			ReflectLocks();
		}
	}



	public virtual void Finish()
	{
		FinishChildren();
	}
	public void AutoPopulate()
	{
		if (null == m_childSearchBasis) {
			m_childSearchBasis = transform;
		}

		// GetComponents looks only at the basis object itself, not its children.
		IUXLockable[] a__lockableChildArray = m_childSearchBasis.GetComponents<IUXLockable>();


		// Never allow a lock to populate itself.
		a__lockableChildArray = a__lockableChildArray.Remove(this);


		// If nothing other than this button is found, an earlier array is kept, not cleared.
		if ((null != a__lockableChildArray) && (a__lockableChildArray.Length > 0)) {
			m_lockableArray = a__lockableChildArray;
		}

		ReflectLocks();
	}
	public virtual void ReflectLocks()
	{
		if (null != m_lockableArray) {
			m_lockableArray.ForEach(delegate(IUXLockable _lockable) {
				_lockable.IsLocked = m_bIsLocked;
			});
		}
	}
	public void FinishChildren()
	{
		if (null != m_lockableArray) {
			m_lockableArray.ForEach(delegate(IUXLockable _lockable) {
				_lockable.Finish();
			});
		}
	}
	public bool KeepLocked  {
		get {
			return m_keepLocked;
		} set {
			m_keepLocked = value;
		}
	}
	/// <summary>
	/// Counts as selected while KeepLocked is set.
	/// </summary>
	public override bool IsSelectedForAnySelected  {
		get {
			return base.IsSelectedForAnySelected || KeepLocked;
		}
	}

	protected override void Start()
	{
		base.Start();
		ReflectLocks();
	}

	protected override void MakeHighlight()
	{
		IsLocked = false;
		base.MakeHighlight();
	}
	protected override void MakeNormal()
	{
		IsLocked = true;
		base.MakeNormal();
	}
	protected override void OnCreate()
	{
		base.OnCreate();

		AutoPopulate();
		ReflectLocks();
	}
	protected override void DoDispose()
	{
		// Collected components are only dereferenced here, not disposed or finished.
		base.DoDispose();
		m_childSearchBasis = null;
		if (null != m_lockableArray) {
			for (int i = 0; i < m_lockableArray.Length; ++ i) {
				if (null != m_lockableArray[i]) {
					m_lockableArray[i] = null;
				}
			}
			m_lockableArray = null;
		}
	}
}
