/// <summary>
/// Base component whose IsActive reads and toggles its GameObject's own active flag.
/// </summary>
public abstract class UXBehaviour : UXFormattedComponent
{
	public virtual bool IsActive
	{
		get => gameObject.activeSelf;
		set => gameObject.SetActive(value);
	}
}
