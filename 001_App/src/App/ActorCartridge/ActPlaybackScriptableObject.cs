/*
 * Holds an actor's per-act playback data: a serialized list that pairs act IDs with a collection
 * of tracks. RuntimeInitialize builds an index from act ID to list position and sorts every track
 * by start time, because playback expects sorted tracks. GetParameterCollection runs that
 * initialization lazily on first use and returns the matching collection. It returns an empty one
 * when the act has no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace App.ActorCartridge
{
    /// <summary>
    /// アクターのアクションデータ：アクトID毎のトラックデータ（ActPlaybackDataCollection）を持つ
    /// </summary>
    public class ActPlaybackScriptableObject : ActorActPlaybackScriptableObjectBase
    {
        /// <summary>
        /// 1 アクト分のデータ
        /// </summary>
        [Serializable]
        public struct ActData
        {
            public DataTableAct.ID actID;
            public ActPlaybackDataCollection collection;
        }

        /// <summary>
        /// This is authored data. RuntimeInitialize overwrites the entries with their sorted
        /// versions.
        /// </summary>
        [SerializeField] private List<ActData> m_actDataList = new List<ActData>();

        /// <summary>
        /// アクトIDからリストの位置を引く
        /// </summary>
        private Dictionary<DataTableAct.ID, int> m_actIndex = null;

        /// <summary>
        /// データの無いアクトは全トラック空
        /// </summary>
        private static readonly ActPlaybackDataCollection kEmpty = default;

        /// <summary>
        /// 実行時の初期化：アクトIDの索引を作り、各トラックを開始時間順に並べる
        /// 同じアセットを使うアクター毎に呼ばれるので、2 回目以降は force でなければ何もしない
        /// </summary>
        public void RuntimeInitialize(bool force)
        {
            // The index doubles as the "already initialized" flag. If it exists and force is
            // false, the call returns without re-sorting.
            if (m_actIndex != null && !force)
            {
                return;
            }

            m_actIndex = new Dictionary<DataTableAct.ID, int>(m_actDataList.Count);
            for (int i = 0; i < m_actDataList.Count; i++)
            {
                // The List indexer hands back a copy of the ActData struct. The sorted copy is
                // stored back into the list just below.
                ActData data = m_actDataList[i];

                // トラックの再生は開始時間順を前提にしている
                SortByStartTime(ref data.collection.dataState);
                SortByStartTime(ref data.collection.dataAnimation);
                SortByStartTime(ref data.collection.dataActShift);
                SortByStartTime(ref data.collection.dataEffect);
                SortByStartTime(ref data.collection.dataAttackCollider);
                SortByStartTime(ref data.collection.dataAddMove);
                SortByStartTime(ref data.collection.dataLookAt);
                SortByStartTime(ref data.collection.dataSE);
                SortByStartTime(ref data.collection.dataComboShift);
                SortByStartTime(ref data.collection.dataGimmickSpwan);
                SortByStartTime(ref data.collection.dataSystemSwitch);
                SortByStartTime(ref data.collection.dataInGameMessage);
                SortByStartTime(ref data.collection.dataGroundTouch);
                SortByStartTime(ref data.collection.dataHoming);

                m_actDataList[i] = data;

                // 同じアクトが重複したら先のものを使う
                if (!m_actIndex.ContainsKey(data.actID))
                {
                    m_actIndex.Add(data.actID, i);
                }
            }
        }

        /// <summary>
        /// アクトのトラックデータを取得（無いアクトは空）
        /// </summary>
        public ActPlaybackDataCollection GetParameterCollection(DataTableAct.ID actID)
        {
            if (m_actIndex == null)
            {
                // Initialization runs lazily, so calling this before RuntimeInitialize still
                // works.
                RuntimeInitialize(false);
            }

            if (m_actIndex.TryGetValue(actID, out int index))
            {
                return m_actDataList[index].collection;
            }

            // Any act ID that is not in the index, including NONE, gets the shared default
            // collection.
            return kEmpty;
        }

        /// <summary>
        /// 開始時間順に並べる（同じ開始時間は元の並びのまま）
        /// </summary>
        private static void SortByStartTime<T>(ref T[] array) where T : IActPlaybackParameter
        {
            // Null or single-entry tracks are already in order, so they are left as they are.
            if (array == null || array.Length < 2)
            {
                return;
            }

            // OrderBy builds a new array, so the ref parameter replaces the caller's field with
            // it.
            array = array.OrderBy(p => p.startTime).ToArray();
        }
    }
}
