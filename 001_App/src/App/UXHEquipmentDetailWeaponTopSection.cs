/*
 * Weapon detail section whose default target level is the weapon's current level.
 */
namespace App
{
	public sealed class UXHEquipmentDetailWeaponTopSection :
		UXHEquipmentDetailWeaponBaseSection
	{
		#region Target Level

		protected override DataTableWeaponLevel.ID CurrentLevelIDToDefaultTargetID(DataTableWeaponLevel.ID _eCurrentLevelID)
		{
			return _eCurrentLevelID;
		}

		#endregion // Target Level
	}
}
