/*
 * Holds the mission and difficulty of a mission request, starting as NONE and Normal. SetID stores
 * a raw numeric ID. SetIndex converts a list index through the mission data table and also
 * publishes the result as GameManager.PlayMissionID.
 */
using App;
using Rensaren.GameFrame;
/// <summary>
/// ミッション情報リクエスト用
/// </summary>
class MissionRequest
{
        private DataTableMission.ID    missionID;
        public  DataTableMission.ID    Id { get { return this.missionID; } }

        // 難易度
        private DataTableDifficulty.ID difficulty;
        public DataTableDifficulty.ID difficult { get { return this.difficulty; } }

        public MissionRequest() {
            this.missionID = DataTableMission.ID.NONE;
            this.difficulty = DataTableDifficulty.ID.Normal;
        }

        public void SetID(uint _missionID)
        {
            // The number is cast straight to the enum with no table lookup.
            this.missionID = (DataTableMission.ID)_missionID;
        }
        public void SetDifficult(DataTableDifficulty.ID _difficult)
        {
            this.difficulty = _difficult;
        }

        public void SetIndex(int _missionIndex)
        {
                var dataTable = GameFrame.GetCartridge<App.Core.DataTable>();
                var run_time_data = dataTable.GetTable<DataTableMission>();
                this.missionID = run_time_data.IndexToID(_missionIndex);

                // 通知
                var gameManager = GameFrame.GetCartridge<App.Core.GameManager>();
                // Only SetIndex updates GameManager; SetID leaves PlayMissionID unchanged.
                gameManager.PlayMissionID = this.missionID;
        }

}
