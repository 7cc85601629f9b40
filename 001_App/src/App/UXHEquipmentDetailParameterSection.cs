/*
 * Parameter section with no secondary value text: the override always returns null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public sealed class UXHEquipmentDetailParameterSection : UXHEquipmentDetailParameterSectionBase
    {
        protected override UXFormattedText SecondaryValueText => null;
    }
}
