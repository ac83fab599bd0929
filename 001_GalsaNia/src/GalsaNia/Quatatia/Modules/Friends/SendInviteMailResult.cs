/*
 * Holds the email address and state string returned for an invite mail.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public class SendInviteMailResult
	{
		public string email;
		public string state;
	}
}
