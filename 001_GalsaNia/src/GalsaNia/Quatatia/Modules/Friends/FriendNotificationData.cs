/*
 * Standard popup data extended with the friend the popup concerns.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendNotificationData : StandardNotificationData
	{
		public IFriend Friend { get; set; }
	}
}
