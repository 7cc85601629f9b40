/*
 * Stores inspector-set timeline assets, each paired with a DataTableRealTimeCutIn ID, and destroys
 * those assets when the component is destroyed.
 */
using System.Collections.Generic;
using App;
using CutinUtils;
using UnityEngine;
using UnityEngine.Playables;

namespace RealTimeCutIn
{
    /// <summary>
    /// タイムラインデータが複数保存できるクラス
    /// </summary>
    [System.Serializable]
    public class RealTimeCutInTimelineDataContainer : MonoBehaviour
    {
        /// <summary>
        /// Serialized but hidden, and not read in this class.
        /// </summary>
        [SerializeField, HideInInspector] private CutInType type;
        [SerializeField] private List<Data> timelines;
        
        public List<Data> Timelines => timelines;

        #region　MonoBehaviour

        private void OnDestroy()
        {
            foreach (var data in timelines)
            {
                // Null entries are skipped. The field is passed by ref so that SafeDestroy can
                // change the entry's stored reference.
                if (data != null)
                {
                    Utils.SafeDestroy(ref data.timeline);
                }
            }
            
            timelines.Clear();
        }
        #endregion

        [System.Serializable]
        public class Data
        {
            public PlayableAsset timeline;
            public DataTableRealTimeCutIn.ID id = DataTableRealTimeCutIn.ID.NONE;
        }
    }
}
