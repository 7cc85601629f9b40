/*
 * Debug launcher that lets the user pick a stage from a menu, load it, place the player and start
 * battle UI and BGM. _Update waits for the frame to be ready, builds the stage menu once, and on a
 * decision fades out and runs _Register. _Register creates a camera actor and registers a
 * LoadStageSystem for the chosen stage. It loads at once or first shows one button per section.
 * _LoadStage then picks a start point, spawns the player, loads the battle UI with its pause
 * handling and fades back in. _isCreateList and _isSelectStage make the list creation and
 * selection each happen once.
 */
using System;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool;
using Rensaren.Tool.DataTable;
using UnityEngine;
using UniRx;

public class TestLoadStages : LauncherCartridgeBase<TestLoadStages>
{
    [SerializeField] private GameObject                  selectStageSectionObj;
    [SerializeField] private Transform                    selectStageSectionContentTrans;
    [SerializeField] private StageSectionContent          selectStageSectionContent;
    [SerializeField] private GameObject                   startTransObj;
    [SerializeField] private Camera                       stageViewCamera;

    private LoadStage.LoadStageSystem _loadStageSystem;
    private SimpleMenu                _stageList;

    private UXBRootUIController       m_battleUIRootController = default;

    private bool _isCreateList;
    private bool _isSelectStage;

    private App.Core.DataTable  _DataTable => GameFrame.GetCartridge<App.Core.DataTable>();
    private DataTableStage      _StageTable => _DataTable.GetTable<DataTableStage>();
    private Fader               _Fader => GameFrame.GetCartridge<Rensaren.GameFrame.Cartridge.Fader>();
    private LoadStage.LoadStageParameter _param { get; set; }

    public override void Register()
    {
        // Registers _Update as this cartridge's update callback.
        Entry(update:_Update);
    }

    private void _Update(float deltaTime)
    {
        // Nothing happens until every GameFrame cartridge reports ready.
        if (GameFrame.IsAllReady() == false) return;

        // After a decision _Update does nothing, so the fade and _Register start only once.
        if (_isSelectStage) return;

        if (!_isCreateList)
        {
            _CreateList();
            return;
        }

        // A cancelled menu also ends but isDecide stays false, so it never starts loading.
        if (_stageList.isEnd() && _stageList.isDecide())
        {
            _isSelectStage = true;
            // _Register runs when the fade-out completes, using the app-wide cancel token.
            _Fader.FadeOutBlack(1f, async () => await _Register(GameFrame.appCancelToken));
        }
    }

    private void _CreateList()
    {
        selectStageSectionObj.SetActive(false);

        _stageList = SimpleMenu.Instantiate();
        _stageList.SetTitle("StageList(Debug)");
        _stageList.transform.SetParent(transform, false);

        for (var i = 0; i < _StageTable.GetDataCount(); i++)
        {
            // Row i is labelled with the stage ID at index i. _Register maps GetIndex back through
            // IndexToID, which relies on Add numbering rows in order.
            _stageList.Add(_StageTable.IndexToID(i).ToString());
        }

        _stageList.Open();
        _isCreateList = true;
    }

    private async UniTask _Register(System.Threading.CancellationToken token = default)
    {
        Camera.main.SetActive(false);
        var actor = await GameFrame.GetCartridge<ActorManager>().CreateActor(DataTableActor.ID.CAMERA);
        actor.gameObject.SetActive(true);

        _loadStageSystem = new LoadStage.LoadStageSystem();
        // Subscribed before the stage loads, so cross-stage events reach this LoadStageSystem.
        _SetLoadStageSectionReciver();

        _param = new LoadStage.LoadStageParameter
        {
            stageId = _StageTable.IndexToID(_stageList.GetIndex())
        };
        _loadStageSystem.Register(_param);
        
        // Unsplit stages load now; otherwise the section picker waits for a click that calls
        // _EndSelectStageSectionNo.
        if (_loadStageSystem.IsNotSplitSection)
        {
            await _LoadStage(token);
            return;
        }

        selectStageSectionObj.SetActive(true);

        for (var i = 0; i < _loadStageSystem.AllSectionsNo.Length; i++)
        {
            var content =
                Instantiate(selectStageSectionContent, selectStageSectionContentTrans);
            // content is declared inside the loop, so each click handler captures its own button
            // and sectionNo.
            content.sectionNo = _loadStageSystem.AllSectionsNo[i];
            content.OnClickAct = async () =>
                await _EndSelectStageSectionNo(content.sectionNo, token);
        }
    }

