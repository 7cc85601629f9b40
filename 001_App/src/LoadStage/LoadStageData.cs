using System.Collections.Generic;
using App;
using App.Core;
using Rensaren.GameFrame;

namespace LoadStage
{
    /// <summary>
    /// A stage's scene addresses from the data tables: its base and skybox scenes from DataTableStage,
    /// and its sections' scenes from the DataTableStageSection rows of the stage's section scene group,
    /// keyed by section number in table order.
    /// </summary>
    public class LoadStageData
    {
        public class StageSectionData
        {
            public int SectionNo;
            public string SectionSceneAddress;
        }

        public string BaseSceneAddress { get; }
        public string SkyboxSceneAddress { get; }
        public Dictionary<int, List<StageSectionData>> stageSectionDataDic { get; } = new Dictionary<int, List<StageSectionData>>();

        public LoadStageData(DataTableStage.ID stageId)
        {
            var dataTable = CartridgeBase<DataTable>.Instance;
            ref var stageDatum = ref dataTable.GetTable<DataTableStage>().Data(stageId);
            BaseSceneAddress = stageDatum.baseSceneAddress;
            SkyboxSceneAddress = stageDatum.skyboxSceneAddress;

            var sectionTable = dataTable.GetTable<DataTableStageSection>();
            for (int i = 0; i < sectionTable.Count; i++)
            {
                ref var sectionDatum = ref sectionTable.Data(i);
                if (sectionDatum.sectionSceneGroupId != stageDatum.sectionSceneGroupId) { continue; }

                if (!stageSectionDataDic.TryGetValue(sectionDatum.sectionNo, out var sectionList))
                {
                    sectionList = new List<StageSectionData>();
                    stageSectionDataDic.Add(sectionDatum.sectionNo, sectionList);
                }
                sectionList.Add(new StageSectionData { SectionNo = sectionDatum.sectionNo, SectionSceneAddress = sectionDatum.sectionSceneAddress });
            }
        }
    }
}
