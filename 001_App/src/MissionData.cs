using App;
/// <summary>
/// ミッションデータ用
/// </summary>
class MissionData
{
        /// <summary>
        /// Holder for one mission's table row.
        /// </summary>
        public DataTableMission.DataPack missionData;
}
