/*
 * Declares a single flag saying whether a wakeup cartridge is active and enabled.
 */
namespace Rensaren.GameFrame
{
    /// <summary>
    /// 動作を決めるカートリッジのインターフェース（IActiveAndEnable用）
    /// </summary>
    public interface ILauncherWakeupCartridgeBase
    {
        bool isActiveAndEnabled { get; }
    }
}
