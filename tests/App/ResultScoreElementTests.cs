using System.Collections.Generic;
using App;
using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Rensaren.Tests.App
{
	// A score element of the result screen (its animator's states as
	// the element names them): shown, it counts its figure up over its roll with the count-up sound,
	// then plays its rank badge (a better rank) or jumps to its last state (no better rank), and
	// reports completion so the next element can start.
	public class ResultScoreElementTests : AppServicesTestBase
	{
		static T Part<T>(string name, Transform parent) where T : Component
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			if (typeof(T) == typeof(UXFormattedText)) TalkEventScene.Set(go.AddComponent<T>(), "m_text", go.GetComponent<TextMeshProUGUI>());
			else go.AddComponent<Image>();
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		static UXBResultScoreElement Element()
		{
			var go = new GameObject("ScoreElement", typeof(RectTransform));
			go.SetActive(false);
			go.AddComponent<Animator>().runtimeAnimatorController =
				Addressables.LoadAssetAsync<RuntimeAnimatorController>("Anim/RESULT_SCOREELEMENT_ANIMATOR").Result;
			var element = go.AddComponent<UXBResultScoreElement>();
			TalkEventScene.Set(element, "m_scoreNumberText", Part<UXFormattedText>("Score", go.transform));
			TalkEventScene.Set(element, "m_newRecordText", Part<UXFormattedText>("NewRecord", go.transform));
			TalkEventScene.Set(element, "m_rankIcon", Part<global::App.UXFormattedImage>("Rank", go.transform));
			TalkEventScene.Set(element, "m_rankAdditionalIcon", Part<global::App.UXFormattedImage>("RankEffect", go.transform));
			element.Create();
			return element;
		}

		[Fact]
		public void TheFigureRollsWithItsSoundThenTheBadgeShowsForABetterRankOrTheLastStateAtOnceAndCompletionIsReported()
		{
			AppServices.BootFresh();
			var sound = SoundPlayerGF.Instance;
			foreach (bool betterRank in new[] { true, false })
			{
				var element = Element();
				var progress = new List<float>();
				element.TextRollTimedTask.OnRefreshTimerProgressEvent.AddListener(progress.Add);
				bool completed = false;
				element.OnCompleteEvent.AddListener(() => completed = true);
				var entered = new List<int>();
				element.GetComponent<Animator>().GetBehaviours<AnimatorStateMachineBehaviour>()[0].AsmOnStateEnterEvent.AddListener((a, info, l) => entered.Add(info.fullPathHash));
				element.InitDisplay(true, betterRank);
				Assert.True(element.IsAcceptAnimStart);
				Assert.True(element.transform.Find("NewRecord").gameObject.activeSelf);

				// Shown: the roll starts in the waiting state, with its count-up sound.
				element.gameObject.SetActive(true);
				Assert.True(TalkEventScene.Until(() => element.TextRollTimedTask.IsRunning, 30));
				Assert.True(element.IsPlaying);
				Engine.Frame();
				Assert.True(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_RESULT_VALUE_COUNTUP));

				// The roll climbs to its end, the sound stops, the element finishes and says so.
				Assert.True(TalkEventScene.Until(() => completed, 300));
				Assert.True(element.IsFinish);
				Assert.False(element.IsPlaying);
				Assert.True(progress.Count > 2 && progress[0] < progress[progress.Count - 1]);
				Assert.False(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_RESULT_VALUE_COUNTUP));
				Assert.Equal(betterRank, entered.Contains(Animator.StringToHash("Base Layer.Score_Rank_In")));
				Assert.Equal(Animator.StringToHash("Base Layer.Score_Rank_In_Wait"), entered[entered.Count - 1]);
				Object.Destroy(element.gameObject);
			}
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The result screen's skip (OK during the roll): the roll ends at once, even a better rank
		// goes straight to the last state, the count-up sound stops and completion is reported.
		[Fact]
		public void SkippingMidRollEndsTheRollAndGoesToTheLastStateWithoutTheBadge()
		{
			AppServices.BootFresh();
			var sound = SoundPlayerGF.Instance;
			var element = Element();
			var entered = new List<int>();
			element.GetComponent<Animator>().GetBehaviours<AnimatorStateMachineBehaviour>()[0].AsmOnStateEnterEvent.AddListener((a, info, l) => entered.Add(info.fullPathHash));
			bool completed = false;
			element.OnCompleteEvent.AddListener(() => completed = true);
			element.InitDisplay(false, true);
			Assert.False(element.transform.Find("NewRecord").gameObject.activeSelf);
			element.gameObject.SetActive(true);
			Assert.True(TalkEventScene.Until(() => element.TextRollTimedTask.IsRunning, 30));
			Engine.Frame();

			element.SkipAnim();
			Assert.False(element.TextRollTimedTask.IsRunning);
			Assert.False(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_RESULT_VALUE_COUNTUP));
			Assert.True(TalkEventScene.Until(() => completed, 10));
			Assert.True(element.IsFinish);
			Assert.DoesNotContain(Animator.StringToHash("Base Layer.Score_Rank_In"), entered);
			Engine.Frames(60);
			Assert.DoesNotContain(Animator.StringToHash("Base Layer.Score_Rank_In"), entered);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
