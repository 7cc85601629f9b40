/// <summary>
/// The loading screen of the persistent UI: shown while a scene sequence loads.
/// </summary>
public sealed class UXLoadingScreen : UXCommonBase
{
    public bool IsActive
    {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }
}
