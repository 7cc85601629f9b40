/*
 * Holds compile-time constants for editor menu paths, built by joining shared segment constants so
 * each full path stays consistent when one segment changes.
 */
namespace Rensaren.Core
{
    public static class ConstSettings
    {
        //メニュー関係
        public const int AssetsCreateMenuPriority = -100;
        public const string Name_Rensaren = "ポラリス";
        public const string Path_AssetsCreate = "Assets/Create";
        /// <summary>
        /// The leading slash lets this segment be appended directly after Path_AssetsCreate.
        /// </summary>
        public const string Path_Rensaren = "/" + Name_Rensaren;

        public const string Path_Asset = "/アセット";
        public const string Path_ForRensaren = "/ポラリス用";
        public const string Path_ForApp = "/アプリ用";
        public const string Path_ScriptTemplate = "/スクリプト雛形";
        public const string Path_CreateSO = "/スクリプタブルオブジェクト作成";

        /// <summary>
        /// Resolves to Assets/Create, then the Path_Rensaren, Path_ScriptTemplate and
        /// Path_ForRensaren segments, each starting with its own slash.
        /// </summary>
        public const string Path_CreateAsset_ScriptableObjectForRensaren = Path_AssetsCreate + Path_Rensaren + Path_ScriptTemplate + Path_ForRensaren;
        public const string Path_CreateAsset_ScriptableObjectForApp = Path_AssetsCreate + Path_Rensaren + Path_ScriptTemplate + Path_ForApp;
        /// <summary>
        /// Starts with Name_Rensaren, with no leading slash and no Assets/Create prefix, unlike the
        /// Path_CreateAsset paths above.
        /// </summary>
        public const string Path_CreateAssetMenu_ScriptableObjectForRensaren = Name_Rensaren + Path_CreateSO + Path_ForRensaren;
        public const string Path_CreateAssetMenu_ScriptableObjectForApp = Name_Rensaren + Path_CreateSO + Path_ForApp;
        public const string Path_TopMenu = Name_Rensaren;

        /// <summary>
        /// These top-menu paths add literal slash segments after Name_Rensaren.
        /// </summary>
        public const string Path_TopMenu_RensarenToolRoot = Name_Rensaren + "/Tool";
        public const string Path_TopMenu_RensarenCore = Name_Rensaren + "/Core";
        public const string Path_TopMenu_RensarenCoreUtility = Name_Rensaren + "/Core/Utility";
    }
}
