/*
 * Shows a photo-mode help pane with a title and a fixed row of camera-control help cells. Each
 * cell kind maps to a text ID and one or more key IDs. OnCreate sets up the title and every cell,
 * then fills the cells from that map; RequestKeySpriteRefresh repeats the fill so the key icons
 * can be redrawn later. Cell slot i always corresponds to HelpCell value i. DoDispose releases the
 * cells and the title before calling the base dispose.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>フォトモードのカメラ操作ヘルプ欄。</summary>
public sealed class UXBPhotoModeCameraHelpPane : UXSlavePanel, IUXKeySpriteRefreshable
{
	//--------
	// インスペクタパラメータ

	[SerializeField] private UXDataTableText m_titleText = null;
	/// <summary>
	/// Must hold at least HelpCellCount cells in HelpCell order, because both loops index it
	/// directly by the enum value.
	/// </summary>
	[SerializeField] private UXHelpBarCell[] m_helpCellArray = null;
	
	//--------
	// 非公開props

	//--------
	// 非公開定数

	/// <summary>ヘルプバーのセルの数。</summary>
	private const int HelpCellCount = (int)HelpCell.Count;
	/// <summary>
	/// Every HelpCell below Count needs an entry here, or the lookup in ReflectHelpCellContent
	/// throws KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<HelpCell, UXHelpCellDatum> m_helpCellData = new Dictionary<HelpCell, UXHelpCellDatum>
	{
		{
			HelpCell.MoveCamera,
			new UXHelpCellDatum(
				App.DataTableText.ID.BattlePhotoMode_MoveCamera,
				new []{ App.DataTableHelpBarDefaultKeyType.ID.LeftAnalog }
			)
		},
		{
			HelpCell.RotateCamera,
			new UXHelpCellDatum(
				App.DataTableText.ID.BattlePhotoMode_RotateCamera,
				new []{ App.DataTableHelpBarDefaultKeyType.ID.RightAnalog }
			)
		},
		{
			HelpCell.Roll,
			new UXHelpCellDatum(
				App.DataTableText.ID.BattlePhotoMode_Roll,
				new []{ App.DataTableHelpBarDefaultKeyType.ID.ButtonL1, App.DataTableHelpBarDefaultKeyType.ID.ButtonR1 }
			)
		},
		{
			HelpCell.Zoom,
			new UXHelpCellDatum(
				App.DataTableText.ID.BattlePhotoMode_Zoom,
				new []{ App.DataTableHelpBarDefaultKeyType.ID.ButtonL2, App.DataTableHelpBarDefaultKeyType.ID.ButtonR2 }
			)
		},
		{
			HelpCell.MovementSpeed,
			new UXHelpCellDatum(
				App.DataTableText.ID.BattlePhotoMode_MovementSpeed,
				new []{ App.DataTableHelpBarDefaultKeyType.ID.PadVertical }
			)
		},
	};
	
	//--------
	// 公開props
	
	/// <inheritdoc />
	public override bool IsActive
	{
		set
		{
			// The base setter runs first; hiding the pane leaves the SE request flag as it was.
			base.IsActive = value;
			// 表示時はSE再生要求を有効にする。
			if (value)
			{
				App.Core.SoundPlayerGF.EnableSERequests = true;
			}
		}
	}

	//--------
	// メソッド

	/// <summary>ヘルプセルの内容を、<see cref="m_helpCellData"/>からUIへ反映する。</summary>
	private void ReflectHelpCellContent()
	{
		for (int i = 0; i < HelpCellCount; i++)
		{
			var helpCell = (HelpCell)i;
			// For example, i = 2 casts to Roll, whose datum carries two keys, L1 and R1.
			var cellDatum = m_helpCellData[helpCell];

			m_helpCellArray[i].RefreshFromDatum(cellDatum);
		}
	}
	
	//--------
	// 公開メソッド

	/// <inheritdoc />
	public void RequestKeySpriteRefresh()
	{
		ReflectHelpCellContent();
	}

	//--------
	// 非公開メソッド
	
	//--------
	// Mono継承

	/// <inheritdoc />
	protected override void OnCreate()
	{
		base.OnCreate();

		// タイトルの初期化
		m_titleText.Create();

		// 読みやすくするオプション有効なら、最小フォントサイズ拘束
		if (App.Core.PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility)
		{
			m_titleText.ConstrainMinimumFontSize(28);
		}

		// ヘルプセルの初期化
		for (int i = 0; i < HelpCellCount; i++)
		{
			m_helpCellArray[i].Create();
			m_helpCellArray[i].ConstrainExplanationTextEnhancedLegibilityMinimumFontSize(28);
		}
		// ヘルプセルの内容はここで反映しておく。
		ReflectHelpCellContent();
	}
	
	/// <inheritdoc />
	protected override void DoDispose()
	{
		// ヘルプセルの破棄
		if (null != m_helpCellArray)
		{
			for (int i = 0; i < HelpCellCount; i++)
			{
				// Null slots are skipped, so disposing a partly assigned array does not throw.
				if (null == m_helpCellArray[i]) { continue; }

				m_helpCellArray[i].Dispose();
				m_helpCellArray[i] = null;
			}
			m_helpCellArray = null;
		}

		// タイトルの破棄
		if (null != m_titleText)
		{
			m_titleText.Dispose();
			m_titleText = null;
		}

		// 継承元の処理を実行する
		base.DoDispose();
	}
	
	//--------
	// 非公開型

	/// <summary>ヘルプバーのセルの種類。値はそのまま配列用のインデックスになる。</summary>
	private enum HelpCell
	{
		MoveCamera,
		RotateCamera,
		Roll,
		Zoom,
		MovementSpeed,

		/// <summary>
		/// Count must stay last, since its value (5) sets the loop bound.
		/// </summary>
		Count,
	}
}
