/// <summary>
/// Adds no members; all of its behaviour comes from UXSlaveDetailSection bound to UXEUIController.
/// </summary>
public sealed class UXEAutoPlayIcon : UXSlaveDetailSection<UXEUIController> {
}
