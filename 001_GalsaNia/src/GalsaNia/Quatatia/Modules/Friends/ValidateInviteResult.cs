/*
 * Invite validation outcome: state, username, email, and whether it is an email.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public class ValidateInviteResult
	{
		public bool IsEmail;
		public string Username;
		public ValidateInviteState State;
		public string Email;

		public ValidateInviteResult () {}
	}
}
