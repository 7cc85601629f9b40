using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App;
using static AppConsts.Options;
using App.Core;

/// <summary>
/// Debug launcher cartridge of the save data debug scene: once the persistent UI is ready it makes
/// sure a save slot is loaded, so the save data panels have data to show and change.
/// </summary>
[AddComponentMenu("App/Launcher/Cartridge/ChapterDebugSaveData")]
class ChapterDebugSaveData : LauncherCartridgeBase<ChapterDebugSaveData>
{
    public override void Register()
    {
        Entry(_firstTimeInitialize, _initialize, null, null, null, null, null, _update);
    }

    /// <summary>
    /// The slot loaded when the scene starts with none loaded.
    /// </summary>
    const int c_nDebugSlot = 0;

    void _firstTimeInitialize(Unit a)
    {
        AsyncInitialize().Forget();
    }

    void _initialize(bool a)
    {

    }

    async UniTaskVoid AsyncInitialize()
    {
        // 他の準備の完了を待機する
        await UniTask.WaitUntil(() => { return PersistentUIControllerGF.IsInstanceReady; });
        PersistentUIControllerGF persistent = PersistentUIControllerGF.Instance;

        await UniTask.WaitUntil(() => { return CartridgeBase<SaveDataOrganizer>.isInstancing; });
        SaveDataOrganizer saveDataOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
        if (!saveDataOrganizer.IsSlotDataLoaded)
        {
            saveDataOrganizer.LoadSlotData(c_nDebugSlot);
        }

        await UniTask.FromResult(0);
    }

    void _update(float deltaTime)
    {

    }
}
