/*
 * Notification data that adds the list of friend suggestions shown in the popup.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Galsania.Quatatia.Modules.Friends.Scripts
{
	public class FriendSuggestionsNotificationData : StandardNotificationData
	{
		public IEnumerable<VOFriendSuggestion> FriendSuggestions { get; set; }
	}	
}
