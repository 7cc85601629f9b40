/*
 * Header entry of the tutorial list, using the shared base unchanged.
 */
using App.Core;
using TMPro;
using UnityEngine;

public sealed class UXHTutorialListHeaderItem : UXHTutorialListContentItemBase
{
}
