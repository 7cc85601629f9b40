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
/// Debug launcher cartridge; only _firstTimeInitialize, _initialize and _update are registered, and
/// all are empty.
/// </summary>
[AddComponentMenu("App/Launcher/Cartridge/ChapterDebugSaveData")]
class ChapterDebugSaveData : LauncherCartridgeBase<ChapterDebugSaveData>
{
    public override void Register()
    {
        Entry(_firstTimeInitialize, _initialize, null, null, null, null, null, _update);
    }

    void _firstTimeInitialize(Unit a)
    {


    }

    void _initialize(bool a)
    {

    }

    /// <summary>
    /// Not called from anything in this class.
    /// </summary>
    async UniTaskVoid AsyncInitialize()
    {
        // 他の準備の完了を待機する
        await UniTask.WaitUntil(() => { return PersistentUIControllerGF.IsInstanceReady; });
        PersistentUIControllerGF persistent = PersistentUIControllerGF.Instance;


        await UniTask.FromResult(0);
    }

    void _update(float deltaTime)
    {

    }
}
