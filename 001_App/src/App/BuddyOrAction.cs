/*
 * Two-way choice, Buddy = 0 and Action = 1, so the default is Buddy.
 */
namespace App
{
	public enum BuddyOrAction
	{
		Buddy,
		Action,
	};
}
