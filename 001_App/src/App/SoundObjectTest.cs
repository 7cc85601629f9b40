/*
 * Once the game frame is ready and a sound ID is set, plays that sound at the object's position
 * every seTimer seconds and pops the object one unit above its start position.
 */
using Rensaren.GameFrame;
using UnityEngine;

namespace App
{
	[AddComponentMenu("App/Launcher/Cartridge/" + nameof(SoundObjectTest))]
	class SoundObjectTest : LauncherCartridgeBase<SoundObjectTest>
	{
		Vector3 startPos = Vector3.zero;
		public DataTableSE.ID seid = DataTableSE.ID.NONE;
		public float seTimer = 5.0f;

		float vy = 0;
		float timer = 0;

		public override void Register()
		{
			Entry(_firstTimeInitialize, _initialize, null,null,null,null,null, _update);
		}

		private void _firstTimeInitialize(UniRx.Unit unit)
		{
		}

		private void _initialize(bool fromPool)
		{
			this.startPos = this.transform.position;
		}

		private void _update(float deltaTime)
		{
			if (!Rensaren.GameFrame.GameFrame.IsAllReady()) return;

			if (DataTableSE.ID.NONE != this.seid
				&& this.timer > this.seTimer)
			{
				App.Core.SoundPlayerGF.Instance.PlaySEFromTableID(this.seid, this.transform.position, false);
				this.timer = 0;
				// vy then falls by deltaTime and stops at zero, so the object sinks back over
				// about one second.
				vy = 1;
			}
			this.timer += deltaTime;
			vy -= deltaTime;
			if( vy < 0 )
			{
				vy = 0;
			}
			transform.position = startPos + Vector3.up * vy;
		}
	}
}
