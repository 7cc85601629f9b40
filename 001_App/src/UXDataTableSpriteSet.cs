/// <summary>
/// Sprite set base whose type parameter must be an enum ID type.
/// </summary>
public abstract class UXDataTableSpriteSet<TID> : UXSpriteSet where TID: System.Enum
{

}
