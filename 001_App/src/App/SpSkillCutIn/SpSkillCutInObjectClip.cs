using System;
using App.CutInPlayables;
using UnityEngine.Timeline;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  オブジェクト用クリップ
	/// </summary>
	[Serializable]
	public class SpSkillCutInObjectClip : CutInSimpleClipBase<SpSkillCutInObjectBehaviour>
	{

	}
}
