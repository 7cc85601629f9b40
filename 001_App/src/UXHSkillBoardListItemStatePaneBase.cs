/// <summary>
/// Shows or hides a pane by toggling its own GameObject; creation isn't run on Awake.
/// </summary>
public abstract class UXHSkillBoardListItemStatePaneBase
	: UXFormattedComponent
{
	public bool IsActive
	{
		get => gameObject.activeSelf;
		set => gameObject.SetActive(value);
	}

	protected sealed override bool RunCreateOnAwake => false;
}
