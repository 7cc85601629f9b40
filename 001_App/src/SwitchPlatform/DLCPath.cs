/*
 * Holds one compile-time string constant, copied into every referencing call site.
 */
namespace SwitchPlatform
{
	public static class DLCPath
	{
		public const string kAocMoutBaseName = "AocData_";
	}
}
