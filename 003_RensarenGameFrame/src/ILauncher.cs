using UnityEngine;


namespace Rensaren.GameFrame
{

    /// <summary>
    /// ランチャーインターフェース
    ///
    ///    Launcher
    ///        |
    ///     Cartridge
    ///        |
    ///     Ignition
    ///        |
    ///     Magazine
    /// </summary>
    public interface ILauncher
    {
        /// <summary>
        /// エントリーポイントプロパティ
        /// </summary>
        LancherEntryPoints entryPoints { get; }    // Updateなどのエントリーポイント

        /// <summary>
        /// ランチャーにカートリッジを登録（Register,Register）
        /// </summary>
        /// <param name="t"></param>
        void RegisterCartridge<T>(T t) where T : class, ILauncherCartridge;

        /// <summary>
        /// ランチャーからカートリッジを登録解除
        /// </summary>
        /// <param name="t"></param>
        void DeregisterCartridge<T>(T t) where T : class, ILauncherCartridge;

        /// <summary>
        /// ランチャーからカートリッジを取得（get）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T GetCartridge<T>(T t) where T : class, ILauncherCartridge;

        /// <summary>
        /// 起動カートリッジを登録
        /// </summary>
        /// <param name="t"></param>
        /// <typeparam name="T"></typeparam>
        void RegisterWakeupCartridge<T>(T t) where T : class, ILauncherWakeupCartridgeBase;

        /// <summary>
        /// 起動カートリッジを取得
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        T GetWakeupCartridge<T>(T t) where T : class, ILauncherWakeupCartridgeBase;

        /// <summary>
        /// アクティブかどうか
        /// </summary>
        /// <returns></returns>
        bool IsActiveAndEnable();

        /// <summary>
        /// 挙動安定性
        /// </summary>
        bool safetyActive { get; set; }
        /// <summary>
        /// 挙動安定性リクエスト中フラグ
        /// </summary>
        bool isSafetyActiveRequest { get; }

        /// <summary>
        /// エントリーポイントリストの登録インデックス
        /// </summary>
        int[] entryIndexes { get; }	// LauncherOrganizerにてリストにエントリーした場合に変動するインデックス
    }
}
