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
	// App's services (issue 8, jobs 2 to 12), each through App's own code after AppWorld's boot.
	static class AppServices
	{
		internal static string SaveFolder => Path.Combine(Application.persistentDataPath, Rensaren.Core.SaveDataBase.DirectoryName);

		// A first run: no save data on disk, the game booted until every cartridge is ready.
		internal static void BootFresh()
		{
			if (Directory.Exists(SaveFolder))
				Directory.Delete(SaveFolder, true);
			Restart();
		}

		// Another run on the same disk.
		internal static void Restart()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
		}
	}

	// Leaves no save data behind for the tests that run next.
	public abstract class AppServicesTestBase : System.IDisposable
	{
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
			var table = global::App.Core.DataTable.Instance.GetTable<DataTableText>();
			Assert.Equal("Yes", table.Data(DataTableText.ID.General_Yes).contentENG);

			// A first run is in Japanese; the language set through GameManager is the one read next.
			Assert.Equal("はい", DataTableText.ID.General_Yes.GetLocalizedText());
			GameManager.Instance.ActiveLanguage = Language.English;
			Assert.Equal("Yes", DataTableText.ID.General_Yes.GetLocalizedText());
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
			Assert.Null(org.CheckSaveDataInSlot(1));
			org.LoadSlotData(1);
			Assert.True(org.IsSlotDataLoaded);
			Assert.Equal(SaveDataInfo.kDevelopVersion, org.saveData.info.developVersion);
			Assert.Equal(OptionsData.VolumeDefaultAbsolute, org.saveData.optionsData.SEVolumeAbsolute);
			Assert.Equal(0, org.saveData.playerBasic.money);
			org.saveData.optionsData.SEVolumeAbsolute = 40;
			org.saveData.optionsData.BGMVolumeAbsolute = 150;	// kept within 0..100
			org.saveData.playerBasic.money = 1234;
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();
			Assert.False(org.IsSlotDataLoaded);
			GameManager.Instance.ActiveLanguage = Language.English;
			org.HasPlayedBefore = true;
			org.RequestFlushCommonData();

			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			Assert.Equal(Language.English, org.ActiveLanguage);
			Assert.True(org.HasPlayedBefore);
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
			org.saveData.info.developVersion = SaveDataInfo.kDevelopVersion - 1;
			org.UnloadSlotData();

			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			Assert.Equal(500, org.CheckSaveDataInSlot(2).playerBasic.money);
			org.LoadSlotData(2);
			Assert.Equal(0, org.saveData.playerBasic.money);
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
			gm.MoneyChangedEvent.AddListener(v => heard = v);
			gm.Money = 20000000;	// capped
			Assert.Equal(10000000, heard);
			gm.Money = 2500;
			Assert.Equal(2500, heard);
			gm.SetBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi, DataTableWeapon.ID.MetumanoKen);
			gm.AddClothes(DataTableClothes.ID.Tsumugi_Swimsuit_1);
			gm.SetBattleCharacterActiveClothes(BattleCharacterType.Tsumugi, DataTableClothes.ID.Tsumugi_Swimsuit_1);

			// Buddy items: a slot refills to the item's use count, and a chest's gain never goes past it.
			gm.RefillAllBuddyItemSupplies();
			Assert.Equal(1, gm.GetBuddyItemHeldCount(0));
			gm.DecrementActiveBuddyItemHeldCount();
			Assert.False(gm.HasActiveBuddyItemSupplies);
			gm.ApplyBuddyItemGainFromTreasureChest(DataTableBuddyItem.ID.TimeBomb);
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
			using (GameManager.Instance.Reciver().Subscribe(new Observer(a.Add)))
			using (GameManager.Instance.Reciver().Subscribe(new Observer(b.Add)))
				GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.System_Pause, 7));
			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.System_Pause, 8));
			Assert.Single(a);
			Assert.Equal(7, b[0].argInt);
			Assert.Equal(DataTableMessage.ID.System_Pause, a[0].id);
			Assert.Single(b);
		}

		sealed class Observer : System.IObserver<GameManagerMessage.Packet>
		{
			readonly System.Action<GameManagerMessage.Packet> m_next;
			internal Observer(System.Action<GameManagerMessage.Packet> next) { m_next = next; }
			public void OnNext(GameManagerMessage.Packet value) => m_next(value);
			public void OnError(System.Exception error) => throw error;
			public void OnCompleted() { }
		}

		// The steps GameManager has queued, read from its sequence (which has no reader of its own).
		static string Chain()
		{
			const BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
			var sequence = typeof(GameManager).GetField("m_sceneProgressSequence", f).GetValue(GameManager.Instance);
			var queue = (System.Collections.IEnumerable)typeof(SceneProgressSequence).GetField("m_progressQueue", f).GetValue(sequence);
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

			ChapterHome.ShowNormalGameClearDialogs = false;
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0027, DataTableDifficulty.ID.Normal);
			Assert.Equal("talk:Main27A mission:MISSION_0027 talk:Main27C staffroll talk:Main28A home", Chain());
			Assert.True(ChapterHome.ShowNormalGameClearDialogs);

			// A watched pre-mission talk is left out when the caller skips watched talks.
			SaveDataOrganizer.Instance.saveData.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main27A);
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0027, DataTableDifficulty.ID.Normal, true);
			Assert.Equal("mission:MISSION_0027 talk:Main27C staffroll talk:Main28A home", Chain());

			// Once cleared, a mission is played alone.
			progress.EnableMissionFlag(DataTableMission.ID.MISSION_0027, MissionProgress.GetMissionFlagConformDifficulty(DataTableDifficulty.ID.Normal), true);
			gm.CreateMissionSceneProgressSequence(DataTableMission.ID.MISSION_0027, DataTableDifficulty.ID.Normal);
			Assert.Equal("mission:MISSION_0027 home", Chain());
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
			GameManager.Instance.Reciver().Subscribe(new Observer(p => { if (p.id == DataTableMessage.ID.System_Pause) pauses.Add(p.argInt); }));
			keeper.pauseEnable = true;
			keeper.isPause = true;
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
			for (int i = 0; i < 10; i++) { Engine.Frame(); scales.Add(Time.timeScale); }
			Assert.Equal(1f, scales[0]);	// the hit frame itself still runs
			Assert.InRange(scales.Count(s => s == 0f), 5, 6);
			Assert.Equal(1f, scales[9]);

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
			org.saveData.optionsData.SEVolumeAbsolute = 50;
			org.saveData.optionsData.BGMVolumeAbsolute = 40;
			var sound = SoundPlayerGF.Instance;

			var se = sound.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL);
			Assert.Equal("SE_BATTLE", se.CueSheet);
			Assert.Equal(3, se.CueId);
			Assert.Equal(0.5f, se.DynamicVolume);
			Assert.True(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
			SoundPlayerGF.EnableSERequests = false;
			Assert.Null(sound.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
			SoundPlayerGF.EnableSERequests = true;
			Engine.Frames(3);	// a cue with no sound ends at once; its source goes back to the pool
			Assert.False(sound.IsPlayingSEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
			for (int i = 0; i < 40; i++) {	// more than the pool's 32 sources, each recalled when it ends
				Assert.NotNull(sound.PlaySEFromTableID(DataTableSE.ID.SE_HIT_SMALL));
				Engine.Frames(2);
			}

			var menu = sound.PlayBGMFromTableID(DataTableBGM.ID.BGMMENU);
			Assert.Equal("BGM", menu.CueSheet);
			Assert.Equal(1, menu.CueId);
			Assert.Equal(0.4f, menu.DynamicVolume, 3);
			org.saveData.optionsData.BGMVolumeAbsolute = 80;
			sound.RequestReflectSystemVolume();
			Assert.Equal(0.8f, menu.DynamicVolume, 3);
			Engine.Frames(10);
			Assert.True(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMMENU));	// a loop plays on

			sound.RequestFadeMostRecentlyStartedBGMIntoNextBGM(0.5f, DataTableBGM.ID.BGMOPENING);
			Assert.True(sound.IsFadeOutNextBGM());
			Engine.Frames(60);
			Assert.False(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMMENU));
			Assert.True(sound.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMOPENING));
			Assert.Equal(DataTableBGM.ID.BGMOPENING, sound.MostRecentlyStartedBGMID);
			Assert.Equal(0.8f, sound.GetBGMDynamicVolume(DataTableBGM.ID.BGMOPENING), 3);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
