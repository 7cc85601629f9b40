/*
 * Loads the battle UI canvas through Addressables and keeps references to its panes for the rest
 * of the game. Entry only reports ready. CraeteUI must be called afterwards, and it waits until
 * every cartridge is ready, the persistent UI has instanced and the world has a player before it
 * instantiates the prefab. RemoveUI, which Remove also calls, undoes this and clears every
 * reference.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

using Cysharp.Threading.Tasks;

using Rensaren.GameFrame;
using Rensaren.Core;

namespace App.Core
{
	/// <summary>
	/// バトル用UI管理
	/// </summary>
	public class BattleUIManager : CartridgeBase<BattleUIManager>
	{
		/// <summary>
		/// Row in the resource table whose prefab address gives the battle canvas.
		/// </summary>
		DataTableResource.ID kBattleUICanvas = DataTableResource.ID.UI_BATTLEUICANVAS;

		// Properties
		//****************************************************************************

		public PersistentUIControllerGF persistentController { get; private set; }
		/// <summary>
		/// Non-null only after CraeteUI has finished and before RemoveUI; CraeteUI uses it as its
		/// "already built" check.
		/// </summary>
		public UXBRootUIController battleController { get; private set; }

		public UXBStatementDisplayPane statementDisplayPane { get; private set; }
		public UXBBossGroupPane bossGroupPane { get; private set; }

		public UXBBuddyActionShortcutPane buddyActionShortcutPane { get; private set; }
		public UXBBuddyActionTriggerPane buddyActionTriggerPane { get; private set; }

		public UXBLoyaltySkillCutInController loyaltySkillCutInController { get; private set; }
		public UXBDamageDisplayController damageDisplayController { get; private set; }

		public UXBLockOnMarkerPane lockOnMarkerPane { get; private set; }

		public UXBMissionGoldCounter missionGoldCounter { get; private set; }

		public UXBPartyStatusPane partyStatusPane { get; private set; }

		// Members
		//****************************************************************************

		AsyncOperationHandle<GameObject> m_instanceHandle { get; set; }


		// Public Method
		//****************************************************************************

		/// <summary>
		/// エントリー
		/// </summary>
		/// <param name="gameFrame"></param>
		public override void Entry(GameFrame gameFrame)
		{
			SetReady();
		}

		/// <summary>
		/// リムーブ
		/// </summary>
		public override void Remove()
		{
			RemoveUI();
		}

		/// <summary>
		/// バトル用UIを作成
		/// </summary>
		/// <param name="usingTestMode"></param>
		/// <returns></returns>
		public async UniTask CraeteUI(bool usingTestMode = false)
		{
			// Makes a second call a no-op once the UI exists, but only after the first call has
			// set this property.
			if( battleController != null ) {
				return;
			}

			await GameFrame.AllReadyWaitTask();
			// Waits until PersistentUIControllerGF reports instancing, so that Instance is usable
			// below.
			await UniTask.WaitWhile(() => PersistentUIControllerGF.isInstancing == false);

			WorldObjects wo = GameFrame.GetCartridge<WorldObjects>();
			// Waits until the WorldObjects cartridge has a player.
			await UniTask.WaitWhile(() => {
				if( wo.player == null ) { return true; }
				return false;
			});

			DataTable table = GameFrame.GetCartridge<DataTable>();

			persistentController = PersistentUIControllerGF.Instance;

			var uiResource = table.GetTable<DataTableResource>();
			string prefabAddress = uiResource.Data(kBattleUICanvas).prefabAddress;

			// Instantiates with no parent, and false for instantiate-in-world-space; the handle is
			// kept so RemoveUI can release it.
			m_instanceHandle = Addressables.InstantiateAsync(prefabAddress, null, false);
			await UniTask.WaitUntil(() => m_instanceHandle.IsDone);

			battleController = m_instanceHandle.Result.GetComponent<UXBRootUIController>();
			battleController.Create();
			// Create may finish over several frames; the panes are read only after IsCreated turns
			// true.
			await UniTask.WaitWhile(() => !battleController.IsCreated);

			statementDisplayPane = battleController.InGameUIController.StatementDisplayPane;
			bossGroupPane = battleController.InGameUIController.BossGroupPane;

			buddyActionShortcutPane = battleController.InGameUIController.BuddyActionShortcutPane;
			buddyActionTriggerPane = battleController.InGameUIController.BuddyActionTriggerPane;

			loyaltySkillCutInController = battleController.LoyaltySkillCutInController;
			damageDisplayController = battleController.InGameUIController.DamageDisplayController;

			lockOnMarkerPane = battleController.InGameUIController.LockOnMarkerPane;

			missionGoldCounter = battleController.InGameUIController.MissionGoldCounter;

			partyStatusPane = battleController.InGameUIController.PartyStatusPane;

			// Hands the cut-in controller to SpSkillCutInManager; RemoveUI clears it again.
			SpSkillCutInManager.Instance.SetUIController(loyaltySkillCutInController);
		}

		/// <summary>
		/// 破棄を行う
		/// </summary>
		public void RemoveUI()
		{
			SpSkillCutInManager.Instance.ClearUIController();
			battleController?.Dispose();

			// Destroy on a component removes only that component, not its GameObject.
			UnityEngine.Object.Destroy(battleController);

			// A handle that was never assigned is not valid, so calling RemoveUI before CraeteUI
			// skips the release.
			if (m_instanceHandle.IsValid()) {
				Addressables.Release(m_instanceHandle);
			}

			// Clearing battleController lets a later CraeteUI call build the UI again.
			battleController = null;
			statementDisplayPane = null;
			bossGroupPane = null;
			buddyActionShortcutPane = null;
			buddyActionTriggerPane = null;
			loyaltySkillCutInController = null;
			damageDisplayController = null;
			lockOnMarkerPane = null;
			missionGoldCounter = null;
			partyStatusPane = null;
			persistentController = null;
		}
	}
}
