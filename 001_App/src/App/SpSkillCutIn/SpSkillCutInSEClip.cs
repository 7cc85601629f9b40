using System;
using App.CutInPlayables;
using UnityEngine.Timeline;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  SE用のクリップ
	/// </summary>
	[Serializable]
	public class SpSkillCutInSEClip : CutInSimpleClipBase<SpSkillCutInSEBehaviour>
	{
	}
}
