using UnityEngine;
using Rensaren.Core;

namespace Rensaren.GameFrame
{
    /// <summary>
    /// ポーラリスゲームフレーム設定
    /// </summary>
    public class RensarenGameFrameSetting : SingletonScriptableObjectBase<RensarenGameFrameSetting>
    {
        /// <summary>
        /// チャプターシーン構成情報
        /// </summary>
        [UnityEngine.HideInInspector][UnityEngine.SerializeField]
        public ChapterScenes chapterScenes;

        /// <summary>
        /// カートリッジ情報
        /// </summary>
        [SerializeField] 
        [InterfaceOrderableList]
        [UnityEngine.Header("ゲームフレームカートリッジ早期(シーン開始時には存在するもの)")]
        public CartridgeList firstCartridges;

        /// <summary>
        /// カートリッジ情報
        /// </summary>
        [SerializeField]
        [InterfaceOrderableList]
        [UnityEngine.Header("ゲームフレームカートリッジ(初期化でasync処理が必要で1フレーム以上必要な物)")]
        public CartridgeList cartridges;

        /// <summary>
        /// Launcherの最大管理数
        /// </summary>
        [SerializeField]
        [UnityEngine.Header("ランチャーワーク最大数(同時使用されるコンポーネント数)")] 
        public int numLauncherWork = 10000;

        /// <summary>
        /// フレームレート固定
        /// </summary>
        [SerializeField]
        [UnityEngine.Header("フレームレート強制設定 -1でUnity設定 default(60)")] 
        public float frameRate = 60.0f;

        /// <summary>
        /// 1フレーム実行間隔
        /// </summary>
        [Header("fixedDeltaTime default(1/60)")]
        [SerializeField]
        public float fixedDeltaTime = 1.0f / 60.0f;
    }

    /// <summary>
    /// カートリッジリスト
    /// </summary>
    [System.Serializable]
    public class CartridgeList : InterfaceOrderableList<ICartridge>
    {

    }
}
