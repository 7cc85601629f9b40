/*
 * Three skill levels numbered 0 to 2, with NONE as 3.
 */
namespace App
{
	public enum SpecialSkillLevel
	{
		LV01,
		LV02,
		LV03,
		NONE
	};
}
