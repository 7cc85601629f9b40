/*
 * Runs the game's own services end to end after AppWorld.Boot: text tables, slot and common save
 * data, GameManager, TimeKeeper, sound, pooled effects, Steam, the persistent UI, input bindings,
 * scene sequences and the boot, logo and title chapters. BootFresh wipes the save folder, then
 * Restart boots and waits for readiness, so a test can write data, restart on the same disk and
 * read it back. AppServicesTestBase deletes the folder after each test. Time moves only through
 * Engine.Frame and Engine.Frames, pad input goes through TalkEventScene.Press, and most tests end
 * by requiring Engine.ErrorCount to be zero.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;
using Language = AppConsts.Options.Language;

namespace Rensaren.Tests.App
{
	// App's services, each through App's own code after AppWorld's boot.
	static class AppServices
	{
		/// <summary>
		/// The folder that BootFresh wipes, that Dispose deletes and that the screenshot test
		/// searches for its .png file, so save data and screenshots share one location.
		/// </summary>
		internal static string SaveFolder => Path.Combine(Application.persistentDataPath, Rensaren.Core.SaveDataBase.DirectoryName);

		// A first run: no save data on disk, the game booted until every cartridge is ready.
		internal static void BootFresh()
		{
			// The recursive delete must come before the boot, because the boot reads whatever slot
			// and common data are already on disk.
			if (Directory.Exists(SaveFolder))
				Directory.Delete(SaveFolder, true);
			Restart();
		}

		// The fullscreen movie window of the logo scene (the movie test scene holds one too), left inactive under its parent.
		internal static UXFullscreenManaWindow ManaWindow(Transform parent)
		{
			// The window and its Movie child are built by hand. The fitter and the RawImage are
			// then handed to the window's private fields by name, so renaming m_aspectRatioFitter
			// or m_targetGraphic breaks this helper.
			var window = TalkEventScene.Object("ManaWindow", parent);
			window.AddComponent<RectTransform>();
			var movieObject = TalkEventScene.Object("Movie", window.transform);
			movieObject.AddComponent<RectTransform>();
			movieObject.AddComponent<UnityEngine.UI.AspectRatioFitter>();
			var fitter = movieObject.AddComponent<UXJKSStandardAspectRatioFitter>();
			var movie = movieObject.AddComponent<UnityEngine.UI.RawImage>();
			// Only the child is switched on here. The caller activates the window itself, which
			// the logo test does just before it activates the root.
			movieObject.SetActive(true);
			var mana = window.AddComponent<UXFullscreenManaWindow>();
			TalkEventScene.Set(mana, "m_aspectRatioFitter", fitter);
			TalkEventScene.Set(mana, "m_targetGraphic", movie);
			return mana;
		}

		// Another run on the same disk.
		internal static void Restart()
		{
			// Only the boot is repeated, never the delete, so data flushed before a Restart is
			// there again afterwards.
			AppWorld.Boot();
			// A boot that is not ready within 600 frames fails at this point rather than in a
			// later, less clear assertion.
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
		}
	}

	// Leaves no save data behind for the tests that run next.
	public abstract class AppServicesTestBase : System.IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test and disposes it afterwards, so each test
		/// leaves an empty disk for the next one.
		/// </summary>
		public void Dispose()
		{
			if (Directory.Exists(AppServices.SaveFolder))
				Directory.Delete(AppServices.SaveFolder, true);
		}
	}

	public class AppDataTableTests : AppServicesTestBase
	{
		[Fact]
		public void TablesAnswerRowsByIdAndTextFollowsTheActiveLanguage()
		{
			AppServices.BootFresh();
			// contentENG reads the English column directly, so it gives "Yes" whatever language is
			// active. GetLocalizedText instead follows GameManager.ActiveLanguage.
			var table = global::App.Core.DataTable.Instance.GetTable<DataTableText>();
			Assert.Equal("Yes", table.Data(DataTableText.ID.General_Yes).contentENG);

			// A first run is in Japanese; the language set through GameManager is the one read next.
			Assert.Equal("はい", DataTableText.ID.General_Yes.GetLocalizedText());
			GameManager.Instance.ActiveLanguage = Language.English;
			Assert.Equal("Yes", DataTableText.ID.General_Yes.GetLocalizedText());
			// The int overload is checked as well, so callers that keep text ids as plain ints get
			// the same lookup as callers using the enum.
			Assert.Equal("No", ((int)DataTableText.ID.General_No).GetLocalizedText());
			GameManager.Instance.ActiveLanguage = Language.Korean;
			Assert.Equal("예", DataTableText.ID.General_Yes.GetLocalizedText());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppSaveDataTests : AppServicesTestBase
	{
		[Fact]
		public void ASlotStartsFromDefaultsAndLoadsBackInANewRunWithTheCommonData()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			// CheckSaveDataInSlot reads what is on disk without loading the slot. On a freshly
			// wiped disk it gives null.
			Assert.Null(org.CheckSaveDataInSlot(1));
			// Loading an empty slot yields default data: the current develop version, the default
			// SE volume and no money.
			org.LoadSlotData(1);
			Assert.True(org.IsSlotDataLoaded);
			Assert.Equal(SaveDataInfo.kDevelopVersion, org.saveData.info.developVersion);
			Assert.Equal(OptionsData.VolumeDefaultAbsolute, org.saveData.optionsData.SEVolumeAbsolute);
			Assert.Equal(0, org.saveData.playerBasic.money);
			org.saveData.optionsData.SEVolumeAbsolute = 40;
			// 150 is above the range. The later reload reads back 100, which shows that the clamp
			// survives the save.
			org.saveData.optionsData.BGMVolumeAbsolute = 150;	// kept within 0..100
			org.saveData.playerBasic.money = 1234;
			// The slot is flushed before it is unloaded, so the restart below finds slot 1 on disk
			// with 1234 money.
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();
			Assert.False(org.IsSlotDataLoaded);
			// Language and HasPlayedBefore belong to the common data, not to the slot, so they
			// need their own RequestFlushCommonData.
			GameManager.Instance.ActiveLanguage = Language.English;
			org.HasPlayedBefore = true;
			org.RequestFlushCommonData();

			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			Assert.Equal(Language.English, org.ActiveLanguage);
			Assert.True(org.HasPlayedBefore);
			// Slot 1's money is read without loading the slot. Slot 2 was never written and stays
			// null.
			Assert.Equal(1234, org.CheckSaveDataInSlot(1).playerBasic.money);
			Assert.Null(org.CheckSaveDataInSlot(2));
			org.LoadSlotData(1);
			Assert.Equal(40, org.saveData.optionsData.SEVolumeAbsolute);
			Assert.Equal(100, org.saveData.optionsData.BGMVolumeAbsolute);
			Assert.Equal(1234, org.saveData.playerBasic.money);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ASlotOfAnotherDevelopVersionIsResetAndSaved()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(2);
			org.saveData.playerBasic.money = 500;
			org.saveData.treasureBoxData.GetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight);
			// Setting one less than kDevelopVersion makes slot 2 look as if it came from another
			// build.
			org.saveData.info.developVersion = SaveDataInfo.kDevelopVersion - 1;
			// No explicit flush is made here. The check after the restart still finds 500 money,
			// so the test relies on the unload itself writing the slot.
			org.UnloadSlotData();

			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			// Only checking the slot leaves the outdated data untouched. The reset happens on
			// load.
			Assert.Equal(500, org.CheckSaveDataInSlot(2).playerBasic.money);
			org.LoadSlotData(2);
			// After the load the data is back to defaults: 0 money and the chest's treasure no
			// longer taken.
			Assert.Equal(0, org.saveData.playerBasic.money);
			Assert.False(org.saveData.treasureBoxData.IsGetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight));
			// Reading the disk again proves that the reset data was also written back, with the
			// current version and 0 money.
			var onDisk = org.CheckSaveDataInSlot(2);
			Assert.Equal(SaveDataInfo.kDevelopVersion, onDisk.info.developVersion);
			Assert.Equal(0, onDisk.playerBasic.money);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppGameManagerTests : AppServicesTestBase
	{
		[Fact]
		public void MoneyEquipmentAndBuddyItemsChangeAndAreSavedWithTheSlot()
		{
			AppServices.BootFresh();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			var gm = GameManager.Instance;
			int heard = -1;
			// The listener records the value the event reports. That is how the cap is checked:
			// setting 20,000,000 reports 10,000,000.
			gm.MoneyChangedEvent.AddListener(v => heard = v);
			gm.Money = 20000000;	// capped
			Assert.Equal(10000000, heard);
			gm.Money = 2500;
			Assert.Equal(2500, heard);
			gm.SetBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi, DataTableWeapon.ID.MetumanoKen);
			// The swimsuit is unlocked before it is worn. After the restart both the unlock list
			// and Tsumugi's active clothes must still hold it.
			gm.AddClothes(DataTableClothes.ID.Tsumugi_Swimsuit_1);
			gm.SetBattleCharacterActiveClothes(BattleCharacterType.Tsumugi, DataTableClothes.ID.Tsumugi_Swimsuit_1);

			// Buddy items: a slot refills to the item's use count, and a chest's gain never goes past it.
			gm.RefillAllBuddyItemSupplies();
			// After the refill, slot 0 holds one item, which is the item's use count. Using it
			// leaves no supplies.
			Assert.Equal(1, gm.GetBuddyItemHeldCount(0));
			gm.DecrementActiveBuddyItemHeldCount();
			Assert.False(gm.HasActiveBuddyItemSupplies);
			gm.ApplyBuddyItemGainFromTreasureChest(DataTableBuddyItem.ID.TimeBomb);
			// Two chest gains after the slot is emptied still leave only one item, because a gain
			// is capped at the use count.
			gm.ApplyBuddyItemGainFromTreasureChest(DataTableBuddyItem.ID.TimeBomb);
			Assert.Equal(1, gm.GetBuddyItemHeldCount(0));
			// An item not owned (no use count) may be equipped now, but the next load takes it off.
			gm.SetEquippedBuddyItem(1, DataTableBuddyItem.ID.Bomb);
			SaveDataOrganizer.Instance.UnloadSlotData();

			AppServices.Restart();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			gm = GameManager.Instance;
			Assert.Equal(2500, gm.Money);
			Assert.Equal(DataTableWeapon.ID.MetumanoKen, gm.GetBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi));
			Assert.Contains(DataTableClothes.ID.Tsumugi_Swimsuit_1, gm.GetUnlockedClothesIDs());
			Assert.Equal(DataTableClothes.ID.Tsumugi_Swimsuit_1, gm.GetBattleCharacterActiveClothes(BattleCharacterType.Tsumugi));
			Assert.Equal(DataTableBuddyItem.ID.TimeBomb, gm.GetEquippedBuddyItem(0));
			Assert.Equal(DataTableBuddyItem.ID.NONE, gm.GetEquippedBuddyItem(1));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void SentMessagesReachEveryReceiver()
		{
			AppServices.BootFresh();
			var a = new System.Collections.Generic.List<GameManagerMessage.Packet>();
			var b = new System.Collections.Generic.List<GameManagerMessage.Packet>();
			// The two subscriptions are disposed in reverse order right after the one Send inside
			// them. The packet with argument 8 is sent after that, so it must reach neither list,
			// which leaves exactly one packet in each.
			using (GameManager.Instance.Reciver().Subscribe(new Observer(a.Add)))
			using (GameManager.Instance.Reciver().Subscribe(new Observer(b.Add)))
				GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.System_Pause, 7));
			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.System_Pause, 8));
			Assert.Single(a);
			Assert.Equal(7, b[0].argInt);
			Assert.Equal(DataTableMessage.ID.System_Pause, a[0].id);
			Assert.Single(b);
		}

		/// <summary>
		/// This adapter turns a delegate into an IObserver. OnError rethrows, so an error in the
		/// message stream fails the test instead of being dropped.
		/// </summary>
		sealed class Observer : System.IObserver<GameManagerMessage.Packet>
		{
			readonly System.Action<GameManagerMessage.Packet> m_next;
			internal Observer(System.Action<GameManagerMessage.Packet> next) { m_next = next; }
			public void OnNext(GameManagerMessage.Packet value) => m_next(value);
			public void OnError(System.Exception error) => throw error;
			public void OnCompleted() { }
		}

		// The steps GameManager has queued, read from its sequence (which has no reader of its own).
		internal static string Chain()
		{
			// The chain is read through private fields by reflection: the sequence held by
			// GameManager and that sequence's queue. If either field is renamed, GetField returns
			// null and Chain throws.
			const BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
			var sequence = typeof(GameManager).GetField("m_sceneProgressSequence", f).GetValue(GameManager.Instance);
			var queue = (System.Collections.IEnumerable)typeof(SceneProgressSequence).GetField("m_progressQueue", f).GetValue(sequence);
			// Each queued datum becomes a token in queue order. Talk and mission steps add their
			// id's enum name, and an unknown datum shows its class name. One example result is
			// "talk:Main00A talk:Main01A mission:MISSION_0001 talk:Main01B home".
			return string.Join(" ", queue.Cast<SceneProgressDatum>().Select(d => {
				switch (d) {
				case TalkEventSceneProgressDatum t: return "talk:" + t.GetType().GetField("m_eTalkEventID", f).GetValue(t);
				case MissionSceneProgressDatum m: return "mission:" + m.GetType().GetField("m_eMissionID", f).GetValue(m);
				case StaffRollSceneProgressDatum r: return "staffroll";
				case ChapterHomeSceneProgressDatum h: return "home";
				default: return d.GetType().Name;
				}
			}));
		}

		[Fact]
		public void AMissionsSequenceHoldsItsTalksTheStaffRollOnTheLastFirstClearAndHome()
		{
			AppServices.BootFresh();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			var gm = GameManager.Instance;
			var progress = SaveDataOrganizer.Instance.saveData.missionProgress;
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0001, DataTableDifficulty.ID.Normal);
			Assert.Equal("talk:Main00A talk:Main01A mission:MISSION_0001 talk:Main01B home", Chain());
			Assert.True(gm.IsInSceneProgressSequence);

			// The flag is cleared first, so its being true after the next call proves that
			// building MISSION_0027's chain set it.
			ChapterHome.ShowNormalGameClearDialogs = false;
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0027, DataTableDifficulty.ID.Normal);
			Assert.Equal("talk:Main27A mission:MISSION_0027 talk:Main27C staffroll talk:Main28A home", Chain());
			Assert.True(ChapterHome.ShowNormalGameClearDialogs);

			// A watched pre-mission talk is left out when the caller skips watched talks.
			SaveDataOrganizer.Instance.saveData.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main27A);
			// The trailing true skips talks already watched. Only Main27A was marked, so only that
			// token disappears from the chain.
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0027, DataTableDifficulty.ID.Normal, true);
			Assert.Equal("mission:MISSION_0027 talk:Main27C staffroll talk:Main28A home", Chain());

			// Once cleared, a mission is played alone.
			progress.EnableMissionFlag(DataTableMission.ID.MISSION_0027, MissionProgress.GetMissionFlagConformDifficulty(DataTableDifficulty.ID.Normal), true);
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0027, DataTableDifficulty.ID.Normal);
			Assert.Equal("mission:MISSION_0027 home", Chain());
			// ChapterHome.ShowNormalGameClearDialogs is static, so it is reset here to keep later
			// tests from seeing true.
			ChapterHome.ShowNormalGameClearDialogs = false;
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppTimeKeeperTests : AppServicesTestBase
	{
		[Fact]
		public void PauseStopsGameTimeAndTellsTheReceivers()
		{
			AppServices.BootFresh();
			var keeper = TimeKeeper.Instance;
			var pauses = new System.Collections.Generic.List<int>();
			// Only System_Pause packets are kept, with their argument: 1 when pausing and 0 when
			// resuming, as the list below expects.
			GameManager.Instance.Reciver().Subscribe(new Observer(p => { if (p.id == DataTableMessage.ID.System_Pause) pauses.Add(p.argInt); }));
			// pauseEnable has to be on for isPause to stop time. The hit stop test shows that time
			// runs at full speed while it is off.
			keeper.pauseEnable = true;
			keeper.isPause = true;
			// Time.time is captured before the pause. Staying equal after 10 frames shows that
			// game time did not move.
			float t = Time.time;
			Engine.Frames(10);
			Assert.Equal(t, Time.time);
			keeper.isPause = false;
			Engine.Frames(10);
			Assert.True(Time.time > t);
			Assert.Equal(new[] { 1, 0 }, pauses);
			// A pause set by a sequence stops time without a message.
			keeper.isSequencePause = true;
			Assert.Equal(0f, Time.timeScale);
			keeper.isSequencePause = false;
			Assert.Equal(2, pauses.Count);
		}

		[Fact]
		public void HitStopAndSlowMotionLastTheirFramesAndEnd()
		{
			AppServices.BootFresh();
			var keeper = TimeKeeper.Instance;
			keeper.pauseEnable = true;
			keeper.RequestHitStopByFrame(6);
			var scales = new System.Collections.Generic.List<float>();
			// The time scale is sampled after each of 10 frames. The first sample is still 1, 5 or
			// 6 samples are 0, and the tenth is back to 1.
			for (int i = 0; i < 10; i++) { Engine.Frame(); scales.Add(Time.timeScale); }
			Assert.Equal(1f, scales[0]);	// the hit frame itself still runs
			Assert.InRange(scales.Count(s => s == 0f), 5, 6);
			Assert.Equal(1f, scales[9]);

			// A 30-frame slow motion at 0.25. After 1 + 28 frames it still holds 0.25, 3 frames
			// later it lies between 0.25 and 1, and 40 frames after that it is back to 1.
			keeper.RequestTimeScaleEffectByFrame(30, 0.25f);
			Engine.Frame();
			Assert.Equal(0.25f, Time.timeScale);
			Engine.Frames(28);
			Assert.Equal(0.25f, Time.timeScale);
			Engine.Frames(3);
			Assert.True(Time.timeScale > 0.25f && Time.timeScale < 1f);	// recovering, not snapped back
			Engine.Frames(40);
			Assert.Equal(1f, Time.timeScale);

			// While pausing is disabled (outside a mission) game time runs at full speed.
			keeper.RequestHitStopByFrame(6, 0);
			// Turning pauseEnable off right after the request gives a time scale of 1 two frames
			// later.
			keeper.pauseEnable = false;
			Engine.Frames(2);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, Engine.ErrorCount);
		}

		sealed class Observer : System.IObserver<GameManagerMessage.Packet>
		{
			readonly System.Action<GameManagerMessage.Packet> m_next;
			internal Observer(System.Action<GameManagerMessage.Packet> next) { m_next = next; }
			public void OnNext(GameManagerMessage.Packet value) => m_next(value);
			public void OnError(System.Exception error) => throw error;
			public void OnCompleted() { }
		}
	}
	public class AppSoundTests : AppServicesTestBase
	{
		[Fact]
		public void CuesComeFromTheTablesVolumesFromTheOptionsAndASecondBgmReplacesTheFirst()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			// SE at 50 and BGM at 40 become dynamic volumes of 0.5 and 0.4, the absolute option
			// divided by 100.
			org.saveData.optionsData.SEVolumeAbsolute = 50;
			org.saveData.optionsData.BGMVolumeAbsolute = 40;
			var sound = SoundPlayerGF.Instance;

			var se = sound.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL);
			// The cue sheet and cue id come from the SE table row for SE_HIT_SMALL, not from the
			// caller.
			Assert.Equal("SE_BATTLE", se.CueSheet);
			Assert.Equal(3, se.CueId);
			Assert.Equal(0.5f, se.DynamicVolume);
			Assert.True(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
			// EnableSERequests is static. Turning it off makes PlaySEFromTableID return null, and
			// it is switched back on at once so later plays and tests work.
			SoundPlayerGF.EnableSERequests = false;
			Assert.Null(sound.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
			SoundPlayerGF.EnableSERequests = true;
			Engine.Frames(3);	// a cue with no sound ends at once; its source goes back to the pool
			Assert.False(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
			// 40 plays, two frames apart, exceed the pool's 32 sources. Each one must still get a
			// source, so ended sources must come back to the pool.
			for (int i = 0; i < 40; i++) {	// more than the pool's 32 sources, each recalled when it ends
				Assert.NotNull(sound.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
				Engine.Frames(2);
			}

			var menu = sound.PlayBGMFromTableID(DataTableBGM.ID.BGMMENU);
			Assert.Equal("BGM", menu.CueSheet);
			Assert.Equal(1, menu.CueId);
			Assert.Equal(0.4f, menu.DynamicVolume, 3);
			org.saveData.optionsData.BGMVolumeAbsolute = 80;
			// A changed option reaches a BGM that is already playing only through
			// RequestReflectSystemVolume: 80 becomes 0.8.
			sound.RequestReflectSystemVolume();
			Assert.Equal(0.8f, menu.DynamicVolume, 3);
			Engine.Frames(10);
			Assert.True(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMMENU));	// a loop plays on

			// The most recent BGM fades over 0.5 s and BGMOPENING follows. IsFadeOutNextBGM
			// reports that this hand-over is pending.
			sound.RequestFadeMostRecentlyStartedBGMIntoNextBGM(0.5f, DataTableBGM.ID.BGMOPENING);
			Assert.True(sound.IsFadeOutNextBGM());
			Engine.Frames(60);
			Assert.False(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMMENU));
			Assert.True(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMOPENING));
			Assert.Equal(DataTableBGM.ID.BGMOPENING, sound.MostRecentlyStartedBGMID);
			// The next BGM starts at the current option volume, 0.8, not at the 0.4 the menu BGM
			// started with.
			Assert.Equal(0.8f, sound.GetBGMDynamicVolume(DataTableBGM.ID.BGMOPENING), 3);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ABgmStoppedWhileFadingOutLeavesTheNextBgmOnItsSourcePlaying()
		{
			AppServices.BootFresh();
			var sound = SoundPlayerGF.Instance;

			// The result's BGM starts its 1 s fade and is stopped at once; the camp's BGM takes its source.
			var result = sound.PlayBGMFromTableID(DataTableBGM.ID.BGMRESULT);
			result.StartFadeOut(1f);
			Engine.Frames(10);
			sound.StopAllBGM();
			// StopAllBGM during a fade frees the source, and the next play is handed that same
			// object. The 90 frames afterwards check that the unfinished fade does not stop the
			// new BGM.
			Assert.Same(result, sound.PlayBGMFromTableID(DataTableBGM.ID.BGMMENU));
			Engine.Frames(90);
			Assert.True(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMMENU));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void AFadeStartsFromThePlayingVolumeAndAStopDuringItStartsNoNextBgm()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			org.saveData.optionsData.BGMVolumeAbsolute = 80;
			var sound = SoundPlayerGF.Instance;

			var menu = sound.PlayBGMFromTableID(DataTableBGM.ID.BGMMENU);
			// A 1 s fade into BGMOPENING. Two frames in, the volume must lie between 0.7 and 0.8,
			// so the fade starts from the current 0.8.
			sound.RequestFadeMostRecentlyStartedBGMIntoNextBGM(1f, DataTableBGM.ID.BGMOPENING);
			Engine.Frames(2);
			Assert.InRange(menu.DynamicVolume, 0.7f, 0.8f);	// down from 0.8, with no jump to 0.64
			// Stopping everything mid-fade cancels the hand-over, so BGMOPENING is still not
			// playing 90 frames later.
			sound.StopAllBGM();
			Engine.Frames(90);
			Assert.False(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMOPENING));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppEffectTests : AppServicesTestBase
	{
		[Fact]
		public void AnEffectComesFromItsPoolAndGoesBackAfterItsTime()
		{
			// The folder is deleted after the boot here, and Restart is not used, because the loop
			// below has to watch the frames before everything is ready.
			AppWorld.Boot();
			if (Directory.Exists(AppServices.SaveFolder))
				Directory.Delete(AppServices.SaveFolder, true);
			var effects = (EffectPlayer)null;
			// At least one frame runs (i == 0), then frames run until GF.IsAllReady. On each frame
			// where the player is ready but its pool is not, Play must return null without logging
			// an error.
			for (int i = 0; i < 600 && (i == 0 || !GF.IsAllReady()); i++) {
				Engine.Frame();
				effects = EffectPlayer.Instance;
				// Ready before its pool is: nothing to play yet, and no fault either.
				if (effects != null && effects.IsReady() && !effects.IsReadyToPlay())
					Assert.Null(effects.Play(DataTableEffect.ID.EFF_STEP_GRAY));
			}
			// A second wait, because the pool may still be loading after every cartridge reports
			// ready.
			for (int i = 0; i < 600 && !effects.IsReadyToPlay(); i++)
				Engine.Frame();

			// The pool hands out a waiting (inactive) object, which the caller shows.
			var first = effects.Play(DataTableEffect.ID.EFF_STEP_GRAY);
			Assert.False(first.activeSelf);
			// The pool for this effect holds one object. While that object is out, a second Play
			// returns null.
			Assert.Null(effects.Play(DataTableEffect.ID.EFF_STEP_GRAY));	// the pool holds one
			first.SetActive(true);
			Assert.NotNull(first.GetComponent<PooledEffectController>());
			Engine.Frames(20);	// 1/3 s of the 1/2 s
			Assert.True(first.activeInHierarchy);
			Engine.Frames(20);
			// 40 frames cover more than the effect's half second. The controller then deactivates
			// the object, and the next Play hands out that same object.
			Assert.False(first.activeInHierarchy);
			Assert.Same(first, effects.Play(DataTableEffect.ID.EFF_STEP_GRAY));	// the pool's one object, back again
			Assert.Null(effects.Play(DataTableEffect.ID.NONE));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void AGoldCoinAskedForWhileThePoolLoadsStillPaysItsMoney()
		{
			AppWorld.Boot();
			if (Directory.Exists(AppServices.SaveFolder))
				Directory.Delete(AppServices.SaveFolder, true);
			int paid = 0;
			bool asked = false;
			for (int i = 0; i < 600 && !asked; i++) {
				Engine.Frame();
				var effects = EffectPlayer.Instance;
				// Ready before its pool is: the coin cannot be shown, but its money still arrives.
				if (effects != null && effects.IsReady() && !effects.IsReadyToPlay()) {
					// The coin is asked for while the pool is still loading. The callback adds the
					// amount, so paid must reach 100 even though nothing can be shown.
					effects.PlayGoldEffect(Vector3.zero, Vector2.zero, 1, v => paid += v, 100);
					asked = true;
				}
			}
			// If no frame fell between the player being ready and its pool being ready, the coin
			// was never asked for and this fails.
			Assert.True(asked);
			Assert.Equal(100, paid);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppPlatformTests : AppServicesTestBase
	{
		[Fact]
		public void SteamSignedOutOwnsNoDlcAndTrophiesAndScreenshotsLandInTheSaveFolder()
		{
			AppServices.BootFresh();
			// One frame after CreateInstance, the Steam manager must be fully initialized even
			// though no user is signed in.
			AppSteamManager.CreateInstance();	// as ChapterBoot does; Steam is not signed in
			Engine.Frame();
			Assert.True(AppSteamManager.IsInstancedAndFullyInitialized());
			var manager = PlatformSpecificGF.Instance.GenericManager;
			Assert.IsType<SteamManager>(manager);
			Assert.True(manager.IsSetUp);
			Assert.True(PlatformSpecificGF.IsDLCEntitlementStateKnown);
			Assert.False(manager.HasDLCEntitlement(DataTableDLCEntitlement.ID.SwimsuitSet_Tsumugi));
			// NONE counts as owned, so content that needs no DLC is never locked.
			Assert.True(manager.HasDLCEntitlement(DataTableDLCEntitlement.ID.NONE));	// content that needs no DLC

			var common = SaveDataOrganizer.Instance.CommonSaveData;
			// 99 does not yet award DefeatXEnemiesLow but 100 does. The test therefore puts the
			// threshold between the two.
			manager.AdvanceTrophy(DataTableTrophy.ID.DefeatXEnemiesLow, 99);
			Assert.False(common.IsBackupTrophyReceived(DataTableTrophy.ID.DefeatXEnemiesLow));
			manager.AdvanceTrophy(DataTableTrophy.ID.DefeatXEnemiesLow, 100);
			manager.AdvanceTrophy(DataTableTrophy.ID.ClearCampaignNormal);
			Assert.True(common.IsBackupTrophyReceived(DataTableTrophy.ID.DefeatXEnemiesLow));

			manager.TakeScreenshot();
			// Both presses land in the same frame. After two frames exactly one .png must exist,
			// and its first four bytes must match the listed header.
			manager.TakeScreenshot();	// a second press in the same frame is dropped
			Engine.Frames(2);
			var shots = Directory.GetFiles(AppServices.SaveFolder, "*.png");
			Assert.Single(shots);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shots[0]).Take(4));

			// The trophy backups are not flushed by hand, yet both must still be there after the
			// restart.
			AppServices.Restart();
			common = SaveDataOrganizer.Instance.CommonSaveData;
			Assert.True(common.IsBackupTrophyReceived(DataTableTrophy.ID.DefeatXEnemiesLow));
			Assert.True(common.IsBackupTrophyReceived(DataTableTrophy.ID.ClearCampaignNormal));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppPersistentUITests : AppServicesTestBase
	{
		[Fact]
		public void AConfirmDialogAnswersOkAndCancel()
		{
			AppServices.BootFresh();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			var answers = new System.Collections.Generic.List<object>();

			// ShowConfirm takes the message, the two button labels, whether the positive button
			// starts selected, and the callback. The callback gets the eSelection chosen: Negative
			// for the cancel here, Positive for the submit below.
			ui.ShowConfirm("Quit?", "Yes", "No", false, answers.Add);
			Engine.Frames(60);
			Assert.True(ui.IsConfirmOpen);
			Assert.True(ui.IsAnyDialogOpen);
			TalkEventScene.Press("<Gamepad>/buttonEast");	// cancel
			Engine.Frames(60);
			Assert.False(ui.IsConfirmOpen);

			ui.ShowConfirm("Quit?", "Yes", "No", true, answers.Add);	// the positive button selected first
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");	// submit
			Engine.Frames(60);
			Assert.Equal(new object[] { UXSubmitCancelDialog.eSelection.Negative, UXSubmitCancelDialog.eSelection.Positive }, answers);
			Assert.False(ui.IsAnyDialogOpen);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The texts of the help bar's shown cells, in order.
		static string HelpBarCells(PersistentUIController ui)
		{
			// Inactive cells are skipped, and the rest are joined by spaces in hierarchy order. A
			// cell without an ExplanationText child makes Find return null and throw.
			return string.Join(" ", ui.HelpBar.GetComponentsInChildren<UXHelpBarCell>()
				.Where(c => c.gameObject.activeSelf)
				.Select(c => c.transform.Find("ExplanationText").GetComponent<TMPro.TextMeshProUGUI>().text));
		}

		[Fact]
		public void TheHelpBarShowsAProfilesCellsAndADialogsWhileItIsOpen()
		{
			AppServices.BootFresh();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			ui.ShowHelpBar(DataTableHelpBarProfile.ID.Title_SaveDataSelect);
			Assert.True(ui.IsHelpBarVisible);
			Assert.Equal("確認 キャンセル", HelpBarCells(ui));

			ui.ShowConfirm("Delete?", "Yes", "No");
			Engine.Frames(60);
			// While a dialog is open its own cells replace the profile's. Cancelling restores the
			// profile's cells.
			Assert.Equal("はい いいえ", HelpBarCells(ui));
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(60);
			Assert.Equal("確認 キャンセル", HelpBarCells(ui));

			// With IgnoreHelpBarRequests set, ShowHelpBar returns null and the bar keeps its
			// cells.
			ui.IgnoreHelpBarRequests = true;
			Assert.Null(ui.ShowHelpBar(DataTableHelpBarProfile.ID.UI_General_YesNoDialog));
			Assert.Equal("確認 キャンセル", HelpBarCells(ui));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheLoadingScreenComesOnAndGoesOff()
		{
			AppServices.BootFresh();
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			bool entered = false, exited = false;
			// IsInLoadingSequence turns true as soon as the call returns. The callback fires
			// later, after up to 300 frames.
			ui.StartEnterLoadingSequence(() => entered = true);
			Assert.True(ui.IsInLoadingSequence);
			for (int i = 0; i < 300 && !entered; i++) Engine.Frame();
			Assert.True(entered);
			Assert.True(ui.IsLoadingScreenActive);

			ui.StartExitLoadingSequence(() => exited = true, true);
			for (int i = 0; i < 300 && !exited; i++) Engine.Frame();
			Assert.True(exited);
			// The exit callback comes before the screen is fully gone. After a further 120 frames
			// both flags must be false.
			Engine.Frames(120);
			Assert.False(ui.IsLoadingScreenActive);
			Assert.False(ui.IsInLoadingSequence);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TextsTakeTheFontOfTheLanguageChosen()
		{
			AppServices.BootFresh();
			// The first text under the confirm dialog, inactive ones included, stands for all UI
			// text in the font check.
			var messageText = PersistentUIControllerGF.Instance.PersistentUIController.Confirm.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0];
			Assert.Equal("JPN_TypeA", messageText.font.name);	// Japanese keeps the fonts the UI is made with
			GameManager.Instance.ActiveLanguage = Language.Korean;
			// The language is flushed as common data, so the restart applies Korean from boot: the
			// font and its material are swapped.
			SaveDataOrganizer.Instance.RequestFlushCommonData();

			AppServices.Restart();
			messageText = PersistentUIControllerGF.Instance.PersistentUIController.Confirm.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0];
			Assert.Equal("KOR_TypeA", messageText.font.name);
			Assert.Equal("KOR_TypeA_Default", messageText.fontSharedMaterial.name);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppInputBindingTests : AppServicesTestBase
	{
		/// <summary>
		/// Holds the control for one frame and reads ButtonDown, then releases it for another frame
		/// so that the next call sees a fresh press.
		/// </summary>
		static bool Pressed(string path, Rensaren.GameFrame.Cartridge.GFCInput.ButtonType button)
		{
			UnityEngine.InputSystem.InputSystem.SetControl(path, 1);
			Engine.Frame();
			bool down = Rensaren.GameFrame.Cartridge.GFCInput.Instance.ButtonDown(button);
			UnityEngine.InputSystem.InputSystem.SetControl(path, 0);
			Engine.Frame();
			return down;
		}

		[Fact]
		public void AKeyboardRebindingChangesWhatGfcInputReadsInAMissionAndIsKept()
		{
			const Rensaren.GameFrame.Cartridge.GFCInput.ButtonType jump = Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Button01;
			AppServices.BootFresh();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			var gm = GameManager.Instance;
			var bindings = gm.InputBindingsManager;
			// The bindings manager can need a few frames after the slot loads. Up to 10 are
			// allowed.
			for (int i = 0; i < 10 && !bindings.IsInitialized; i++) Engine.Frame();
			Assert.True(bindings.IsInitialized);

			// Menus read their own keys, missions the player's.
			Assert.True(Pressed("<Keyboard>/enter", jump));
			Assert.False(Pressed("<Keyboard>/space", jump));
			gm.UseInMissionInputBindings = true;
			Assert.True(Pressed("<Keyboard>/space", jump));

			bindings.SetKeyboardFunctionInput(DataTableKeyboardFunction.ID.Jump, DataTableKeySpriteType.ID.K_Key);
			// SetKeyboardFunctionInput alone does not change what GFCInput reads.
			// RequestReapplyInputBindings is what moves Jump to K.
			gm.RequestReapplyInputBindings();
			Assert.True(Pressed("<Keyboard>/k", jump));
			Assert.False(Pressed("<Keyboard>/space", jump));
			// A key another function has is swapped: that function takes the key given up.
			bindings.SetKeyboardFunctionInput(DataTableKeyboardFunction.ID.Ninjutsu, DataTableKeySpriteType.ID.K_Key);
			Assert.Equal(DataTableKeySpriteType.ID.L_Key, bindings.GetInMissionKeyboardFunctionInput(DataTableKeyboardFunction.ID.Jump));
			gm.UseInMissionInputBindings = false;
			Assert.True(Pressed("<Keyboard>/enter", jump));
			// The slot is unloaded without a flush. After the restart Jump is on L and Ninjutsu on
			// K, so the swap was saved.
			SaveDataOrganizer.Instance.UnloadSlotData();

			AppServices.Restart();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			Engine.Frames(2);
			GameManager.Instance.UseInMissionInputBindings = true;
			Assert.True(Pressed("<Keyboard>/l", jump));
			Assert.Equal(DataTableKeySpriteType.ID.K_Key, GameManager.Instance.InputBindingsManager.GetInMissionKeyboardFunctionInput(DataTableKeyboardFunction.ID.Ninjutsu));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void APadPresetChangesWhatGfcInputReadsInAMissionOnlyAndIsKept()
		{
			const Rensaren.GameFrame.Cartridge.GFCInput.ButtonType jump = Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Button01;
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			var gm = GameManager.Instance;
			for (int i = 0; i < 10 && !gm.InputBindingsManager.IsInitialized; i++) Engine.Frame();
			Assert.True(gm.InputBindingsManager.IsInitialized);

			// Preset B swaps Cross and Circle: in a mission jump moves to Circle; the keyboard keeps its key.
			org.saveData.optionsData.ActiveControllerPreset = OptionsData.ControllerPreset.B;
			gm.UseInMissionInputBindings = true;
			Assert.True(Pressed("<Gamepad>/buttonEast", jump));
			Assert.False(Pressed("<Gamepad>/buttonSouth", jump));
			Assert.True(Pressed("<Keyboard>/space", jump));
			// For help bar icons the same preset maps Cross to Circle, so prompts match the
			// swapped pad.
			Assert.Equal(DataTableHelpBarDefaultKeyType.ID.ButtonCircle, gm.CorrectGamePadKeyTypeIDForSavedPreset(DataTableHelpBarDefaultKeyType.ID.ButtonCross));
			// Menus keep preset A.
			gm.UseInMissionInputBindings = false;
			Assert.True(Pressed("<Gamepad>/buttonSouth", jump));
			// Here the slot is flushed before it is unloaded. After the restart the mission
			// bindings still follow preset B.
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();

			AppServices.Restart();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			Engine.Frames(2);
			GameManager.Instance.UseInMissionInputBindings = true;
			Assert.True(Pressed("<Gamepad>/buttonEast", jump));
			Assert.False(Pressed("<Gamepad>/buttonSouth", jump));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
	public class AppSceneProgressTests : AppServicesTestBase
	{
		/// <summary>
		/// The first wait ends when the loading sequence finishes entering. The exit is started
		/// explicitly, and the second wait lets it finish, so the next advance starts with no
		/// loading sequence running.
		/// </summary>
		static void AdvanceAndWait(GameManager gm)
		{
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			gm.AdvanceSceneProgress(null);
			for (int i = 0; i < 300 && ui.IsInLoadingSequence; i++) Engine.Frame();
			Engine.Frames(2);	// the chapter requested is switched to on the next update
			ui.StartExitLoadingSequence(null, true);	// as the chapter arriving does
			for (int i = 0; i < 300 && ui.IsInLoadingSequence; i++) Engine.Frame();
		}

		[Fact]
		public void ASequenceRunsItsStepsInOrderBehindTheLoadingScreen()
		{
			AppServices.BootFresh();
			var gm = GameManager.Instance;
			ChapterHome.EntryState = ChapterHome.EntryStateId.Default;
			// A two-step chain: the title with its entry state, then home with its own.
			gm.CreateSceneProgressSequence(
				new ChapterTitleSceneProgressDatum(ChapterTitle.EntryStateId.StartFromActivityGameIntent),
				new ChapterHomeSceneProgressDatum(ChapterHome.EntryStateId.ReturnFromMissionFailure));
			Assert.True(gm.IsInSceneProgressSequence);

			AdvanceAndWait(gm);
			Assert.Equal("ChapterTitle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(ChapterTitle.EntryStateId.StartFromActivityGameIntent, ChapterTitle.EntryState);
			// After the first step, home's entry state is still Default, so a step sets its
			// chapter's entry state only when it is reached.
			Assert.Equal(ChapterHome.EntryStateId.Default, ChapterHome.EntryState);
			Assert.True(gm.IsInSceneProgressSequence);

			AdvanceAndWait(gm);
			Assert.Equal("ChapterHome", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(ChapterHome.EntryStateId.ReturnFromMissionFailure, ChapterHome.EntryState);
			Assert.False(gm.IsInSceneProgressSequence);
			Assert.Equal(0, Engine.ErrorCount);

			// With the queue empty the call logs one error and starts no loading. The static entry
			// states are then reset for later tests.
			gm.AdvanceSceneProgress(null);	// nothing left: refused and logged
			Assert.Equal(1, Engine.ErrorCount);
			Assert.False(PersistentUIControllerGF.Instance.PersistentUIController.IsInLoadingSequence);
			ChapterHome.EntryState = ChapterHome.EntryStateId.Default;
			ChapterTitle.EntryState = ChapterTitle.EntryStateId.Default;
		}

		[Fact]
		public void ASubSceneLoadsOnceAndIsUnloadedForTheNext()
		{
			AppServices.BootFresh();
			var loader = new SubSceneLoader();
			int completed = 0;
			loader.OnLoadCompleteEvent.AddListener(() => completed++);
			// Requesting a load returns true and sets IsLoading. Up to 60 frames are allowed for
			// CampMap_A to load.
			Assert.True(loader.RequestLoadScene("CampMap_A"));
			Assert.True(loader.IsLoading);
			for (int i = 0; i < 60 && loader.IsLoading; i++) Engine.Frame();
			var first = loader.GetScene().Value;
			Assert.True(first.isLoaded);
			Assert.Equal("CampMap_A", first.name);
			// Requesting the scene that is already loaded returns true but starts no load, and
			// fires no completion.
			Assert.True(loader.RequestLoadScene("CampMap_A"));	// already there: no second load
			Assert.False(loader.IsLoading);

			Assert.True(loader.RequestLoadScene("CampMap_B", true));
			// A request made while loading is refused with false and logs the single error counted
			// below.
			Assert.False(loader.RequestLoadScene("CampMap_C"));	// refused while loading
			for (int i = 0; i < 60 && loader.IsLoading; i++) Engine.Frame();
			Assert.False(first.isLoaded);
			Assert.Equal("CampMap_B", loader.GetScene().Value.name);
			// Two completions: CampMap_A and CampMap_B. The earlier scene is unloaded once the
			// request made with true completes.
			Assert.Equal(2, completed);
			Assert.Equal(1, Engine.ErrorCount);	// the refused request

			var second = loader.GetScene().Value;
			// Disposing the loader unloads its current scene within two frames.
			loader.Dispose();
			Engine.Frames(2);
			Assert.False(second.isLoaded);
		}
	}
	public class AppBootToTitleTests : AppServicesTestBase
	{
		[Fact]
		public void ChapterBootFadesItsSplashWaitsForTheServicesAndGoesToTheLogos()
		{
			// The folder is cleared before the boot here, because this test drives the boot scene
			// itself instead of calling Restart.
			if (Directory.Exists(AppServices.SaveFolder))
				Directory.Delete(AppServices.SaveFolder, true);
			AppWorld.Boot();
			Engine.Frame();
			// The boot scene as the engine builds it from the scene file.
			var root = TalkEventScene.Object("ChapterBoot", null);
			var splash = TalkEventScene.Object("Splash", root.transform);
			splash.AddComponent<UnityEngine.UI.Image>();
			var fader = splash.AddComponent<UXSplashImageFader>();
			// ChapterBoot is looked up by name in GameManager's assembly. With true, GetType
			// throws if it is missing. Its private fields are then set by name.
			var boot = root.AddComponent(typeof(GameManager).Assembly.GetType("ChapterBoot", true));
			TalkEventScene.Set(boot, "m_splashImageFader", fader);
			TalkEventScene.Set(boot, "m_NextChapter", new UnityEngine.AddressableAssets.AssetReference("ChapterLogos"));
			splash.SetActive(true);
			root.SetActive(true);

			Engine.Frames(60);	// fading in
			var image = splash.GetComponent<UnityEngine.UI.Image>();
			// After 60 frames the splash is partly visible, Steam has answered, and the logos
			// chapter has not started yet.
			Assert.True(image.color.a > 0f);
			Assert.True(AppSteamManager.IsInstancedAndFullyInitialized());	// Steam answered: not signed in
			Assert.NotEqual("ChapterLogos", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

			int frames = 0;
			// The count starts after those 60 frames and allows up to 900 more. The splash must be
			// fully faded (alpha 0) by the time ChapterLogos is active.
			while (frames < 900 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "ChapterLogos") { Engine.Frame(); frames++; }
			Assert.Equal("ChapterLogos", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.True(frames > 120);	// the splash's 3 s in and 1 s out came first
			Assert.Equal(0f, image.color.a, 2);
			Assert.True(GF.IsAllReady());
			// On arrival at the logos, every cartridge is ready and the loading screen is still
			// up.
			Assert.True(PersistentUIControllerGF.Instance.PersistentUIController.IsLoadingScreenActive);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ChapterLogosPlaysTheRegionsLogosSetsTheFirstLanguageAndGoesToTheTitle()
		{
			AppServices.BootFresh();
			AppSteamManager.CreateInstance();
			Engine.Frame();
			// The flag is false before the logos run, so its being true after 30 frames shows that
			// the logo chapter set it on this first run.
			Assert.False(SaveDataOrganizer.Instance.HasPlayedBefore);
			// The logo scene as the engine builds it from the scene file.
			var root = TalkEventScene.Object("ChapterLogos", null);
			root.AddComponent<RectTransform>();
			var mana = AppServices.ManaWindow(root.transform);
			var logos = root.AddComponent<ChapterLogos>();
			TalkEventScene.Set(logos, "m_manaWindow", mana);
			TalkEventScene.Set(logos, "m_nextChapter", new UnityEngine.AddressableAssets.AssetReference("ChapterTitle"));
			mana.gameObject.SetActive(true);
			root.SetActive(true);

			Engine.Frames(30);
			// The slideshow is found even if inactive. The prefix of its name shows which region's
			// logo set was spawned.
			var slideshow = root.GetComponentInChildren<UXLogoSlideshowController>(true);
			Assert.NotNull(slideshow);
			Assert.StartsWith("RUNTIMEUI_LOGOSLIDESHOW_WESTERNINTERNATIONAL", slideshow.gameObject.name);	// Steam's builds show no warning logo
			Assert.True(slideshow.IsPlaying);
			// A first run takes the platform's language (Steam's client language; English when it has none) and keeps it.
			Assert.True(SaveDataOrganizer.Instance.HasPlayedBefore);
			Assert.Equal(Language.English, SaveDataOrganizer.Instance.ActiveLanguage);

			int frames = 0;
			// The count starts after the first 30 frames and must pass 240 before ChapterTitle
			// becomes active.
			while (frames < 900 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "ChapterTitle") { Engine.Frame(); frames++; }
			Assert.Equal("ChapterTitle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.True(frames > 4 * 60);	// the rest of the 6 s slideshow played out first
			Assert.False(slideshow.IsPlaying);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The title scene as the engine builds it from the scene file: the launcher, the title movie and its three panels.
		static ChapterTitle BuildTitle(out UXTMainTitlePanel main, out UXTSaveDataSelectPanel select)
		{
			var root = TalkEventScene.Object("ChapterTitle", null);
			root.AddComponent<Canvas>();
			// A 1920×1080 reference resolution for the title's canvas scaler.
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var movieObject = TalkEventScene.Object("Movie", root.transform);
			movieObject.AddComponent<RectTransform>();
			movieObject.AddComponent<UnityEngine.UI.Image>();
			var movie = movieObject.AddComponent<UXManaImage>();
			var title = root.AddComponent<ChapterTitle>();
			TalkEventScene.Set(title, "m_movie", movie);
			// Each panel prefab comes from Addressables by key, with Result read straight after
			// the load call, and is instantiated under the root. The casts below throw if a
			// prefab's UXSlavePanel is of another type.
			UXSlavePanel Panel(string key) => UnityEngine.Object.Instantiate(UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(key).Result, root.transform).GetComponent<UXSlavePanel>();
			main = (UXTMainTitlePanel)Panel("TITLE_MAINTITLEPANEL");
			select = (UXTSaveDataSelectPanel)Panel("TITLE_SAVEDATASELECTPANEL");
			// m_subPanels receives main, save select and screen title in that order.
			TalkEventScene.Set(title, "m_subPanels", new UXSlavePanel[] { main, select, Panel("TITLE_SCREENTITLEPANEL") });
			movieObject.SetActive(true);
			root.SetActive(true);
			return title;
		}

		[Fact]
		public void TheTitleChangesLanguageGoesToSaveSelectDeletesAfterAConfirmAndAsksBeforeANewGame()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			// Slots 1 and 2 are written with default data and slot 0 is left empty, which gives
			// the save select an empty slot, a used slot and one to delete.
			org.LoadSlotData(1);
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();
			org.LoadSlotData(2);
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();
			AppSteamManager.CreateInstance();	// as ChapterBoot did
			ChapterTitle.EntryState = ChapterTitle.EntryStateId.Default;
			var title = BuildTitle(out var main, out var select);
			Assert.True(TalkEventScene.Until(() => title.IsAsyncInitComplete && main.gameObject.activeInHierarchy, 600));
			// 120 frames pass before any input, so that presses are not swallowed while the title
			// is still opening.
			Engine.Frames(120);	// the title's pop-up check takes a second

			// The ring steps to the next language at once; a button goes on to the save select.
			var before = GameManager.Instance.ActiveLanguage;
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.NotEqual(before, GameManager.Instance.ActiveLanguage);
			Assert.True(main.gameObject.activeInHierarchy);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => select.gameObject.activeInHierarchy && !main.gameObject.activeInHierarchy, 300));
			Engine.Frames(30);

			// Delete on the empty first slot: nothing asked.
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			// Delete on the empty slot 0 opens no dialog.
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Engine.Frames(10);
			Assert.False(ui.IsAnyDialogOpen);
			// The last slot: deleted after the confirm and the result notice.
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen, 60));
			Engine.Frames(30);
			// While the confirm is open, slot 2 is still on disk. It is gone only after the
			// confirm and the result notice.
			Assert.NotNull(org.CheckSaveDataInSlot(2));
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(60);
			Assert.True(ui.IsAnyDialogOpen);	// the result notice
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 300));
			Assert.Null(org.CheckSaveDataInSlot(2));
			Assert.NotNull(org.CheckSaveDataInSlot(1));
			Engine.Frames(30);

			// Cancel goes back to the main title; the save select comes back on the slot left.
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => main.gameObject.activeInHierarchy && !select.gameObject.activeInHierarchy, 300));
			Engine.Frames(30);
			// The save select reopens on slot 2, the slot it was left on, which is now empty. That
			// is why the next press asks about a new game.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => select.gameObject.activeInHierarchy && !main.gameObject.activeInHierarchy, 300));
			Engine.Frames(30);

			// The now empty slot asks before a new game; No (the default) stays.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen, 60));
			Engine.Frames(30);
			// No is selected by default, so submitting closes the dialog without loading any slot.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 300));
			Assert.False(org.IsSlotDataLoaded);
			Engine.Frames(30);

			// The used slot above is loaded and, its camp not open, mission 1's chain is requested.
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			// Slot 1 has never cleared mission 1, so loading it leads to a talk event instead of
			// the camp. On failure, the message names the selected object.
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterTalkEvent", 600), "at " + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name);
			Assert.True(org.IsSlotDataLoaded);
			Assert.Equal(1, org.saveData.slot);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheSaveSelectLoadsAUsedSlotAndRequestsTheChapterHome()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			// Clearing MISSION_0001 on Normal is what the test uses to open the camp, so this slot
			// goes home instead of to mission 1's chain.
			org.saveData.missionProgress.EnableMissionFlag(DataTableMission.ID.MISSION_0001, MissionProgress.GetMissionFlagConformDifficulty(DataTableDifficulty.ID.Normal), true);	// the camp is open
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();
			AppSteamManager.CreateInstance();	// as ChapterBoot did
			ChapterTitle.EntryState = ChapterTitle.EntryStateId.Default;
			// Home's entry state is set to something other than Default first, so Default at the
			// end shows that loading from the title reset it.
			ChapterHome.EntryState = ChapterHome.EntryStateId.ReturnFromMissionFailure;
			var title = BuildTitle(out var main, out var select);
			Assert.True(TalkEventScene.Until(() => title.IsAsyncInitComplete && main.gameObject.activeInHierarchy, 600));
			Engine.Frames(120);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => select.gameObject.activeInHierarchy && !main.gameObject.activeInHierarchy, 300));
			Engine.Frames(30);

			// The used first slot is loaded without a question and the chapter home is requested.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterHome", 600));
			Assert.True(org.IsSlotDataLoaded);
			Assert.Equal(0, org.saveData.slot);
			Assert.Equal(ChapterHome.EntryStateId.Default, ChapterHome.EntryState);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheSaveSelectStartsANewGameOnAnEmptySlotAfterAYes()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			AppSteamManager.CreateInstance();	// as ChapterBoot did
			ChapterTitle.EntryState = ChapterTitle.EntryStateId.Default;
			var title = BuildTitle(out var main, out var select);
			Assert.True(TalkEventScene.Until(() => title.IsAsyncInitComplete && main.gameObject.activeInHierarchy, 600));
			Engine.Frames(120);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => select.gameObject.activeInHierarchy && !main.gameObject.activeInHierarchy, 300));
			Engine.Frames(30);

			// The empty first slot asks; Yes starts mission 1's chain, its opening talk first, home last.
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen, 60));
			Engine.Frames(30);
			// The confirm opens with NegativeButton selected. The selection is moved to
			// PositiveButton by hand, as the player would do.
			Assert.Equal("NegativeButton", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ui.transform.GetComponentsInChildren<UXEventButton>().First(b => b.name == "PositiveButton").gameObject);	// the player moves to Yes
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterTalkEvent", 600));
			Assert.True(org.IsSlotDataLoaded);
			Assert.Equal(0, org.saveData.slot);
			Assert.Equal(DataTableTalkEvent.ID.Main00A, GameManager.Instance.TalkEvent.PlayID);
			// Main00A is already playing, so it has left the queue. The chain reads like the one
			// in the mission sequence test, minus its first talk.
			Assert.Equal("talk:Main01A mission:MISSION_0001 talk:Main01B home", AppGameManagerTests.Chain());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
