/// <summary>
/// Common base that binds skill board detail sections to UXHSkillBoardListPanel as their master.
/// </summary>
public abstract class UXHSkillBoardDetailSectionBase : UXSlaveDetailSection<UXHSkillBoardListPanel> {

}
