/*
 * On first initialisation, creates a PLAYER00 actor five units up in its IDLE act. 120 frames
 * later it creates a second PLAYER00 and activates it, then removes that one after another 600
 * frames.
 */
using Rensaren.GameFrame;
using App.Core;
using UniRx;
using UnityEngine;
using Cysharp.Threading.Tasks;
using App.ActorCartridge;

namespace App
{
	[AddComponentMenu("App/Launcher/Cartridge/" + nameof(actorTest))]
	class actorTest : LauncherCartridgeBase<actorTest>
	{
		public override void Register()
		{
			Entry(_firstTimeInitialize, _initialize, null,null,null,null,null, _update);
		}

		private void _firstTimeInitialize(Unit _unit)
		{
			// Runs without being awaited, so the first-time hook returns before any actor exists.
			ActorCreateTestTask().Forget();
		}

		public async UniTaskVoid ActorCreateTestTask()
		{
			// actor
			var spawnActor1 = await ActorManager.Instance.CreateActor(App.DataTableActor.ID.PLAYER00);

			spawnActor1.transform.position = Vector3.up * 5;
			spawnActor1.actPlayback.RequestAct(App.DataTableAct.ID.IDLE, false);
			spawnActor1.safetyActive = true;

			await UniTask.DelayFrame(120);
			var spawnActor2 = await ActorManager.Instance.CreateActor(App.DataTableActor.ID.PLAYER00);
			spawnActor2.gameObject.SetActive(true);
			await UniTask.DelayFrame(600);
			ActorManager.Instance.RemoveActor(spawnActor2);
		}

		private void _initialize(bool fromPool)
		{
		}

		private void _update(float deltaTime)
		{
		 
		}
	}
}
