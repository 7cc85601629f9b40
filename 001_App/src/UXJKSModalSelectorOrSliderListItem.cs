/*
 * Binds the mode list item to three modes: selector, slider and lock. Their integer values index
 * the serialized content array, and Selector is the default. Each Refresh method first activates
 * its mode, then hands the datum to that mode's content cast to its concrete type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class UXJKSModalSelectorOrSliderListItem : UXJKSModalListItem<UXJKSModalSelectorOrSliderListItem.Mode, UXJKSCommonModalContentItemBase>
{
	public enum Mode
	{
		Selector,
		Slider,
		Lock,

		/// <summary>
		/// Count follows Lock, so it equals 3; Undefined and Default come after it with explicit
		/// values and do not change it.
		/// </summary>
		Count,
		Undefined = -1,
		Default = Selector
	}

	const int c_nModeCount = ((int) Mode.Count);



	protected override int ModeCount {
		get {
			return c_nModeCount;
		}
	}
	protected override Mode ModeUndefined  {
		get {
			return Mode.Undefined;
		}
	}
	protected override Mode ModeDefault  {
		get {
			return Mode.Default;
		}
	}

	public void RefreshAsSelector(IUXJKSSelectorModalContentDatum _datum)
	{
		// The mode is set first. The cast below yields null if the slot holds a different content
		// type, so the array order follows the enum.
		ActiveMode = Mode.Selector;

		(GetModeContent(Mode.Selector) as UXJKSSelectorModalContentItem).SetDatum(_datum);
	}
	public void RefreshAsSlider(IUXJKSSliderModalContentDatum _datum)
	{
		ActiveMode = Mode.Slider;

		(GetModeContent(Mode.Slider) as UXJKSSliderModalContentItem).SetDatum(_datum);
	}
	public void RefreshAsLock(IUXJKSLockModalContentDatum _datum)
	{
		ActiveMode = Mode.Lock;

		(GetModeContent(Mode.Lock) as UXJKSLockModalContentItem).SetDatum(_datum);
	}
}
