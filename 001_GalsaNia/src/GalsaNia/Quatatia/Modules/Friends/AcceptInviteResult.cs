/*
 * Outcome of accepting an invite: success flag plus validation state as reason.
 */
namespace GalsaNia.Quatatia.Modules.Friends
{
	public class AcceptInviteResult
	{
		public AcceptInviteResult () {}

		public bool Success { get; set; }

		public ValidateInviteState Reason { get; set; }
	}
}
