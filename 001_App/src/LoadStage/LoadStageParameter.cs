namespace LoadStage
{
    /// <summary>
    /// What a stage load is asked for: the stage, and the section the player starts in.
    /// </summary>
    public class LoadStageParameter
    {
        public App.DataTableStage.ID stageId;
        public int sectionNo;
    }
}
