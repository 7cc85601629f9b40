using UnityEngine;
using System;
using UnityEngine.Playables;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  SPスキルカットイン用の汎用リソース管理コンテナ
	/// </summary>
	[Serializable]
	public class SpSkillCutInDataContainer : MonoBehaviour
	{
		/// <summary>
		/// TimelineとレベルのペアでTimelineを紐付ける
		/// </summary>
		[Serializable]
		public class TimelineContainer
		{
			/// <summary> スキルレベル </summary>
			public SpecialSkillLevel skillLevel;
			/// <summary> SPスキルカットイン用Timeline </summary>
			public PlayableAsset playableAsset;
		}

		/// <summary> 前衛にセットさせるアニメーター </summary>
		[SerializeField]
		RuntimeAnimatorController animatorController;

		/// <summary> 後衛にセットさせるアニメーター </summary>
		[SerializeField]
		RuntimeAnimatorController animatorControllerSub;

		/// <summary> SPスキルレベルに応じたTimelineの配列 </summary>
		[SerializeField]
		TimelineContainer[] timelines;

		/// <summary>
		/// Front-line controller. AnimatorControllerSub is for the back line.
		/// </summary>
		public RuntimeAnimatorController AnimatorController => animatorController;
		public RuntimeAnimatorController AnimatorControllerSub => animatorControllerSub;
		/// <summary>
		/// Timelines are chosen by skill level. The order and uniqueness of levels are not enforced
		/// here.
		/// </summary>
		public TimelineContainer[] Timelines => timelines;
	}

}
