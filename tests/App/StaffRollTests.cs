using System.Linq;
using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Rensaren.Tests.App
{
	public class StaffRollTests
	{
		// The staff roll scene as the engine builds it from the scene file: the chapter launcher and its
		// execution controller with the credits' viewport and the credit line it copies.
		internal static (ChapterStaffRoll, RectTransform) Build()
		{
			var root = TalkEventScene.Object("StaffRoll", null);
			var chapter = root.AddComponent<ChapterStaffRoll>();
			var controllerObject = TalkEventScene.Object("ExecutionController", root.transform);
			var controller = controllerObject.AddComponent<StaffRollExecutionController>();
			var viewport = new GameObject("Viewport").AddComponent<RectTransform>();
			viewport.SetParent(controllerObject.transform, false);
			viewport.sizeDelta = new Vector2(1920, 1080);
			var template = new GameObject("Credit").AddComponent<TextMeshProUGUI>();
			template.transform.SetParent(viewport, false);
			TalkEventScene.Set(controller, "m_scrollViewport", viewport);
			TalkEventScene.Set(controller, "m_creditTemplate", template);
			TalkEventScene.Set(chapter, "m_executionController", controller);
			controllerObject.SetActive(true);
			root.SetActive(true);
			return (chapter, viewport);
		}

		internal static TextMeshProUGUI Credit(RectTransform viewport, string text) =>
			viewport.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(t => t.text == text);

		[Fact]
		public void StaffRollRunsItsCreditsThenTheSequenceGoesOn()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);
			GameManager.Instance.CreateAndInitiateSceneProgressSequence(null,
				new StaffRollSceneProgressDatum(global::App.DataTableStaffRoll.ID.JPN), new ChapterHomeSceneProgressDatum(default(ChapterHome.EntryStateId)));
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterStaffRoll", 600));
			var (chapter, viewport) = Build();

			// The first credit enters at the bottom with the place, size and colour set before it.
			Assert.True(TalkEventScene.Until(() => null != Credit(viewport, "Director"), 600));
			var director = Credit(viewport, "Director");
			Assert.Equal(48f, director.fontSize);
			Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), director.color);
			Assert.Equal(-200f, director.rectTransform.anchoredPosition.x);
			float y0 = director.rectTransform.anchoredPosition.y;
			Assert.True(y0 <= -1000f);

			// TXT_WAIT holds the next line for its second, while the first rises.
			Engine.Frames(30);
			Assert.Null(Credit(viewport, "Planner"));
			Assert.True(director.rectTransform.anchoredPosition.y > y0);
			Assert.True(TalkEventScene.Until(() => null != Credit(viewport, "Planner"), 60));
			var planner = Credit(viewport, "Planner");
			Assert.Equal(200f, planner.rectTransform.anchoredPosition.x);
			Assert.Equal(36f, planner.fontSize);
			Assert.Equal(Color.white, planner.color);

			// Each credit crosses the view in CREDIT_DURATION (2 s) and goes; then the sequence goes on.
			Assert.True(TalkEventScene.Until(() => null == Credit(viewport, "Director"), 90));
			Assert.NotNull(Credit(viewport, "Planner"));
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterHome", 900));
		}
	}
}
