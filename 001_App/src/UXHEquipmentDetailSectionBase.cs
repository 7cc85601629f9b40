/*
 * Empty common base that ties equipment detail sections to UXHEquipmentTopPanel.
 */
using UnityEngine;

public class UXHEquipmentDetailSectionBase : UXSlaveDetailSection<UXHEquipmentTopPanel>
{
}
