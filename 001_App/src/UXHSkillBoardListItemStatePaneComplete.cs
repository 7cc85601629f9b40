/// <summary>
/// Adds nothing to its base and only gives the complete state its own type.
/// </summary>
public sealed class UXHSkillBoardListItemStatePaneComplete
	: UXHSkillBoardListItemStatePaneDataTableText
{
}
