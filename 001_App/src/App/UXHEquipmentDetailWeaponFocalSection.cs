/*
 * Weapon detail section that adds the weapon's preview image and can default the target level to
 * the next level. With IsDefaultDeltaMode on and the weapon below its level cap, the default
 * target is the current level's nextLevelID; otherwise it is the current level. Preview sprites
 * come from an asset manager created in AsyncInit, keyed by weapon ID.
 */
using Cysharp.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using UnityEngine;

namespace App
{
	public sealed class UXHEquipmentDetailWeaponFocalSection :
		UXHEquipmentDetailWeaponBaseSection
	{
		#region Target

		[SerializeField]
		private UXFormattedImage m_weaponImage = null;

		#endregion // Target

		#region Target Level

		private bool m_bIsDefaultDeltaMode = false;
		/// <summary>
		/// Read only when a default target is computed, so a change takes effect at the next weapon
		/// change or RequestRevertTargetLevelToDefault.
		/// </summary>
		public bool IsDefaultDeltaMode
		{
			get
			{
				return m_bIsDefaultDeltaMode;
			}
			set
			{
				m_bIsDefaultDeltaMode = value;
			}
		}
		protected override DataTableWeaponLevel.ID CurrentLevelIDToDefaultTargetID(DataTableWeaponLevel.ID _eCurrentLevelID)
		{
			if (!m_bIsDefaultDeltaMode ||
				Master.IsWeaponAtLevelCap(TargetWeaponID))
			{
				return _eCurrentLevelID;
			}

			// Example: a current level whose row has nextLevelID N yields N as the default target.
			return (DataTableWeaponLevel.ID)DataTableWeaponLevel.Data(_eCurrentLevelID).nextLevelID;
		}

		#endregion // Target Level

		#region Cache
		DataTableAssetManager<Sprite, DataTableWeapon.ID> m_weaponSpriteManager = null;
		#endregion // Cache

		protected override void DoOnReflectCachedTargetWeaponID(DataTableWeapon.ID _eCachedTargetWeaponID)
		{
			base.DoOnReflectCachedTargetWeaponID(_eCachedTargetWeaponID);

			// Needs the sprite manager from AsyncInit; a weapon assigned before AsyncInit runs
			// would meet a null manager here.
			m_weaponImage.Sprite = m_weaponSpriteManager.GetAsset(_eCachedTargetWeaponID);
		}

		#region UGUIWidget

		protected override System.Func<CancellationToken, UniTask> AsyncInitFunc
		{
			get
			{
				return AsyncInit;
			}
		}

		/// <summary>
		/// Accepts every weapon ID but NONE and reads each sprite's address from that weapon row's
		/// previewImageAddress, then polls each Update until the manager finishes its own init.
		/// </summary>
		private async UniTask AsyncInit(CancellationToken _cancellationToken)
		{
			m_weaponSpriteManager = new DataTableAssetManager<Sprite, DataTableWeapon.ID>(
				_eID => DataTableWeapon.ID.NONE != _eID,
				_eID=>
				{
					DataTableWeapon dataTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeapon>();
					return dataTable.Data(_eID).previewImageAddress;
				});

			await UniTask.WaitUntil(() => m_weaponSpriteManager.IsAsyncInit,
				PlayerLoopTiming.Update);
		}

		protected override void DoDispose()
		{
			if (m_weaponSpriteManager != null)
			{
				m_weaponSpriteManager.Dispose();
				m_weaponSpriteManager = null;
			}

			base.DoDispose();
		}

		#endregion // UGUIWidget
	}
}