    private async UniTask _EndSelectStageSectionNo(int startSectNo, System.Threading.CancellationToken token)
    {
        selectStageSectionObj.SetActive(false);

        // Removes every section button so the picker is empty if it is shown again.
        foreach (Transform v in selectStageSectionContentTrans)
        {
            Destroy(v.gameObject);
        }

        // The chosen section is written into the same parameter object passed to Register earlier.
        _param.sectionNo = startSectNo;
        await _LoadStage(token);
    }

    private async UniTask _LoadStage(System.Threading.CancellationToken token = default)
    {
        // The stage loads before start-point selection begins.
        await _loadStageSystem.Entry(token);

        var startPointSystem = new SelectStageViewStartPoint();
        // Waits until the player has placed the marker and returns the marker's position; this
        // call ends with a fade to black.
        var startPos         = await startPointSystem.GetStartPos(stageViewCamera, startTransObj, token);

        var pc = await GameFrame.GetCartridge<ActorManager>().CreateActor(DataTableActor.ID.PLAYER00);
        pc.transform.position = startPos;
        pc.SetActive(true);

        await _LoadMenu(token);

        SoundPlayerGF.Instance.StopAllBGM();
        SoundPlayerGF.Instance.PlayBGMFromTableID(DataTableBGM.ID.BGMBATTLE_GORGE);
        TimeKeeper.Instance.pauseEnable = true;
        // Fades in from the black left by GetStartPos.
        _Fader.FadeInBlack(1f);
    }

    private async UniTask _LoadMenu(System.Threading.CancellationToken token = default)
    {
        await GameFrame.AllReadyWaitTask();
        // Waits while isInstancing is false, that is, until the persistent UI controller reports
        // it exists.
        await UniTask.WaitWhile(() => PersistentUIControllerGF.isInstancing is false, PlayerLoopTiming.Update, token);

        var wo = GameFrame.GetCartridge<WorldObjects>();
        await UniTask.WaitWhile(() =>
        {
            // The player actor was just created, so this waits for WorldObjects to register it.
            if (wo.player == null) return true;
            return false;
        }, PlayerLoopTiming.Update, token);

        var dataTable = GameFrame.GetCartridge<App.Core.DataTable>();
        await PersistentUIControllerGF.Instance.PersistentUIController.HelpBarAsync;
        var (root, _) = await AddressableUtils.LoadAndInstantiatePrefabWithComponent<UXBRootUIController>(dataTable.GetTable<DataTableResource>().Data(DataTableResource.ID.UI_BATTLEUICANVAS).prefabAddress);
        m_battleUIRootController = root;

        TimeKeeper.Instance.pauseEnable = true;

        // AddTo ties the subscription to this GameObject, so it is disposed when the object is
        // destroyed.
        GameManager.Instance.Reciver().Subscribe(packet =>
        {
            // Only pause messages with a non-zero argInt open the pause UI.
            if (packet.id == DataTableMessage.ID.System_Pause && packet.argInt != 0)
            {
                m_battleUIRootController.PauseUIController.Show(eEndpointAction =>
                {
                    switch (eEndpointAction)
                    {
                        // Nothing, Retire and Retry all just resume play here.
                        case UXBPauseMenuInternal.eEndpointAction.Nothing:   ResumeFromPause(); break;
                        case UXBPauseMenuInternal.eEndpointAction.Retire:    ResumeFromPause(); break;
                        case UXBPauseMenuInternal.eEndpointAction.Retry: ResumeFromPause(); break;
                    }
                });
            }
        }).AddTo(this.gameObject);
    }

    private void _SetLoadStageSectionReciver()
    {
        GameManager.Instance.Reciver().Subscribe(async packet =>
        {
            if (packet.id == DataTableMessage.ID.InGameEvent_AcrossStage)
            {
                // The message payload is read with as, so a payload of another type becomes null
                // and section.param throws.
                var section = packet.argReference0 as AcrossStageSection;
                // Each message starts a section change without waiting for earlier changes to
                // finish.
                await _loadStageSystem.ChangeSection(section.param, false, GameFrame.appCancelToken);
            }
        }).AddTo(gameObject);
    }

    internal static void ResumeFromPause()
    {
        // Clears the pause flag and sends InGame_SwitchCamera with argInt 1 and Vector3.right.
        TimeKeeper.Instance.isPause = false;
        GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, 1, Vector3.right, null, null));
    }
}
