/*
 * Gives options modals a sealed list item type adding no members.
 */
namespace App
{
    public sealed class UXOptionsModalContentItem : UXJKSModalSelectorOrSliderListItem
    {
    }
}
