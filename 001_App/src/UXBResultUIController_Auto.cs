/*
 * Runs the battle result screen as a sequence of Animator states: main score, overall rank icon,
 * dearness gauges and, for some missions, an obtained-weapon page. Create sets up the sub-panels,
 * the help bar and a table that maps each ASMState index to an Animator full-path hash.
 * OnAnimEnter, registered in OnEnable, records which listed state was entered and runs that
 * state's sounds and panel calls. _update polls the OK button each frame, and AdvanceState uses
 * the recorded state to push the Animator on. Entering ResultComplete raises OnCompleteEvent.
 * Create has to run before input is polled or any state is entered, because those paths read
 * m_input and the hash table that Create fills. UXBResultWeaponUI fills the weapon page
 * asynchronously and adds the dropped weapon to the save data.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using App;

public class UXBResultUIController : UXFormattedAnimator, IUXKeySpriteRefreshable
{
	public UnityEvent OnCompleteEvent
	{
		get
		{
			return m_onCompleteEvent;
		}
	}

	public RawImage BGRawImage
	{
		get
		{
			return m_bgRawImage;
		}
	}

	// Properties
	protected override Action<float> UpdateAction { get { { return new System.Action<float>(_update); } } }

	/// <summary>
	/// Constants
	/// </summary>
	private static class ASMState
	{
		/// <summary>
		/// Each value is an index into m_asmStateFullPathHashArray, so the order here must match
		/// the order of aAnimStates in Create.
		/// </summary>
		public const int Screen_In = 0;
		public const int Screen_In_Wait = 1;
		public const int OverallRankIcon_In = 2;
		public const int Overallrankicon_In_Wait = 3;
		public const int Help_In = 4;
		public const int ResultMainOut = 5;
		public const int Dearness_In = 6;
		public const int Dearness_In_Wait = 7;
		public const int DearnessHelpIn = 8;
		public const int DearnessOut = 9;
		public const int DearnessOutClose = 10;
		public const int WeaponIn = 11;
		public const int WeaponStatusIn = 12;
		public const int WeaponHelpIn = 13;
		public const int WeaponOut = 14;
		public const int ResultComplete = 15;
		public const int count = 16;
	}

	private static class AnimTrigger
	{
		/// <summary>
		/// Passed to Animator.SetTrigger by name, so the Animator controller needs trigger
		/// parameters with exactly these names.
		/// </summary>
		public const string EndScore = "EndScore";
		public const string EndResultMain = "EndResultMain";
		public const string EndDearnessLvlUp = "EndDearnessLvlUp";
		public const string EndDearnessInfo = "EndDearnessInfo";
		public const string EndDearnessInfoClose = "EndDearnessInfoClose";
		public const string EndWeaponObtain = "EndWeaponObtain";
	}

	/// <summary>
	/// Privates
	/// </summary>
	[SerializeField]
	private UXBResultMainUI m_resultMain;
	[SerializeField]
	private UXBResultDearnessUI m_resultDearness;
	[SerializeField]
	private UXBResultWeaponUI m_resultWeapon;
	[SerializeField]
	private UXHelpCellController m_helpBarCellController;
	[SerializeField]
	private RawImage m_bgRawImage;
	private Rensaren.GameFrame.Cartridge.GFCInput m_input;
	private App.Core.GameManager m_gameManager;
	private UXHelpBarCell m_helpBarCell;
	/// <summary>
	/// Index is an ASMState constant and the value is that state's full-path hash. The array is
	/// filled in Create and cleared in DoDispose.
	/// </summary>
	private int[] m_asmStateFullPathHashArray;
	/// <summary>
	/// The ASMState index of the state entered last. OnAnimEnter overwrites it and AdvanceState
	/// reads it. Any value that matches no case in AdvanceState ignores input.
	/// </summary>
	private int m_currentAnimState;
	/// <summary>
	/// Plays the total-rank sound 0.5 seconds after OverallRankIcon_In restarts it, so it follows
	/// the zoom sound.
	/// </summary>
	private TimedTask m_overallSEDelayTimer;

	private UnityEvent m_onCompleteEvent = new UnityEvent();
	/// <summary>
	/// Calls base Create first, then wires the sub-panels. When the main panel completes, a high
	/// rank fires EndScore so the Animator plays the rank icon entry. Otherwise the Animator jumps
	/// straight to Overallrankicon_In_Wait. This is the same choice AdvanceState makes when input
	/// skips the score.
	/// </summary>
	public void Create(App.Core.GameManager _gameManager, Rensaren.GameFrame.Cartridge.GFCInput _input)
	{
		Create();
		m_input = _input;
		m_gameManager = _gameManager;
		m_resultMain.Create(m_gameManager);
		m_resultMain.OnCompleteEvent.AddListener(() =>
		{
			if (m_resultMain.IsHighOverallRank)
			{
				Animator.SetTrigger(AnimTrigger.EndScore);
			}
			else
			{
				Animator.Play(m_asmStateFullPathHashArray[ASMState.Overallrankicon_In_Wait]);
			}
		});

		// The dearness panel also receives the live save data held by SaveDataOrganizer.
		m_resultDearness.Create(m_gameManager, Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData);
		m_resultDearness.OnCompleteEvent.AddListener(() =>
		{
			Animator.SetTrigger(AnimTrigger.EndDearnessLvlUp);
		});

		m_resultWeapon.Create(m_gameManager);
		m_helpBarCell = m_helpBarCellController.GetComponent<UXHelpBarCell>();
		m_helpBarCellController.Create();

		// Sets the collider to end where the explanation text ends, for example anchored x 40 plus
		// preferred width 120 gives 160. It relies on RecalcTextOffset having already set the text
		// position.
		m_helpBarCell.RecalcTextOffset(8f);
		m_helpBarCell.SetColliderWidth(m_helpBarCell.ExplanationTextRectTransform.anchoredPosition.x + m_helpBarCell.ExplanationTextPreferredWidth);

		string[] aAnimStates = {
							nameof(ASMState.Screen_In),
							nameof(ASMState.Screen_In_Wait),
							nameof(ASMState.OverallRankIcon_In),
							nameof(ASMState.Overallrankicon_In_Wait),
							nameof(ASMState.Help_In),
							nameof(ASMState.ResultMainOut),
							nameof(ASMState.Dearness_In),
							nameof(ASMState.Dearness_In_Wait),
							nameof(ASMState.DearnessHelpIn),
							nameof(ASMState.DearnessOut),
							nameof(ASMState.DearnessOutClose),
							nameof(ASMState.WeaponIn),
							nameof(ASMState.WeaponStatusIn),
							nameof(ASMState.WeaponHelpIn),
							nameof(ASMState.WeaponOut),
							nameof(ASMState.ResultComplete)
						};

		// Resolves the names under "Base Layer" into hashes. Because this array follows ASMState
		// order, each hash lands at its constant's index.
		m_asmStateFullPathHashArray = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(aAnimStates, true, "Base Layer");

		m_overallSEDelayTimer = new TimedTask(0.5f, false);
		m_overallSEDelayTimer.OnCompleteEvent.AddListener(() => Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_SHOW_TOTALRANK, null, null, App.DataTableSESelectorLabel.ID.NONE, null));
	}

	public void InitDisplay()
	{
		// Index 0 is Screen_In.
		m_currentAnimState = 0;

		m_resultMain?.InitDisplay();
		m_resultDearness?.InitDisplay();
		// The help bar reads "Next" until the last page is reached, where Dearness_In or WeaponIn
		// switches it to "End".
		m_helpBarCell.SetExplanationTextContent(App.DataTableText.ID.General_Next);

		Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_CAMERA_SHUTTER, null, null, App.DataTableSESelectorLabel.ID.NONE, null);
	}

	private void OnEnable()
	{
		if (Animator == null)
		{
			CacheReferences();
		}

		AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll(Animator, OnAnimEnter);
	}

	private void OnAnimEnter(UnityEngine.Animator animator, AnimatorStateInfo info, int layerIndex)
	{
		// Converts the entered state's hash back into its ASMState index.
		m_currentAnimState = IEnumerableExtensions.IndexOf(m_asmStateFullPathHashArray, info.fullPathHash);

		switch (m_currentAnimState)
		{
			case ASMState.Screen_In:
				Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_SHOW_RESULT);
				break;

			case ASMState.Screen_In_Wait:
				m_resultMain.AdvanceScoreElement();
				break;

            case ASMState.OverallRankIcon_In:
				Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_ZOOM_TOTALRANK);

                // Restarts the 0.5 second delay for the total-rank sound on each entry.
                m_overallSEDelayTimer.RestartExec();

                break;

			case ASMState.Overallrankicon_In_Wait:
				m_resultMain.OverallRankIconAnimator.enabled = true;
				break;

			case ASMState.Help_In:
				ShowSubtitle();
				break;

			case ASMState.ResultMainOut:
				UXSEPlayer.Play(UXSEPlayer.eSE.OK);
				// Closes the voice subtitle that Help_In may have opened, if it is still showing.
				if (App.Core.PersistentUIControllerGF.ObjectInstance.SubtitlePane.IsInUse)
				{
					App.Core.PersistentUIControllerGF.ObjectInstance.SubtitlePane.ForceClose();
				}
				break;

			case ASMState.Dearness_In:
				// Without a weapon page to follow, dearness is the final page.
				if (!IsWeaponGettedMission())
				{
					m_helpBarCell.SetExplanationTextContent(App.DataTableText.ID.General_End);
				}
				break;

			case ASMState.Dearness_In_Wait:
				m_resultDearness.StartLerpGauges();
				break;

			case ASMState.DearnessHelpIn:
				break;

			case ASMState.DearnessOut:
				UXSEPlayer.Play(UXSEPlayer.eSE.OK);
				break;

			case ASMState.DearnessOutClose:
				UXSEPlayer.Play(UXSEPlayer.eSE.OK);
				break;

			case ASMState.WeaponIn:
				m_helpBarCell.SetExplanationTextContent(App.DataTableText.ID.General_End);
				Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_GET_WEAPON);
				break;

			case ASMState.WeaponStatusIn:
				break;

			case ASMState.WeaponHelpIn:
				break;

			case ASMState.WeaponOut:
				UXSEPlayer.Play(UXSEPlayer.eSE.OK);
				break;

			case ASMState.ResultComplete:
				CompleteAction();
				break;
		}


	}

	private void _update(float deltaTime)
	{
		// Checks the OK button once per update tick.
		if (m_input.ButtonDown(Rensaren.GameFrame.CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.OKButton))
		{
			AdvanceState();
		}
	}

	private void AdvanceState()
	{
		// Input is handled only in the states listed below. In all other states the press is
		// ignored and the Animator runs on by itself.
		switch (m_currentAnimState)
		{
			// Skips the score count. The state it jumps to follows the same high-rank rule as the
			// main panel's completion listener.
			case ASMState.Screen_In_Wait:
				if (m_resultMain.IsHighOverallRank)
				{
					Animator.Play(m_asmStateFullPathHashArray[ASMState.OverallRankIcon_In]);
				}
				else
				{
					Animator.Play(m_asmStateFullPathHashArray[ASMState.Overallrankicon_In_Wait]);
				}
				m_resultMain?.SkipScoreAnimation();
				break;

			case ASMState.Help_In:
				Animator.SetTrigger(AnimTrigger.EndResultMain);
				break;

			case ASMState.Dearness_In_Wait:
				// Finishes the gauges at once instead of moving the Animator.
				m_resultDearness.ForceComplete();
				break;

			case ASMState.DearnessHelpIn:
				// Picks between two triggers. True goes on toward the weapon page; false fires the
				// closing trigger, and the dearness page is then the final one.
				if (IsWeaponGettedMission())
				{
					Animator.SetTrigger(AnimTrigger.EndDearnessInfo);
				}
				else
				{
					Animator.SetTrigger(AnimTrigger.EndDearnessInfoClose);
				}
				break;

			case ASMState.WeaponHelpIn:
				Animator.SetTrigger(AnimTrigger.EndWeaponObtain);
				break;
		}
	}


	private void CompleteAction()
	{
		m_onCompleteEvent?.Invoke();
	}

	private bool IsWeaponGettedMission()
	{
		// True only when the mission names a weapon other than NONE and GameManager.GetWeapon
		// returns null for that ID.
		return m_gameManager.MissionGetWeaponId != App.DataTableWeapon.ID.NONE && m_gameManager.GetWeapon(m_gameManager.MissionGetWeaponId) == null;
	}

	/// <summary>
	/// Returns false without showing anything if any required singleton is missing or not ready, if
	/// there is no buddy on this side, or if the rank has no voice for that buddy. Otherwise it
	/// returns the result of SubtitlePane.Show.
	/// </summary>
	private bool ShowSubtitle()
	{
		if (!Rensaren.GameFrame.CartridgeBase<App.Core.RealTimeCutInSystemManager>.isInstancing
		|| !Rensaren.GameFrame.CartridgeBase<App.Core.RealTimeCutInSystemManager>.Instance.IsReady()
		|| !Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing
		|| !Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.IsReady()
		|| !Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing
		|| !Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady()
		)
		{
			return false;
		}

		App.ActorCartridge.Actor actorThisSide = Rensaren.GameFrame.CartridgeBase<App.Core.RealTimeCutInSystemManager>.Instance.GetResultBuddyOnThisSide;

		if (actorThisSide == null)
		{
			return false;
		}

		// The rank is read from the save data for the mission and difficulty that were just
		// played.
		App.DataTableRank.ID rank = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.missionClearData
			.GetOverallRank(m_gameManager.PlayMissionID, m_gameManager.MissionDifficult);

		App.DataTableRank.DataPack rankData = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableRank>().Data(rank);

		//Resultボイス取得
		App.DataTableVoicedStatement.ID voiceID = App.DataTableVoicedStatement.ID.NONE;
		// Each buddy reads its own voice column from the rank row. Any other actor keeps NONE, so
		// no subtitle is shown.
		switch (actorThisSide.actorID)
		{
			case App.DataTableActor.ID.BUDDY_A:
				voiceID = (App.DataTableVoicedStatement.ID)rankData.resultVoiceA;
				break;

			case App.DataTableActor.ID.BUDDY_B:
				voiceID = (App.DataTableVoicedStatement.ID)rankData.resultVoiceB;
				break;

			case App.DataTableActor.ID.BUDDY_C:
				voiceID = (App.DataTableVoicedStatement.ID)rankData.resultVoiceC;
				break;

			default:
				break;
		}

		if (voiceID == App.DataTableVoicedStatement.ID.NONE)
		{
			return false;
		}

		return App.Core.PersistentUIControllerGF.ObjectInstance.SubtitlePane.Show(voiceID);
	}

	public void RequestKeySpriteRefresh()
	{
		m_helpBarCellController?.RequestKeySpriteRefresh();
	}

	/// <summary>
	/// Disposes the sub-panels, clears every reference and destroys the background texture. A
	/// texture assigned through BGRawImage must not be used after this runs.
	/// </summary>
	protected override void DoDispose()
	{
		base.DoDispose();

		m_resultMain?.Dispose();
		m_resultDearness?.Dispose();
		m_resultWeapon?.Dispose();
		m_helpBarCell?.Dispose();
		m_helpBarCellController?.Dispose();

		m_resultMain = null;
		m_resultDearness = null;
		m_resultWeapon = null;
		m_helpBarCell = null;
		m_helpBarCellController = null;

		m_bgRawImage?.SetActive(false);

		if (m_bgRawImage?.texture != null)
		{
			Destroy(m_bgRawImage.texture);
			m_bgRawImage.texture = null;
		}

		m_input = null;

		m_gameManager = null;

		m_asmStateFullPathHashArray = null;

		// Listeners are removed before the timer is disposed, so the delayed sound can no longer
		// be triggered.
		m_overallSEDelayTimer?.OnCompleteEvent?.RemoveAllListeners();
		m_overallSEDelayTimer?.Dispose();
		m_overallSEDelayTimer = null;

		m_onCompleteEvent?.RemoveAllListeners();
		// After disposal OnCompleteEvent returns null.
		m_onCompleteEvent = null;
	}
}

public class UXBResultWeaponUI : UXFormattedComponent
{
	/// <summary>
	/// Privates
	/// </summary>
	[SerializeField]
	UXAddressableSpriteImage[] m_weaponImages = new UXAddressableSpriteImage[3];
	[SerializeField]
	UXDataTableText m_titleText;
	[SerializeField]
	UXFormattedText m_weaponNameText;
	[SerializeField]
	UXFormattedText m_weaponUserNameText;
	App.Core.GameManager m_gameManager;
	DataTableLocalizedAssetManager<UnityEngine.Sprite, App.DataTableWeapon.ID> m_weaponSpriteAssetManager;

	public void Create(App.Core.GameManager _gameManager)
	{
		m_gameManager = _gameManager;

		foreach (UXAddressableSpriteImage spriteImage in m_weaponImages)
		{
			// Null array entries are skipped here.
			spriteImage?.Create();
		}

		m_titleText.Create();
		m_weaponNameText.Create();
		m_weaponUserNameText.Create();
	}

	protected override System.Func<System.Threading.CancellationToken, Cysharp.Threading.Tasks.UniTask> AsyncInitFunc
	{
		get
		{
			return _AsyncInit;
		}
	}
	/// <summary>
	/// Polls each Update until the data table is ready. It returns early when the mission has no
	/// weapon drop. Otherwise it fills the images and texts, then waits for the save data before
	/// adding the weapon to it.
	/// </summary>
	private async Cysharp.Threading.Tasks.UniTask _AsyncInit(System.Threading.CancellationToken token)
	{
		if (!Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing || !Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady()) { bool isDataTableReady() { return Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing && Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady(); } await Cysharp.Threading.Tasks.UniTask.WaitUntil(isDataTableReady, Cysharp.Threading.Tasks.PlayerLoopTiming.Update, default(System.Threading.CancellationToken)); }

		if (!m_gameManager.MissionHasWeaponDrop)
		{
			return;
		}

		App.DataTableWeapon.DataPack weaponData = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableWeapon>().Data(m_gameManager.MissionGetWeaponId);

		string address = weaponData.expansionImageAddress;
		foreach (UXAddressableSpriteImage spriteImage in m_weaponImages)
		{
			spriteImage.LoadSpriteAtAddress(address);
		}

		m_weaponNameText.SetTextBasic(weaponData.nameTextID.GetLocalizedText());

		// The owner name is resolved in three steps, weapon to battle character to menu character.
		// That name is inserted into the Result_WeaponExclusive format text.
		App.DataTableBattleCharacter.DataPack character = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableBattleCharacter>().Data((App.DataTableBattleCharacter.ID)weaponData.equipCharacter);
		App.DataTableMenuCharacter.DataPack name = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableMenuCharacter>().Data((App.DataTableMenuCharacter.ID)character.menuCharacterID);
		m_weaponUserNameText.SetTextBasic(string.Format(App.DataTableText.ID.Result_WeaponExclusive.GetLocalizedText(), name.nameTextID.GetLocalizedText()));

		if (!Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing || !Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.IsReady()) { bool isSaveDataReady() { return Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing && Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.IsReady(); } await Cysharp.Threading.Tasks.UniTask.WaitUntil(isSaveDataReady, Cysharp.Threading.Tasks.PlayerLoopTiming.Update, default(System.Threading.CancellationToken)); }

		// The weapon is added at the level given by weaponLevelStartID.
		Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.playerBasic.AddWeapon(
			new App.Weapon(m_gameManager.MissionGetWeaponId, (App.DataTableWeaponLevel.ID)weaponData.weaponLevelStartID));
	}

	protected override void DoDispose()
	{
		base.DoDispose();

		m_titleText?.Dispose();
		m_weaponNameText?.Dispose();
		m_weaponUserNameText?.Dispose();
		m_weaponSpriteAssetManager?.Dispose();

		m_titleText = null;
		m_weaponNameText = null;
		m_weaponUserNameText = null;
		m_weaponSpriteAssetManager = null;
		m_gameManager = null;

		// Each image is disposed before the array reference is cleared.
		if (m_weaponImages != null)
		{
			foreach (var weaponImage in m_weaponImages)
			{
				weaponImage?.Dispose();
			}
			m_weaponImages = null;
		}
	}
}
