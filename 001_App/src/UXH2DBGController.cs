/*
 * Remembers the sprite the image has at creation as its default. It shows the effect object only
 * while the current sprite is that default, and it checks this again on every sprite change
 * through OnSetSprite. ResetToDefaultSprite puts the default back.
 */
using UnityEngine;
using App;

public class UXH2DBGController : UXFormattedImage
{
	#region UI Components

	[SerializeField]
	private GameObject m_effectParent;

	private Sprite m_defaultSprite;

	#endregion UI Components

	#region Public interfaces

	public bool IsActive
	{
		get => this.gameObject.activeSelf;
		set => this.gameObject.SetActive(value);
	}

	public void ResetToDefaultSprite()
	{
		// Skips the assignment when the default is already set, so the OnSetSprite path does not
		// run.
		if (Sprite == m_defaultSprite)
		{
			return;
		}

		Sprite = m_defaultSprite;
	}

	#endregion Public interfaces

	#region Internal assets

	private bool IsEffectActive
	{
		get => this.m_effectParent.activeSelf;
		set => this.m_effectParent.SetActive(value);
	}

	#endregion Internal assets

	#region Init and Dispose

	protected override void OnSetSprite()
	{
		base.OnSetSprite();
		IsEffectActive = (m_defaultSprite == Sprite);
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();

		// The default is captured once, from whatever sprite is assigned when OnCreate runs.
		// RunCreateOnAwake is false, so that sprite depends on when Create is called.
		m_defaultSprite = Sprite;
	}

	protected override void DoDispose()
	{
		m_defaultSprite = null;
		
		base.DoDispose();
	}

	#endregion Init and Dispose
}
