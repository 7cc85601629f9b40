/// <summary>
/// Marks a list panel whose items and modal content items are the UXJKS common ones; the items
/// receive it as their ListPanel.
/// </summary>
public interface IUXJKSCommonListPanel
{
}
