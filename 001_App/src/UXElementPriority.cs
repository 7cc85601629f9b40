/// <summary>
/// The layer a persistent UI element is put under: PersistentUIController parents each element under
/// the child of the base canvas's CanvasGroup at this index, so the values follow the children's order
/// (0 lowest, 5 topmost, as UXCommonBase's priority range).
/// </summary>
public enum UXElementPriority
{
    Layer0 = 0,
    Layer1 = 1,
    Layer2 = 2,
    Layer3 = 3,
    Layer4 = 4,
    Layer5 = 5,
}
