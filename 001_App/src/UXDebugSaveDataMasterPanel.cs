/*
 * Drives the save-data debug screen as a master panel whose sub-panels are the Panel values before
 * Max. On creation it sets up panel properties and waits until the game frame reports everything
 * ready. It then fades in and activates the top panel when the fade completes, or activates it at
 * once when the fader shows no filler. The persistent help bar is hidden if present and visible,
 * and sub-panels switch screens through RequestChangeActivePanel.
 */
using App.UI;
using UnityEngine;
using Cysharp.Threading.Tasks;
using TMPro;
using App.Core;
using DG.Tweening;
using UnityEngine.UI;

public class UXDebugSaveDataMasterPanel : UXMasterPanel
{
	public override int SubPanelCount { get { return (int)Panel.Max; } }

	private const float DURATION = 1f;
	
	protected override void OnCreate()
	{
		base.OnCreate();
		AsyncInitialize().Forget();
	}

	private async UniTaskVoid AsyncInitialize()
	{
		await SetupPanelProperties();

		await UniTask.WaitUntil(() => Rensaren.GameFrame.GameFrame.IsAllReady());

		//フェードインの処理の作成
		Rensaren.GameFrame.Cartridge.Fader fader = Rensaren.GameFrame.GameFrame.GetCartridge<Rensaren.GameFrame.Cartridge.Fader>();
		// A filler approximately black fades in from black; any other filler color fades in from
		// white.
		if(fader.IsFillerActive == true)
        {
			if (MathUtils.Approximately(fader.FillerColor, Color.black) == true)
			{
				fader.FadeInBlack(DURATION, () => { CompleteInitialize();  });
			}
			else
			{
				fader.FadeInWhite(DURATION, () => { CompleteInitialize(); });
			}
		}
		else
        {
			CompleteInitialize();
		}

		// Runs without waiting for the fade callback, so the help bar is hidden while the fade is
		// still going.
		App.Core.PersistentUIControllerGF persistentUIControllerGF = Rensaren.GameFrame.GameFrame.GetCartridge<App.Core.PersistentUIControllerGF>();
		if (persistentUIControllerGF.PersistentUIController != null && persistentUIControllerGF.PersistentUIController.IsHelpBarVisible == true)
		{
			persistentUIControllerGF.PersistentUIController.IsHelpBarVisible = false;
		}
	}

	private void CompleteInitialize()
	{
		ChangeActivePanel(0, null, true, false);
	}

	public void RequestChangeActivePanel(Panel panel)
	{
		ChangeActivePanel((int)panel, null, true, false);
	}

	/// <summary>
	/// セーブデータデバッグのサブパネル
	/// </summary>
	public enum Panel
	{
		TopPanel,
		/// <summary>ミッション進行くん</summary>
		MissionProgress,
		/// <summary>トーク鑑賞くん</summary>
		TalkEventProgress,

		/// <summary>
		/// Max counts the panels and SubPanelCount uses it, so new panels go before it.
		/// </summary>
		Max,
	}
}
