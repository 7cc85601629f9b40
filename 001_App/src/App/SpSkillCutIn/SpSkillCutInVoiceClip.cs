using System;
using App.CutInPlayables;
using UnityEngine.Timeline;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  ボイス用のクリップ
	/// </summary>
	[Serializable]
	public class SpSkillCutInVoiceClip : CutInSimpleClipBase<SpSkillCutInVoiceBehaviour>
	{
	}
}
