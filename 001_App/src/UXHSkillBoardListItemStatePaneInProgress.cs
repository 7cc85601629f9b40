/// <summary>
/// In-progress state pane; all its behaviour comes from the data-table-text pane base.
/// </summary>
public sealed class UXHSkillBoardListItemStatePaneInProgress : UXHSkillBoardListItemStatePaneDataTableText  {} //~UXHSkillBoardListItemStatePaneInProgress
