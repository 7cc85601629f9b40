/*
 * Animated on/off pane that shows a present's sprite, loaded from the asset address in the
 * talk-event present data table. IsLoading lets callers wait for the load to finish. The pane must
 * be created explicitly, and creating it also creates the sprite image.
 */
using UnityEngine;
using App;

public sealed class UXEPresentPane : UXPlayOnOffAnimatorAutoDisable {
	[SerializeField]
	UXAddressableSpriteImage m_masterSpriteImage;

	public void LoadPresentID (App.DataTableTalkEventPresent.ID _ePresentID) {
		var dataTable = DataTableExtensions.GetDataTable ().GetTable<App.DataTableTalkEventPresent> ();
		m_masterSpriteImage.LoadSpriteAtAddress (dataTable.Data (_ePresentID).assetAddress);
	}

	public bool IsLoading {
		get {
			return m_masterSpriteImage.IsLoading;
		}
	}

	protected override bool RunCreateOnAwake {
		get {
			return false;
		}
	}

	protected override void OnCreate () {
		base.OnCreate ();

		m_masterSpriteImage.Create ();
	}

	protected override void DoDispose () {
		if (null != m_masterSpriteImage) {
			m_masterSpriteImage.Dispose ();
			m_masterSpriteImage = null;
		}

		base.DoDispose ();
	}
}
