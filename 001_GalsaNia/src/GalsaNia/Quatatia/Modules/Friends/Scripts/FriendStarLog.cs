/*
 * Shows a friend's star log: one entry per day with jobs done, newest first, limited to
 * MaximumStarLogEntries. Setting Friend requests the log from the friends manager. The reply
 * arrives as FriendStarLogEntriesChangedMessage, which stores the entries and rebuilds the list.
 * Missing days back to the friendship's creation are filled with zero-job placeholders.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Visit;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
	public class FriendStarLog : ViewModelBehavior
	{
		public SwipeListConfig SwipeListConfig;

		public Text Name;
		public Text Level;
		public Text SubTitle;

        public AvatarViewModel Avatar;

		public int MaximumStarLogEntries = 42;

		private IFriendsManager _manager;
		private GalsaNia.Quatatia.Modules.Cards.ICardManager _cards;

		private IFriend _friend;
		private VOFriendStarLogEntry[] _entries;

		private SwipeListContentProvider<FriendStarLogEntryViewModel,VOFriendStarLogEntry> _dataProvider;

		/// <summary>
		/// The setter stores the friend before requesting its log, because Refresh reads _friend
		/// when the reply arrives.
		/// </summary>
		public IFriend Friend
		{
			get
			{
				return _friend;
			}
			set
			{
				_friend = value;
				_manager.GetFriendStarLogJobs(Friend);
			}
		}

		/// <summary>
		/// Binds an empty list, which clears every shown log entry.
		/// </summary>
		private void HideLogEntries()
		{
			List<VOFriendStarLogEntry> newContent = new List<VOFriendStarLogEntry>();
			_dataProvider.UpdateData(newContent);
			SwipeListConfig.UpdateDataProvider(_dataProvider);
		}

	    protected override void registerServices()
	    {
	        base.registerServices();
            _manager = _serviceLocator.GetService<IFriendsManager>();
            _cards = _serviceLocator.GetService<GalsaNia.Quatatia.Modules.Cards.ICardManager>();
        }

        protected override void Init()
        {
            base.Init();
			
			AddSubscribtionForCleanup(_bus.Subscribe<FriendStarLogEntriesChangedMessage>(OnLogEntriesChanged));
        }
		
		public override void OnAwake()
		{
			base.OnAwake();
			
			_dataProvider = new SwipeListContentProvider<FriendStarLogEntryViewModel,VOFriendStarLogEntry>(SwipeListConfig) {
				UpdateDelegate = UpdateEntry,
				ResetDelegate = ResetEntry
			};
		}

		private void OnLogEntriesChanged(FriendStarLogEntriesChangedMessage m)
		{
			_entries = m.Entries;
			
			Refresh();
		}

		private void Refresh()
		{
			Level.text = Loca.Get("story_task_view_model_level", "level", _friend.Level.ToString());
			Name.text = _friend.Name;

	        if(Avatar != null)
	        {
	            Avatar.AvatarId = _friend.AvatarId;
	        }
			
			// Padding works on a copy, so _entries keeps only the entries from the last message.
			List<VOFriendStarLogEntry> entries = _entries.ToList();

			DateTime curr = DateTime.Now;
			// Walks back one day at a time from now. It adds a zero-job entry for each day with no
			// entry, and stops at the friendship's creation or once the list reaches the maximum.
			// With 3 entries and a maximum of 42, up to 39 placeholders are added.
			while(entries.Count < MaximumStarLogEntries)
			{
				if (curr < Friend.Created)
				{
					break;
				}
				// check if current day is contained
				if (!entries.Any(e => e.date.DayOfYear == curr.DayOfYear && e.date.Year == curr.Year))
				{
					entries.Add(new VOFriendStarLogEntry() { date = curr, jobs_done = 0, jobs_done_player = false });
				}
				
				curr = curr.Subtract(TimeSpan.FromDays(1));
			}
			
			// Sorts newest first, so the cut below keeps the most recent days when there are more
			// entries than the maximum.
			entries.Sort((a,b) => b.date.CompareTo(a.date));

			IEnumerable<VOFriendStarLogEntry> starlogEntries = entries.GetRange(0, Math.Min(MaximumStarLogEntries, entries.Count));
			List<VOFriendStarLogEntry> filterdEntries = starlogEntries.ToList();
			
			_dataProvider.UpdateData(starlogEntries);
			SwipeListConfig.UpdateDataProvider(_dataProvider);
			
			SubTitle.text = Loca.Get("starlog_headline", "name", _friend.Name);
		}

		private void UpdateEntry(FriendStarLogEntryViewModel m, VOFriendStarLogEntry e, int index)
		{
			m.LogEntry = e;
		}

		private void ResetEntry(FriendStarLogEntryViewModel m, int index)
		{
			m.LogEntry = null;
		}
	}
}
