/*
 * Loads each cut-in actor's animation data container from an Addressables prefab, with one
 * AnimationData per actor ID kept in AnimationDatas. Create looks up the address in the cut-in
 * actor data table and starts SetupAsync without awaiting it. It then waits for the loading flag
 * to drop and returns the container, which is null when loading failed. An entry that is already
 * ready is returned again without reloading.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;

namespace RealTimeCutIn {

    internal class AnimationData : RuntimeDataBase {
        // アニメーションデータ（AnimationData）

        private UnityEngine.GameObject m_obj;
        /// <summary>
        /// The component taken from the loaded prefab; null until a load succeeds and after
        /// Release.
        /// </summary>
        private RealTimeCutInAnmDataContainer m_container = null;

        public RealTimeCutInAnmDataContainer Container { get { return m_container; } }

        /// <summary>
        /// True from the start of SetupAsync until its finally block runs; Create polls it.
        /// </summary>
        private bool m_loading = false;

        public bool IsLoading { get { return m_loading; } }

        public async UniTaskVoid SetupAsync(string addr) {
            // 初期化.
            Release();
            // Set before the first await, so a caller checking IsLoading right after starting this
            // method sees true.
            m_loading = true;
            try {
                // Assetbundle の読み込み.
                m_obj = await Addressables.LoadAssetAsync<UnityEngine.GameObject>(addr);
                // A null asset leaves IsReady false.
                if (m_obj == null) return;

                // データコンテナ.
                m_container = m_obj.GetComponent<RealTimeCutInAnmDataContainer>();
                // A prefab without the component stays held in m_obj until Release frees it.
                if (m_container == null) return;

                IsReady = true;
            } finally {
                m_loading = false;
            }
        }

        public override void Release() {
            m_container = null;
            // Frees the loaded prefab through the shared utility and clears the field by ref.
            CutinUtils.Utils.Release(ref m_obj);
            IsReady = false;
        }
    }

    public class AnimationDatas {
        // アニメーションデータ管理クラス（AnimationDatas）

        private System.Collections.Generic.Dictionary<App.DataTableRealTimeCutInActors.ID, AnimationData> animations =
            new System.Collections.Generic.Dictionary<App.DataTableRealTimeCutInActors.ID, AnimationData>(
                typeof(App.DataTableRealTimeCutInActors.ID).GetEnumValues().Length);

        public async UniTask<RealTimeCutInAnmDataContainer> Create(App.DataTableRealTimeCutInActors.ID actorID) {
            // DataContainer の作成.

            // 指定のIDの設定がなかったら作る.
            AnimationData data = null;
            animations.TryGetValue(actorID, out data);
            if (data == null) animations[actorID] = data = new AnimationData();

            // Only entries that are not ready are loaded, so a failed entry is tried again on the
            // next call.
            if (data.IsReady == false) {
                // アドレス.
                string addr = null;
                App.DataTableRealTimeCutInActors.DataPack packRealTimeCutInActors;
                if (Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableRealTimeCutInActors>().TryGetData(actorID, out packRealTimeCutInActors)) {
                    // With no table row, addr stays null and is still passed to SetupAsync.
                    addr = packRealTimeCutInActors.dataContainerAddress;
                }

                // Forget runs SetupAsync synchronously up to its first await, so IsLoading is
                // already true when the wait below starts.
                data.SetupAsync(addr).Forget();
                // Waits for the loading task to finish; the returned container is null when
                // loading did not succeed.
                await UniTask.WaitUntil(() => { return !data.IsLoading; });
            }

            return data.Container;
        }

        public RealTimeCutInAnmDataContainer GetContainer(App.DataTableRealTimeCutInActors.ID actorID) {
            // アニメーションのコンテナを取得する.
            AnimationData data;
            if (animations.TryGetValue(actorID, out data)) {
                // Returns the entry's container even when it is not ready, in which case it is
                // null.
                return data.Container;
            }
            return null;
        }

        public bool TryGetContainer(App.DataTableRealTimeCutInActors.ID actorID, out RealTimeCutInAnmDataContainer container) {
            // アニメーションのコンテナを取得する.
            AnimationData data;
            // Returns true whenever an entry exists, even if its container is null.
            if (animations.TryGetValue(actorID, out data)) {
                container = data.Container;
                return true;
            }
            container = null;
            return false;
        }

        public void Release() {
            ReleaseContainers();
        }

        public void ReleaseContainers() {
            // 全解放.
            foreach (var d in animations) {
                d.Value?.Release();
            }
            // Clearing after Release means the next Create builds fresh entries.
            animations.Clear();
        }
    }

}
