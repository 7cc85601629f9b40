#if UNITY_EDITOR || ENABLE_DEBUG
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using System;

public sealed class DataTableBGMViewerModule : DataTableViewerModuleGeneric<DataTableBGM, DataTableBGM.ID>
{
    protected override DataTableBGM.ID NONE_ID { get { return DataTableBGM.ID.NONE; } }

    void PlayBGMAsCurrent(DataTableBGM.ID _eBGMID)
    {
        CurrentID = _eBGMID;

        if (DataTableBGM.ID.NONE == CurrentID)
        {
            return;
        }

        SoundPlayerGF se = CartridgeBase<SoundPlayerGF>.Instance;

        se.StopAllBGM();

        se.PlayBGMFromTableID(CurrentID);
    }

    protected override void OnSelectIndex(int _nIdx) { CurrentID = (DataTableBGM.ID)Table.GetKeyFromIndex(_nIdx); }

    public void OnReplay()
    {
        if (DataTableBGM.ID.NONE == CurrentID)
        {
            return;
        }

        PlayBGMAsCurrent(CurrentID);
    }

    protected sealed override void DoOnAButtonPressed()
    {
        OnReplay();
    }

    protected override async UniTask<bool> Init()
    {
        await base.Init();

        await UniTask.WaitUntil(() => CartridgeBase<SoundPlayerGF>.isInstancing);
        SoundPlayerGF seGF = CartridgeBase<SoundPlayerGF>.Instance;
        await UniTask.WaitUntil(() => seGF.IsReady());
        await UniTask.WaitUntil(() => false == seGF.IsLoading);

        return true;
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
