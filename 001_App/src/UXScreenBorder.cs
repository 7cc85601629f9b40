/// <summary>
/// Component whose IsActive property reads and sets its own GameObject's activeSelf.
/// </summary>
public sealed class UXScreenBorder : UXCommonBase // CCもどきの上下の黒帯相当の挙動を実現するためのComponent
{
    // ★メモ：ScreenSpace - OverlayのCanvas直下のImageでレターボックス的な黒塗りを作る前提

    public bool IsActive {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }
}
