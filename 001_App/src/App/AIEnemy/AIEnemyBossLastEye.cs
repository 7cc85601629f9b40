/*
 * Attaches a boss eye actor under a root transform at initialization. Its own update only keeps
 * act playback off, so its local position comes from ApplyOffset.
 */
namespace App.AIEnemy
{
	using UnityEngine;

	[System.Serializable]
	public class AIEnemyBossLastEye : AIEnemyBossBase
	{
		public App.ActorCartridge.Actor BodyActor => this.m_bodyActor;
		[UnityEngine.SerializeField] private UnityEngine.Transform m_root = null;
		[UnityEngine.SerializeField] private App.ActorCartridge.Actor m_bodyActor = null; // 骸神侍祭の体.
		
		public override void AIInitialize(bool fromPool)
		{
			base.AIInitialize(fromPool);
			// 親Actorがいるのでそちらに合わせる.
			actor.transform.SetParent(m_root);
			actor.transform.localPosition = Vector3.zero;
			actor.transform.localRotation = Quaternion.identity;
		}
		
		// NOTE:骸神侍祭(AIEnemyBossLastBody.cs)の制御下になるのでこちらの更新は無効がける.
		public override void AIUpdate(float deltaTime)
		{
			// Checked each update so playback re-enabled elsewhere is switched off again.
			if (actor.actPlayback.enabled)
				actor.actPlayback.enabled = false;
		}

		public void ApplyOffset(Vector3 offset)
		{
			// The offset is relative to m_root, the parent set in AIInitialize.
			actor.transform.localPosition = offset;
		}

	}
}
