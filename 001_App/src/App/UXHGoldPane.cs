/*
 * Detail pane wrapping the common gold display: it creates that display with the GameManager
 * cartridge, forwards UpdateGoldValue to it and disposes it. Callers refresh the shown gold amount
 * through UpdateGoldValue.
 */
using UnityEngine;
using Rensaren.GameFrame;
using App.Core;

namespace App
{
	public class UXHGoldPane : UXSlaveDetailPane<UXHEquipmentTopPanel>
	{
		#region Cache
		[SerializeField]
		private UXCommonGoldUI m_commonGoldUI = null;
		#endregion // Cache

		public void UpdateGoldValue()
		{
			m_commonGoldUI.UpdateGoldValue();
		}

		#region UGUIWidget

		protected override void OnCreate()
		{
			base.OnCreate();

			App.Core.GameManager gameManager = Rensaren.GameFrame.GameFrame.GetCartridge<App.Core.GameManager>();
			m_commonGoldUI.Create(gameManager);
		}

		protected override void DoDispose()
		{
			if (null != m_commonGoldUI)
			{
				m_commonGoldUI.Dispose();
				m_commonGoldUI = null;
			}

			base.DoDispose();
		}

		#endregion // UGUIWidget
	}
}
