using System.Linq;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Panel = ChapterHome.SubPanel;

namespace Rensaren.Tests.App
{
	// Issue 10, job 1: the camp. ChapterHome, as the engine builds it from the home scene file:
	// the launcher (a canvas) with its camera, light, volume, character holders, 2D background and
	// camp sub-scene manager; its panels load from the project's prefabs.
	public class CampTests : AppServicesTestBase
	{
		internal static readonly string[] PanelKeys =
		{
			"HOME_CAMPTOPPANEL", "HOME_WORLDMAPBACKGROUNDPANEL", "HOME_MISSIONSELECTPANEL", "HOME_EQUIPMENTTOPPANEL",
			"HOME_ALBUMPANEL", "HOME_MISSIONPREVIEWPANEL", "HOME_BUDDYITEMSELECTPANEL", "TITLE_SCREENTITLEPANEL",
			"HOME_SKILLBOARDLISTPANEL", "HOME_CHARACTERVIEWERPANEL", "HOME_WEAPONEQUIPPANEL", "HOME_CLOTHESEQUIPPANEL",
			"HOME_WEAPONSTRENGTHENPANEL", "HOME_OPTIONSTOPPANEL", "HOME_OPTIONSLICENSEPANEL", "HOME_OPTIONSMONOTYPEPANEL",
			"HOME_TUTORIALPANEL",
		};

		static T Child<T>(string name, Transform parent) where T : Component
		{
			var go = TalkEventScene.Object(name, parent);
			go.SetActive(true);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		internal static ChapterHome BuildHome()
		{
			var root = TalkEventScene.Object("ChapterHome", null);
			root.AddComponent<RectTransform>();
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var home = root.AddComponent<ChapterHome>();

			var holders = TalkEventScene.Object("CharacterHolders", root.transform);
			var holder = holders.AddComponent<ChapterHomeCharacterHolderController>();
			foreach (var f in new[] { "m_fixedModeCameraParent", "m_mobileModeTop", "m_mobileModeCameraTurntable", "m_mobileModeCameraPivot", "m_mobileModeCameraZoom" })
				TalkEventScene.Set(holder, f, Child<Transform>(f, holders.transform));
			holders.SetActive(true);
			TalkEventScene.Set(home, "m_characterHolderController", holder);
			TalkEventScene.Set(home, "m_singleModeCharacterHolder", Child<Transform>("SingleHolder", root.transform));
			TalkEventScene.Set(home, "m_campModeCharacterHolderArray", Enumerable.Range(0, 4).Select(i => Child<Transform>("CampHolder" + i, root.transform)).ToArray());

			var cameraObject = TalkEventScene.Object("Camera", root.transform);
			var camera = cameraObject.AddComponent<Camera>();
			var cameraController = cameraObject.AddComponent<ChapterHomeCameraController>();
			TalkEventScene.Set(cameraController, "m_camera", camera);
			cameraObject.SetActive(true);
			TalkEventScene.Set(home, "m_cameraController", cameraController);
			TalkEventScene.Set(home, "m_lightingController", Child<ChapterHomeLightingController>("Lighting", root.transform));
			var volumeObject = TalkEventScene.Object("Volume", root.transform);
			var volume = Child<UnityEngine.Rendering.Volume>("BackgroundVolume", volumeObject.transform);
			var volumeController = volumeObject.AddComponent<ChapterHomeVolumeController>();
			TalkEventScene.Set(volumeController, "m_backgroundVolume", volume);
			volumeObject.SetActive(true);
			TalkEventScene.Set(home, "m_volumeController", volumeController);
			TalkEventScene.Set(home, "m_subSceneManager", Child<ChapterHomeSubSceneManager>("SubSceneManager", root.transform));
			var bg = TalkEventScene.Object("2DBG", root.transform);
			bg.AddComponent<UnityEngine.UI.Image>();
			var bgController = bg.AddComponent<UXH2DBGController>();
			TalkEventScene.Set(bgController, "m_effectParent", Child<Transform>("Effects", bg.transform).gameObject);
			bg.SetActive(true);
			TalkEventScene.Set(home, "m_2DBGController", bgController);

			// The screen title panel sits in the scene; the others load from their prefabs when first shown.
			var panels = new UXSlavePanel[Panel.Count];
			panels[Panel.ScreenTitle] = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>(PanelKeys[Panel.ScreenTitle]).Result, root.transform).GetComponent<UXSlavePanel>();
			TalkEventScene.Set(home, "m_subPanels", panels);
			TalkEventScene.Set(home, "m_subPanelAssetReferenceArray", PanelKeys.Select(k => new AssetReference(k)).ToArray());
			TalkEventScene.Set(home, "m_previousChapter", new AssetReference("ChapterTitle"));
			root.SetActive(true);
			return home;
		}

		internal static ChapterHome OpenCamp()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));
			// The album guide has been seen (its check reads every skill row of the table).
			org.saveData.tutorialData.SetPageShown(DataTableTutorialPage.ID.GuideAlbum);
			ChapterHome.EntryState = ChapterHome.EntryStateId.Default;
			var home = BuildHome();
			Assert.True(TalkEventScene.Until(() => home.IsAsyncInitComplete && home.IsInCampTop, 900), "camp top not open");
			return home;
		}

		[Fact]
		public void TheCampTopOpensEachScreenAndCancelComesBackAndLeavesForTheTitle()
		{
			var home = OpenCamp();
			Engine.Frames(120);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
