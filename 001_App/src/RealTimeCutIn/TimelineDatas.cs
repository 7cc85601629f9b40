/*
 * Holds one TimelineData per cut-in type. Initialize loads them one after another, and lookups by
 * type or by cut-in ID work until Release.
 */
using App.Core;
using Cysharp.Threading.Tasks;

namespace RealTimeCutIn
{
    /// <summary>
    /// リアルタイムカットインのデータをひとつのコンテナにまとめたもの。
    /// </summary>
    public class TimelineDatas
    {
        /// <summary>
        /// One slot per CutInType value, indexed by the enum's integer; the None slot stays null.
        /// </summary>
        private TimelineData[] timelines = new TimelineData[System.Enum.GetValues(typeof(CutInType)).Length];

        /// <summary>
        /// 初期化処理。
        /// </summary>
        public async UniTaskVoid Initialize()
        {
            // The addresses are indexed like timelines, with null in the None slot, which the loop
            // skips.
            string[] addrs = new string[] { null, "REALTIMECUTIN_TL_DATA_BATTLE", "REALTIMECUTIN_TL_DATA_MISSIONSTART", "REALTIMECUTIN_TL_DATA_RESULT" };

            timelines[(int)CutInType.None] = null;

            for (int i = 1; i < timelines.Length; ++i)
            {
                var tl = new TimelineData();
                tl.SetupAsync(addrs[i]).Forget();
                while (!tl.IsReady) await UniTask.DelayFrame(0);
                timelines[i] = tl;
            }
        }

        /// <summary>
        /// 指定したタイプのコンテナを取得する。
        /// </summary>
        public RealTimeCutInTimelineDataContainer GetContainer(CutInType type)
        {
            TimelineData t = timelines[(int)type];
            return (t != null) ? t.Container : null;
        }

        /// <summary>
        /// 指定したカットインIDのデータ項目を全コンテナから探して返す。
        /// </summary>
        public RealTimeCutInTimelineDataContainer.Data GetContainerData(App.DataTableRealTimeCutIn.ID cutInID)
        {
            foreach (var timeline in timelines)
            {
                if (timeline == null) continue;
                // The first container in slot order that holds the ID wins.
                var r = timeline.Container.Timelines.Find((data) => data.id == cutInID);
                if (r != null) return r;
            }

            return null;
        }

        /// <summary>
        /// 解放処理。
        /// </summary>
        public void Release()
        {
            for (int i = 0; i < timelines.Length; ++i)
            {
                if (timelines[i] != null) timelines[i].Release();
                timelines[i] = null;
            }
        }
    }
}   // RealTimeCutIn
