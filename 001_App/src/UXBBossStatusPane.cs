/*
 * One boss's pane: on top of the inherited HP-ratio gauge it adds a name label and a visibility
 * switch bound to its GameObject's own active flag. Creation raises the label when enhanced text
 * legibility is on, then hides the pane until it is used.
 */
using UnityEngine;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using App;
using App.Core;
using Rensaren.GameFrame;

public class UXBBossStatusPane : UXDeltaHPRatioGaugeController
{
	[SerializeField]
	private UXFormattedText m_bossNameText;

	public bool IsActive
	{
		get => gameObject.activeSelf;
		set => gameObject.SetActive(value);
	}

	public void SetBossName(string _sBossName) => m_bossNameText.SetTextBasic(_sBossName);

	protected override bool RunCreateOnAwake => false;

	[SerializeField]
	private int m_enhancedLegibilityBossNameTextYOffset = 10;

	protected override void OnCreate()
	{
		base.OnCreate();

		m_bossNameText.Create();

		if (PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility)
		{
			// The offset is applied on each creation and is relative to the label's current local
			// position.
			m_bossNameText.transform.DeltaLocalPositionY(m_enhancedLegibilityBossNameTextYOffset);
		}

		IsActive = false;
	}

	protected override void DoDispose()
	{
		if (null != m_bossNameText)
		{
			m_bossNameText.Dispose();
			m_bossNameText = null;
		}

		base.DoDispose();
	}
}
