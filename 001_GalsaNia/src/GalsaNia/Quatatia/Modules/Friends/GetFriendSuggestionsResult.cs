/*
 * Wraps the list of friend suggestions in a data field.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class GetFriendSuggestionsResult
	{
		public List<VOFriendSuggestion> data;
	}
}
