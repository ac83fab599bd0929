/*
 * Backend notification data extended with the numeric id of a friend invite.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendInviteNotificationData : BackendNotificationData
	{
		public FriendInviteNotificationData () {}

		public int InviteId { get; set; }
	}
}
