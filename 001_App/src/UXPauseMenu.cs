/*
 * Gives static access to the pause menu, which is the persistent UI controller's three-way dialog.
 * IsLoaded and Show both need the controller to exist and its three-way dialog to be loaded. Load
 * waits until the controller exists and then awaits that dialog. Show opens the dialog with
 * Continue selected and turns the chosen index back into eSelection for the caller.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// ポーズメニュー用のクラス
/// </summary>
public static class UXPauseMenu
{
    /// <summary>
    /// 選択肢enum
    /// </summary>
    public enum eSelection
    {
        Continue = 0,
        Quit,
        Restart
    }

    private const eSelection c_eDefaultSelection = eSelection.Continue;

    /// <summary>
    /// Uses TryObjectInstance, so a missing controller gives false instead of failing.
    /// </summary>
    public static bool IsLoaded
    {
        get
        {
            PersistentUIController controller = App.Core.PersistentUIControllerGF.TryObjectInstance;
            if (null == controller)
            {
                return false;
            }

            return controller.IsThreeWayLoaded;
        }
    }

    public static async UniTask<UXThreeWayDialog> Load()
    {
        PersistentUIController controller = null;

        // WaitUntil checks once per player-loop frame, so Load does not finish until the
        // controller instance exists.
        await UniTask.WaitUntil(() =>
        {
            return null != (controller = App.Core.PersistentUIControllerGF.TryObjectInstance);
        });

        return await controller.ThreeWayAsync;
    }

    /// <summary>
    /// ポーズメニューを表示
    /// </summary>
    public static bool Show(System.Action<eSelection> _onClosedCallback)
    {
        if (_onClosedCallback == null)
        {
            Debug.LogError("_onClosedCallback not implemented!");

            return false;
        }

        PersistentUIController controller = App.Core.PersistentUIControllerGF.ObjectInstance;
        if (null == controller)
        {
            return false;
        }

        if (!controller.IsThreeWayLoaded)
        {
            return false;
        }

        // The three option labels are passed in enum order, so index 0 maps to Continue, 1 to Quit
        // and 2 to Restart.
        controller.ShowThreeWay("ポーズメニュー", "続ける", "任務中断", "再挑戦", (int)c_eDefaultSelection, (nSelectedIdx) =>
        {
            _onClosedCallback((eSelection)nSelectedIdx);
        });

        return true;
    }
}
