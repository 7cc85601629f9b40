/*
 * Voice variant of the SE behaviour that hands the actor's lip sync controller to the sound
 * player.
 */
using System;
using App.Core;
using UnityEngine;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  ボイス再生用のビヘイビア
	/// </summary>
	[Serializable]
	public class SpSkillCutInVoiceBehaviour : SpSkillCutInSEBehaviour
	{
		/// <summary>
		/// Without an actor, lipsync is passed as null.
		/// </summary>
		protected override CriAtomSourceController PlaySE(App.ActorCartridge.Actor actor)
		{
			// 口パク用コンポーネントを探す
			LipSyncController lipsync = (actor != null) ? actor.GetComponentInChildren<LipSyncController>() : null;
			return SoundPlayerGF.Instance.PlaySEFromTableID(this.parameter.id, _lipSyncController: lipsync);
		}
	}
}
