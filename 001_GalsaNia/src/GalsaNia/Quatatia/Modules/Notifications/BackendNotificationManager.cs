/*
 * Fetches backend notifications through UserService and turns each new one into a popup, using
 * handlers registered per notification type. It publishes those popups on the message bus, highest
 * priority first. A refresh runs on every simulation tick and on every level up; a response cached
 * by StartDataManager is used once before service calls take over. It also reports notifications
 * as fetched and can run a callback once the server confirms. InitializeSelf hooks the UserService
 * events and the bus subscriptions, and DeInitializeSelf unhooks the events.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using Galsania.Quatatia.Modules.StartData;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Utils;
using Logger = GalsaNia.Core.Utils.Logger;


namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// Standard notification data with the backend notification id added.
    /// </summary>
    public class BackendNotificationData : StandardNotificationData
    {
		public int Id
		{
			get;
			set;
		}
	}

	public class BackendNotificationManager : InitializableService, IBackendNotificationManager
	{
	    private UserService _userService;
	    /// <summary>
	    /// Ids already processed. Each id becomes a popup at most once for the life of this
	    /// manager, and the list only grows.
	    /// </summary>
	    private List<int> _knownIDs;
	    private StartDataManager _startDataManager;
	    /// <summary>
	    /// Callbacks waiting for a fetched confirmation, keyed by notification id. The dictionary
	    /// is created on first use.
	    /// </summary>
	    private Dictionary<int, NotificationFetchedHandler> _fetchedHandlers;
	    /// <summary>
	    /// Maps a notification type to the handler that builds its popup config. It is filled by
	    /// AddNotificationHandler.
	    /// </summary>
	    private Dictionary<int, BackendNotificationHandler> _handlers;
	    
		#region Init

		public BackendNotificationManager(IMessageBus messageBus, UserService userService, StartDataManager startDataManager) : base(messageBus)
		{
			_bus = messageBus;
			_startDataManager = startDataManager;
			_userService = userService;
			_knownIDs = new List<int>();
			this.IsInitializedSelf = false;

		}
		
		public override InitPriority Priority
		{
			get
			{
				return InitPriority.Application;
			}
		}
		
		public override int PriorityNum
		{
			get
			{
				return 1;
			}
		}

		public void RefreshNotifications()
		{
		    // The cached start-data response is consumed once and then cleared, so later refreshes
		    // call the service.
		    if (_startDataManager.CachedResponse != null
		        && _startDataManager.CachedResponse.User_getNotifications != null)
		    {
                //cached result should be handled only once
                getNotifications_OnComplete(_startDataManager.CachedResponse.User_getNotifications);
                _startDataManager.CachedResponse.User_getNotifications = null;
		    }
		    else
		    {
                // The call is asynchronous. Results arrive in getNotifications_OnComplete through
                // the event hooked in InitializeSelf.
                _userService.GetNotifications();		        
		    }
		}

		public void SetNotificationFetched(int id)
		{
			SetNotificationFetched(id, null);
		}

	    public void SetNotificationFetched(int id, Dictionary<string, object> param)
	    {
	        _userService.SetNotificationFetched(id, param);
	    }

		/// <summary>
		/// onFetched runs when setNotificationFetched_OnComplete receives this id. Registering a
		/// second callback for an id that is still waiting makes Dictionary.Add throw.
		/// </summary>
		public void SetNotificationFetched(int id, Dictionary<string, object> param, NotificationFetchedHandler onFetched)
		{
			if (_fetchedHandlers == null)
			{
				_fetchedHandlers = new Dictionary<int, NotificationFetchedHandler>();
		    }
			_userService.SetNotificationFetched(id, param);
			_fetchedHandlers.Add(id, onFetched);
		}

	    protected override void InitializeSelf()
		{
            InitNotificationHandler();

			// These hooks must be in place before RefreshNotifications calls the service, or the
			// responses go unhandled.
			_userService.getNotifications.OnComplete += getNotifications_OnComplete;
			_userService.getNotifications.OnError += onError;

			_userService.setNotificationFetched.OnComplete += setNotificationFetched_OnComplete;
			_userService.setNotificationFetched.OnError += onError;
			
			// Subscriptions are registered for cleanup. DeInitializeSelf itself only removes the
			// UserService events.
			AddSubscribtionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Park.Messages.SimTickMessage>(OnSimulationTick));
			AddSubscribtionForCleanup(_bus.Subscribe<LevelUp>(OnLevelUp));

			this.IsInitializedSelf = true;
		}	
		
		protected override void DeInitializeSelf()
		{
			_userService.getNotifications.OnComplete -= getNotifications_OnComplete;
			_userService.getNotifications.OnError -= onError;
			
			_userService.setNotificationFetched.OnComplete -= setNotificationFetched_OnComplete;
			_userService.setNotificationFetched.OnError -= onError;
		}

		private void OnSimulationTick(GalsaNia.Quatatia.Park.Messages.SimTickMessage message)
		{
		    // Every tick either consumes the cached response or sends a new service request.
		    RefreshNotifications();
		}

        private void OnLevelUp(LevelUp levelUp)
        {
            RefreshNotifications();
        }
		#endregion Init
		

		#region Events
		
		private void getNotifications_OnComplete(GetNotificationsResponse result)
		{
            Logger.Log("notifications received", LogLevel.Info);
		    List<ShowPopupMessage> popups = new List<ShowPopupMessage>();
			foreach (VOBackendNotification notification in result)
			{
				// An id is marked known whether or not a handler exists for its type. A handler
				// added later therefore never sees ids that were already processed.
				bool known = _knownIDs.Contains(notification.Id);

				if (!known)
				{
				    _knownIDs.Add(notification.Id);
			        if (_handlers.Keys.Contains(notification.Type))
			        {
			            Logger.Log("notificationtype: "+notification.Type, LogLevel.Info);
                        // The handler converts the raw notification into the NotificationConfig
                        // that the popup message unpacks.
                        popups.Add(new ShowPopupMessage(this, _handlers[notification.Type](notification)));
			            Logger.Log("success", LogLevel.Info);
			        }
				}
			}
		    // Popups are collected first so they can be published in priority order.
		    popups.Sort(SortByPriority);
		    foreach (var popup in popups)
		    {
                _bus.Publish(popup);		        
		    }

		}

	    private int SortByPriority(ShowPopupMessage a, ShowPopupMessage b)
	    {
            // The arguments are reversed to sort in descending order: priorities 1, 3, 2 publish
            // as 3, 2, 1. List.Sort is unstable, so popups with equal priority have no fixed
            // order.
            return b.Data.Priority.CompareTo(a.Data.Priority);
        }

	    private void setNotificationFetched_OnComplete(int result)
		{
			// result is the id the server confirmed. Its callback runs once and is then removed;
			// ids without a callback are ignored.
			if (_fetchedHandlers != null && _fetchedHandlers.ContainsKey(result))
			{
				_fetchedHandlers[result]();
				_fetchedHandlers.Remove(result);
			}
		}

		private void onError(WebError error)
		{
            Logger.Log("Error in NotificationManager: " + error.message, LogLevel.Error);
		}
		#endregion Events
	    
	    #region NotificationHandling

	    private void InitNotificationHandler()
	    {
	        
	    }

        public void AddNotificationHandler(int type, BackendNotificationHandler handler)
	    {
	        if (_handlers == null)
	        {
	            _handlers = new Dictionary<int, BackendNotificationHandler>();
	        }
	        // Uses the indexer, so registering the same type twice keeps the last handler.
	        _handlers[type] = handler;
	    }

	    #endregion
	}
}
