/*
 * Gives each user role a fixed number; values five through nine mark kinds of ban.
 */
namespace GalsaNia.Quatatia.User
{
	public enum UserRole
	{
		User = 0,
		Tester = 1,
		Admin = 2,

		Deleted = 3,
		
		Editor = 4,
		
		Banned_Role = 5,

		Banned_By_Multi = 6,
		Banned_By_Cheat = 7,
		Banned_By_Insult = 8,

		Banned_By_Payment = 9
	}
}
