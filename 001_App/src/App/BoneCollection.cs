/*
 * Maps bone IDs to Transforms for one rig. Two serialized lists, paired by index, are loaded into
 * a dictionary on Awake. GetBone and TryGetBone then look bones up by ID, so lookups find nothing
 * until RuntimeInitialize has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Rensaren.GameFrame;
using UniRx;

using App.Core;

namespace App
{
    /// <summary>
    /// ボーンコレクションカートリッジ
    /// </summary>
    [Serializable]
    [AddComponentMenu("App/Launcher/Cartridge/BoneCollection")]
    [DisallowMultipleComponent]
    public class BoneCollection : LauncherWakeupCartridgeBase<BoneCollection>
    {
        /// <summary>
        /// ボーンID
        /// </summary>
        [SerializeField] private List<DataTableBoneCollection.ID> boneIDs = new List<DataTableBoneCollection.ID>();

        /// <summary>
        /// ボーントランスフォーム
        /// </summary>
        [SerializeField] private List<Transform> boneTransforms = new List<Transform>();

        /// <summary>
        /// IDとボーンの対応表
        /// </summary>
        private Dictionary<DataTableBoneCollection.ID, Transform> m_collection = new Dictionary<DataTableBoneCollection.ID, Transform>();

        /// <summary>
        /// 呼び出されるイベント
        /// </summary>
        protected override void Awake()
        {
            // The base cartridge Awake runs before the dictionary is filled.
            base.Awake();

            // 子の要素をコレクションへ放り込んでいく
            RuntimeInitialize();
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public void RuntimeInitialize()
        {
            // 子の要素をコレクションへ放り込んでいく
            for (int i = 0; i < boneIDs.Count; i++)
            {
                // boneIDs[i] pairs with boneTransforms[i]. Dictionary.Add throws on a repeated ID,
                // which includes running RuntimeInitialize a second time over the same lists. A
                // boneTransforms list shorter than boneIDs throws on the index.
                m_collection.Add(boneIDs[i], boneTransforms[i]);
            }
        }

        /// <summary>
        /// 要素をDataTableBoneCollectionのIDで受け取る
        /// </summary>
        /// <param name="id">引き出したいボーンのID</param>
        /// <returns>指定したIDに紐づくトランスフォーム</returns>
        public Transform GetBone(DataTableBoneCollection.ID id)
        {
            /* DataTableBoneCollectionのIDで、ボーンコレクションからそのボーン情報を取得する。*/
            Transform bone = null;
            // A missing ID yields null rather than an exception, so callers must handle null.
            // TryGetBone does the same lookup but returns a success flag.
            bool isGetBone = m_collection.TryGetValue(id, out bone);

            // idに合致するボーンが存在する場合
            if (isGetBone)
            { 
                // 要素のトランスフォームを返す
                return bone;
            }
            // 合致するボーンが存在しなかった場合
            else
            {
                // nullを返す
                return null;
            }
        }

        /// <summary>
        /// 要素をDataTableBoneCollection.IDで受け取る
        /// </summary>
        /// <param name="id">引き出したいボーンのID</param>
        /// <param name="transform">取得結果</param>
        /// <returns>取得できたか</returns>
        public bool TryGetBone(DataTableBoneCollection.ID id, out Transform transform)
        {
            /* DataTableBoneCollectionのIDで、ボーンコレクションからそのボーン情報を取得する。*/
            return m_collection.TryGetValue(id, out transform);
        }
            
    }
}
