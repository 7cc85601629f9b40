/// <summary>
/// Marks a text's object so the font language controller leaves its base font in place.
/// </summary>
public interface IUXKeepBaseFont
{
}
