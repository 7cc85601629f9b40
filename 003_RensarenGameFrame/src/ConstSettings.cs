namespace Rensaren.GameFrame
{
    /// <summary>
    /// 共通定数
    /// </summary>
    public static class ConstSettings
    {
        /// <summary>アプリケーションパス</summary>
        public const string AppPath = "App";
        /// <summary>スクリプト格納フォルダ</summary>
        public const string ScriptsPath = AppPath + "/Scripts";
        /// <summary>シーンフォルダ</summary>
        public const string DefaultScenesPath = AppPath + "/Scenes";

        /// <summary>チャプタシーン格納フォルダ</summary>
        public const string DefaultScenesChapterPath = DefaultScenesPath + "/Chapter";

        /// <summary>サンドボックスフォルダ</summary>
        public const string DefaultSandboxPath = AppPath + "/Sandbox";


        /// <summary>フレームワーク設定格納フォルダ</summary>
        public const string RensarenSettings = AppPath + "/RensarenSettings";
        /// <summary>ランタイム用設定フォルダ</summary>
        public const string RensarenSettingRuntimePath = RensarenSettings + "/Runtime";
        /// <summary>エディタ用設定フォルダ</summary>
        public const string RensarenSettingEditorPath = RensarenSettings + "/Editor";
        /// <summary>フレームワーク設定格納 Resourcesフォルダ</summary>
        public const string RensarenSettingResourcesPath = RensarenSettingRuntimePath + "/Resources";
        /// <summary>ゲームフレーム設定ファイル名</summary>
        public const string RensarenGameFrameSettingFileName = "RensarenGameFrameSetting";
        /// <summary>ゲームフレーム設定ロードパス</summary>
        public const string RensarenGameFrameSettingAssetPath = RensarenSettingResourcesPath + "/" + RensarenGameFrameSettingFileName;

        /// <summary>
        /// ゲームフレームのプレハブファイルパス
        /// </summary>
        public const string GameFramePrefabPath = "RensarenGameFrame/GameFrame";

        /// <summary>マウスカーソル鮮度チェック間隔</summary>
        public const float MouseStaleCheckDuration = 5.0f;
    }
}
