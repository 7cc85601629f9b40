namespace Rensaren.GameFrame
{
    /// <summary>
    /// ランチャーカートリッジインターフェース<br/>
    /// ILauncherの補助クラスだが、実態クラスでの機能を外部に見せるために仲介
    /// </summary>
    public interface ILauncherCartridge
    {
        /// <summary>
        /// コンポーネント登録用<br/>
        /// LauncherにRegisterCartridgeで登録
        /// </summary>
        void Register();

        #region Properties (プロパティ)

        /// <summary>
        /// このカートリッジが登録されているゲーム用ランチャー
        /// </summary>
        ILauncher launcher { get; }

        /// <summary>
        /// Updateなどのエントリーポイント
        /// </summary>
        LancherEntryPoints entryPoints { get; }

        /// <summary>
        /// 自分を起動できるか
        /// </summary>
        bool isActiveAndEnabled { get; }
        #endregion Properties
    }
}
