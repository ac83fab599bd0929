/*
 * Fills a notification popup with a swipe list of friend suggestions. The content provider is
 * created on the first data and reused afterwards. Each new data set is bound to the list, the
 * list is reset to its first page, and the title is set. Slots are filled by assigning or clearing
 * each row's Vo.
 */
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using UnityEngine.UI;
using Galsania.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Friends;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendSuggestionsNotification : AbstractNotification<FriendSuggestionsNotificationData>
	{
		public Text Title;
		
		public SwipeListConfig SwipeListConfig;
		
		private SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion> _suggestionContentProvider;
		
		protected override void ProcessData(FriendSuggestionsNotificationData data)
		{
			if(_suggestionContentProvider == null)
			{
				_suggestionContentProvider = new SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion>(SwipeListConfig) { UpdateDelegate = UpdateCardSlot, ResetDelegate = ResetCardSlot };
			}
			
			_suggestionContentProvider.UpdateData(data.FriendSuggestions);
			SwipeListConfig.UpdateDataProvider(_suggestionContentProvider);
			// Each new notification starts at the first page instead of the page left open last
			// time.
			_suggestionContentProvider.JumpToPage(0);
			
			Title.text = data.Title;
		}
		
		private void UpdateCardSlot(FriendSuggestionViewModel vm, VOFriendSuggestion data, int index)
		{
			vm.Vo = data;
		}
		
		private void ResetCardSlot(FriendSuggestionViewModel vm, int index)
		{
			// A null Vo makes the suggestion row hide itself.
			vm.Vo = null;
		}
	}
}
