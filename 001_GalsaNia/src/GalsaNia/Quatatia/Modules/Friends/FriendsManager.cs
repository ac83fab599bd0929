/*
 * Connects the friends backend service, the message bus and the popup system for invites, friend
 * list and star refreshes, private messages, visits to a friend's park and friend-related backend
 * notifications. Public methods forward player actions to FriendsService. Each service call
 * answers through an OnComplete/OnError pair attached in InitializeSelf, and those handlers
 * publish bus messages or show popups. Backend notifications become popups through delegates
 * registered in the constructor, and their buttons call back into private handlers here. State
 * shared across calls includes the active FriendParkVisit, the queued NextFriendToVisit, the
 * username of the pending invite and the table from task type to statistic used when acting as a
 * task handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Galsania.Quatatia.Modules.Friends.Scripts;
using Galsania.Quatatia.Modules.StartData;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// Manages communication with the backend for friend related actions
    /// </summary>
    public class FriendsManager : InitializableService, IFriendsManager, ITaskHandler, ISimulationListener
    {
        /// <summary>
        /// Backend notification type ids, one per popup builder that the constructor registers with
        /// the notification manager. Each incoming VOBackendNotification of that type is turned
        /// into a NotificationConfig by the matching delegate.
        /// </summary>
        private const int NOTIFICATION_BE_FRIEND_INVITE = 100;
        private const int NOTIFICATION_BE_FRIEND_INVITE_ACCEPTED = 101;
        private const int NOTIFICATION_BE_FRIEND_INVITE_DECLINED = 102;
        private const int NOTIFICATION_BE_FRIEND_NEW_CARD = 103;
        private const int NOTIFICATION_BE_FRIEND_HELPED = 104;
        private const int NOTIFICATION_BE_FRIEND_DELETED = 105;
        private const int NOTIFICATION_BE_GIFT = 120;
        private const int NOTIFICATION_BE_LEVELUP_CARDSELECT = 130;

        /// <summary>
        /// Statistic keys refreshed after a successful invite or when stars are earned.
        /// InitTaskStats maps the "friendinvite" and "friendstar" task types onto them, so task
        /// progress follows these statistics.
        /// </summary>
        public const string STATISTIC_FRIEND_INVITE = "friend_invites";
        public const string STATISTIC_FRIEND_STARS = "friend_stars";

        /// <summary>
        /// The connection to the friends backend
        /// </summary>
        private FriendsService _service;

        /// <summary>
        /// Read for the max_friend_amount constant used as the page size in RefreshFriends.
        /// </summary>
        private GalsaNia.Quatatia.Services.IGameConstants _gameConstants;
        private ILocalization _loca;
        private IBackendNotificationManager _notifications;
        private IInstanceManager _instanceManager;
        /// <summary>
        /// The visit in progress, set by VisitFriend and cleared by FriendLeft. It is null while no
        /// visit runs, and then UpdateJobsByServer does nothing.
        /// </summary>
        private FriendParkVisit _friendVisit;
        private IUserLevelProvider _userProvider;
        private ICardManager _cards;
        /// <summary>
        /// Username from the last validation that led to an invite request. It is stored before
        /// CreateInviteByUsername so that createInviteByUsername_OnComplete can name the invited
        /// player, and each new validation overwrites it.
        /// </summary>
        private string _inviteUsername;
        private IStatistics _statistics;
        private StartDataManager _startDataManager;

        /// <summary>
        /// Return the next friend to visit ; used in the TouchHandler when fist revisit date is up, so that friend is the next visited one
        /// </summary>
        public IFriend NextFriendToVisit { get; set; }

        /// <summary>
        /// Maps task type names to the statistic that drives their progress. It is filled by
        /// InitTaskStats during construction because CreateTask and AddTaskStat read it without a
        /// null check.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats;

        /// <summary>
        /// Stores the collaborators and registers with the park simulator so that AdvanceSimulation
        /// runs after each park calculation. It then builds the task stat table and registers one
        /// popup builder per backend notification type. Service event wiring waits for
        /// InitializeSelf.
        /// </summary>
        public FriendsManager(FriendsService service, IMessageBus bus, GalsaNia.Quatatia.Services.IGameConstants gameConstants,
            ILocalization loca, IBackendNotificationManager notifications, IInstanceManager instanceManager, 
            IUserLevelProvider userLevel, ICardManager cards, IStatistics statistics, ParkSimulator parkSim,
            StartDataManager startDataManager)
            : base(bus)
        {
            this._service = service;
            _gameConstants = gameConstants;
            _loca = loca;
            _notifications = notifications;
            _instanceManager = instanceManager;
            _userProvider = userLevel;
            _cards = cards;
            _statistics = statistics;
            _startDataManager = startDataManager;

            NextFriendToVisit = null;

            parkSim.RegisterSimulationListener(this);
            
            InitTaskStats();

            #region NOTIFICATIONS

            //friend invite request
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_INVITE, delegate(VOBackendNotification notification)
            {
                // An incoming invite refreshes the friend list first, then builds a Yes/No popup
                // whose buttons call OnFriendInviteAccept or OnFriendInviteDecline.
                RefreshFriends();

                var buttons = new[]
                {
                    new NotificationButton(_loca.GetString("alert_button_yes"),
                        OnFriendInviteAccept, true),

                    new NotificationButton(_loca.GetString("alert_button_no"),
                        OnFriendInviteDecline, true)
                };
                // The accept and decline callbacks read InviteId back from this data object. The
                // payload must carry username, user_level and id. The username passes through
                // ReplaceHtmlChars before it goes into the localized text.
                var data = new FriendInviteNotificationData
                {
                    Content =
                        _loca.GetString("friends_invite_message", "user",
                            StringUtils.ReplaceHtmlChars(notification.Params["username"].Value<string>()),
                            "user_level",
                            notification.Params["user_level"].Value<string>()),
                    Title = _loca.GetString("friends_invite_title"),
                    Id = notification.Id,
                    Icon = "icon_friend",
                    InviteId = notification.Params["id"].Value<int>()
                };

                var conf = new NotificationConfig(typeof (StandardBackendNotification), buttons, data);

                return conf;
            });

            //friend invite accepted
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_INVITE_ACCEPTED,
                delegate(VOBackendNotification notification)
                {
                    // The accepted, declined and deleted handlers refresh the friend list before
                    // building their popup; the new-card, helped, level-up and gift handlers do
                    // not.
                    RefreshFriends();

                    var buttons = new[]
                    {
                        new NotificationButton(_loca.GetString("alert_button_ok"),
                            OnFriendInviteAcceptedClosed, true, null, "button_ok")
                    };
                    // The username token is converted with ToString and escaped with
                    // ReplaceHtmlChars. The OK button calls OnFriendInviteAcceptedClosed.
                    var data = new BackendNotificationData
                    {
                        Content =
                            _loca.GetString("friend_invite_accepted_notification_text", "user",
                                notification.Params["username"].ToString().ReplaceHtmlChars()),
                        Title = _loca.GetString("friend_invite_accepted_notification_title"),
                        Icon = "icon_friend",
                        Id = notification.Id
                    };

                    var conf = new NotificationConfig(typeof (StandardBackendNotification), buttons, data);

                    return conf;
                });

            //friend invite declined
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_INVITE_DECLINED,
                delegate(VOBackendNotification notification)
                {
                    RefreshFriends();

                    var buttons = new[]
                    {
                        new NotificationButton(_loca.GetString("alert_button_ok"),
                            null, true, null, "button_ok")
                    };

                    // Same layout as the accepted popup, but the OK button has no callback and the
                    // friend-remove icon is used.
                    var data = new BackendNotificationData
                    {
                        Content =
                            _loca.GetString("notification_friend_decline_body", "userName",
                                notification.Params["username"].ToString().ReplaceHtmlChars()),
                        Title = _loca.GetString("notification_friend_decline_title"),
                        Icon = "icon_friend_remove",
                        Id = notification.Id
                    };

                    var conf = new NotificationConfig(typeof (StandardBackendNotification), buttons, data);

                    return conf;
                });

            //friend new card
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_NEW_CARD, delegate(VOBackendNotification notification)
            {
                // The cards array must hold at least three ids. Exactly the first three become the
                // selected, second and third card. Each id is parsed from its string form, so a
                // non-numeric entry throws FormatException.
                var cardList = notification.Params["cards"].Values().ToArray();

                var buttons = new[]
                {
                    new NotificationButton(_loca.GetString("alert_button_ok"),
                        null, true, null, "button_ok")
                };

                // SelectedCard starts as the first listed card. OnStarCardSelectionClosed grants
                // whatever card SelectedCard holds when the popup closes.
                var data = new FriendCardSelectNotificationData
                {
                    Content = _loca.GetString("popup_friend_cardselect_text"),
                    Title = _loca.GetString("popup_friend_stars_reward"),
                    Id = notification.Id,
                    SelectedCard = _cards.GetCard(int.Parse(cardList[0].ToString())),
                    SecondCard = _cards.GetCard(int.Parse(cardList[1].ToString())),
                    ThirdCard = _cards.GetCard(int.Parse(cardList[2].ToString())),
                    OnClose = OnStarCardSelectionClosed
                };

                var conf = new NotificationConfig(typeof (FriendCardSelectNotification), buttons, data);

                return conf;
            });

            //friend deleted
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_DELETED,
                delegate(VOBackendNotification notification)
                {
                    RefreshFriends();

                    // Each entry of users is taken as a plain username string, kept in payload
                    // order including repeats. More than one entry picks the plural text. For
                    // example, ["Ann","Bo"] produces "Ann", the localized "and", then "Bo".
                    var users = notification.Params["users"].Values().ToArray();

                    var usertext = new List<string>();
                    foreach (var user in users)
                    {
                        usertext.Add(user.ToString());
                    }
                    var headline = ConcatUsernames(usertext.ToArray());

                    var buttons = new[]
                    {
                        new NotificationButton(_loca.GetString("alert_button_ok"),
                            null, true, null, "button_ok")
                    };

                    var data = new BackendNotificationData
                    {
                        Content = usertext.Count > 1 ? _loca.GetString("friend_deleted_notification_many", "users", headline) : _loca.GetString("friend_deleted_notification_one", "user", headline),
                        Title = _loca.GetString("friend_deleted_notification_title"),
                        Icon = "icon_friend_remove",
                        Id = notification.Id
                    };

                    var conf = new NotificationConfig(typeof (StandardBackendNotification), buttons, data);

                    return conf;
                });

            //friend helped player
            _notifications.AddNotificationHandler(NOTIFICATION_BE_FRIEND_HELPED, delegate(VOBackendNotification notification)
            {
                // Each entry adds its count to the star total and adds its username once, in
                // first-seen order. For example, entries (Ann, 0.5), (Bo, 1), (Ann, 0.5) give a
                // total of 2 and the names Ann and Bo, so the plural text is chosen.
                float count = 0;
                var users = notification.Params["users"].ToArray();
                List<string> usernames = new List<string>();
                foreach (var user in users)
                {
                    count += float.Parse(user["count"].ToString());
                    string username = user["username"].ToString();
                    if (!usernames.Contains(username))
                    {
                        usernames.Add(username);
                    }
                }
                string headline = ConcatUsernames(usernames.ToArray());

                //update stars!
                RefreshStars();

                var buttons = new[]
                {
                    new NotificationButton(_loca.GetString("alert_button_ok"),
                        OnFriendHelpedClosed, true, null, "button_ok")
                };

                // A total of exactly 0.5 picks the half-star icon and any other total the full
                // star. The total goes into the text as count + string.Empty.
                var data = new BackendNotificationData
                {
                    Content =
                        _loca.GetString(usernames.Count > 1 ? "popup_friend_helped_many_helped" : "popup_friend_helped_one_helped", 
                        "friends", headline, "stars", count + string.Empty),
                    Title = _loca.GetString("popup_friend_helped_title"),
                    Icon = count == 0.5 ? "icon_star_left" : "icon_star",
                    Id = notification.Id
                };

                var conf = new NotificationConfig(typeof(StandardBackendNotification), buttons, data);
                return conf;
            });

            //level up card selection
            _notifications.AddNotificationHandler(NOTIFICATION_BE_LEVELUP_CARDSELECT, delegate(VOBackendNotification notification)
            {
                // Every card id in the payload is resolved through the card manager, so the list
                // can have any length. An empty button array is passed, and
                // OnFriendCardSelectionClosed grants the chosen card, if any, when the popup
                // closes.
                var cardList = notification.Params["cards"].Values().ToArray();

                List<ICard> list = new List<ICard>();
                foreach (var jToken in cardList)
                {
                    list.Add(_cards.GetCard(int.Parse(jToken.ToString())));
                }

                var buttons = new NotificationButton[] { };

                var data = new FriendGiftNotificationData
                {
                    Content = _loca.GetString("popup_levelup_cardselect_text"),
                    Title = _loca.GetString("popup_levelup_cardselect_title"),
                    Id = notification.Id,
                    Cards = list,
                    OnClose = OnFriendCardSelectionClosed
                };

                var conf = new NotificationConfig(typeof(FriendGiftNotification), buttons, data);
                return conf;
            });

            //friend gift
            _notifications.AddNotificationHandler(NOTIFICATION_BE_GIFT, delegate(VOBackendNotification notification)
            {
                // The card and user arrays are paired by index, so gift i is card i from user i.
                // The user array must have at least as many entries as the card array; extra users
                // are ignored.
                var cardList = notification.Params["card"].Values().ToArray();
                var userList = notification.Params["user"].Values().ToArray();

                var gifts = new List<FriendGift>();
                for (var i = 0; i < cardList.Length; i++)
                {
                    gifts.Add(new FriendGift(_cards.GetCard(int.Parse(cardList[i].ToString())), userList[i].ToString()));
                }

                var buttons = new[]
                {
                    new NotificationButton(_loca.GetString("alert_button_ok"),
                        null, true, null, "button_ok")
                };
                var data = new FriendGiftReceivedNotificationData
                {
                    Content = _loca.GetString("friend_gift_recieve_gotten_cards"),
                    Title = _loca.GetString("friend_gift_recieved_notification_title"),
                    ContentTitle = _loca.GetString("friend_gift_recieve_friends_gift"),
                    Id = notification.Id,
                    Gifts = gifts,
                    OnClose = OnFriendGiftReceivedClosed
                };

                var conf = new NotificationConfig(typeof(FriendGiftReceivedNotification), buttons, data);

                return conf;
            });

            #endregion
        }
        /// <summary>
        /// Reported to the InitializableService base as High.
        /// </summary>
        public override InitPriority Priority
        {
            get { return InitPriority.High; }
        }

        /// <summary>
        /// Attaches a complete and an error handler to every service call used here and subscribes
        /// to the two payment success messages. It then announces itself as a task handler over the
        /// bus, and only then flags itself initialized.
        /// </summary>
        protected override void InitializeSelf()
        {
            _service.getFriends.OnComplete += getFriends_OnComplete;
            _service.getFriends.OnError += getFriends_OnError;

            _service.getStars.OnComplete += getStars_OnComplete;
            _service.getStars.OnError += getStars_OnError;

            _service.validateInvite.OnComplete += validateInvite_OnComplete;
            _service.validateInvite.OnError += validateInvite_OnError;

            _service.createInviteByUsername.OnComplete += createInviteByUsername_OnComplete;
            _service.createInviteByUsername.OnError += createInviteByUsername_OnError;

            _service.removeFriend.OnComplete += removeFriend_OnComplete;
            _service.removeFriend.OnError += removeFriend_OnError;

            _service.acceptInvite.OnComplete += acceptInvite_OnComplete;
            _service.acceptInvite.OnError += acceptInvite_OnError;

            _service.declineInvite.OnComplete += declineInvite_OnComplete;
            _service.declineInvite.OnError += declineInvite_OnError;

            _service.getMessages.OnComplete += getMessages_OnComplete;
            _service.getMessages.OnError += getMessages_OnError;

            _service.getOutboxMessages.OnComplete += getOutboxMessages_OnComplete;
            _service.getOutboxMessages.OnError += getOutboxMessages_OnError;

            _service.createMessage.OnComplete += createMessage_OnComplete;
            _service.createMessage.OnError += createMessage_OnError;

            _service.createMultiMessage.OnComplete += createMultiMessage_OnComplete;
            _service.createMultiMessage.OnError += createMultiMessage_OnError;

            _service.deleteMessage.OnComplete += deleteMessage_OnComplete;
            _service.deleteMessage.OnError += deleteMessage_OnError;

            _service.deleteMessages.OnComplete += deleteMessages_OnComplete;
            // The bulk delete shares deleteMessage_OnError, so a failed bulk delete shows the same
            // generic error popup as a failed single delete.
            _service.deleteMessages.OnError += deleteMessage_OnError;

            _service.getMessage.OnComplete += getMessage_OnComplete;
            _service.getMessage.OnError += getMessage_OnError;

            _service.updateNote.OnComplete += updateNote_OnComplete;
            _service.updateNote.OnError += updateNote_OnError;

            _service.jobDone.OnComplete += jobDone_OnComplete;
            _service.jobDone.OnError += jobDone_OnError;

            //starlog
            _service.getFriendJobs.OnComplete += getFriendJobs_OnComplete;
            _service.getFriendJobs.OnError += getFriendJobs_OnError;

            //suggestions
            _service.getFriendSuggestions.OnComplete += getFriendSuggestions_OnComplete;
            _service.getFriendSuggestions.OnError += getFriendSuggestions_OnError;

            //message counts
            _service.getUnreadMessageCount.OnComplete += getUnreadMessageCount_OnComplete;
            _service.getUnreadMessageCount.OnError += getUnreadMessageCount_OnError;

            //Payment
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<CompleteFriendJobsResponse>>(OnCompleteJobsBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<CompleteAllFriendJobsResponse>>(OnCompleteAllJobsBought));

            // Hands this manager to the task system so that CreateTask, CreateTaskAction and
            // CreateImageProvider are called for its task types.
            _bus.Publish(new RegisterTaskHandlerMessage(this));

            IsInitializedSelf = true;
        }

        /// <summary>
        /// Detaches, pair for pair, the service handlers attached in InitializeSelf. The payment
        /// subscriptions and the notification builders are not touched here.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            _service.getFriends.OnComplete -= getFriends_OnComplete;
            _service.getFriends.OnError -= getFriends_OnError;

            _service.getStars.OnComplete -= getStars_OnComplete;
            _service.getStars.OnError -= getStars_OnError;

            _service.validateInvite.OnComplete -= validateInvite_OnComplete;
            _service.validateInvite.OnError -= validateInvite_OnError;

            _service.createInviteByUsername.OnComplete -= createInviteByUsername_OnComplete;
            _service.createInviteByUsername.OnError -= createInviteByUsername_OnError;

            _service.removeFriend.OnComplete -= removeFriend_OnComplete;
            _service.removeFriend.OnError -= removeFriend_OnError;

            _service.acceptInvite.OnComplete -= acceptInvite_OnComplete;
            _service.acceptInvite.OnError -= acceptInvite_OnError;

            _service.declineInvite.OnComplete -= declineInvite_OnComplete;
            _service.declineInvite.OnError -= declineInvite_OnError;

            _service.getMessages.OnComplete -= getMessages_OnComplete;
            _service.getMessages.OnError -= getMessages_OnError;

            _service.getOutboxMessages.OnComplete -= getOutboxMessages_OnComplete;
            _service.getOutboxMessages.OnError -= getOutboxMessages_OnError;

            _service.createMessage.OnComplete -= createMessage_OnComplete;
            _service.createMessage.OnError -= createMessage_OnError;

            _service.createMultiMessage.OnComplete -= createMultiMessage_OnComplete;
            _service.createMultiMessage.OnError -= createMultiMessage_OnError;

            _service.deleteMessage.OnComplete -= deleteMessage_OnComplete;
            _service.deleteMessage.OnError -= deleteMessage_OnError;

            _service.deleteMessages.OnComplete -= deleteMessages_OnComplete;
            _service.deleteMessages.OnError -= deleteMessage_OnError;

            _service.getMessage.OnComplete -= getMessage_OnComplete;
            _service.getMessage.OnError -= getMessage_OnError;

            _service.updateNote.OnComplete -= updateNote_OnComplete;
            _service.updateNote.OnError -= updateNote_OnError;

            _service.jobDone.OnComplete -= jobDone_OnComplete;
            _service.jobDone.OnError -= jobDone_OnError;

            //starlog
            _service.getFriendJobs.OnComplete -= getFriendJobs_OnComplete;
            _service.getFriendJobs.OnError -= getFriendJobs_OnError;

            //suggestions
            _service.getFriendSuggestions.OnComplete -= getFriendSuggestions_OnComplete;
            _service.getFriendSuggestions.OnError -= getFriendSuggestions_OnError;

            //message counts
            _service.getUnreadMessageCount.OnComplete -= getUnreadMessageCount_OnComplete;
            _service.getUnreadMessageCount.OnError -= getUnreadMessageCount_OnError;
        }
        
        #region CONCAT USERNAMES

        /// <summary>
        /// Joins names for display text. For example, ["A","B","C"]: at i=0, 0+2 is not 3, so ", "
        /// follows; at i=1, 1+2 equals 3, so the localized "and" with spaces follows; at i=2
        /// nothing is added. A single name comes back unchanged, and an empty array gives an empty
        /// string.
        /// </summary>
        private string ConcatUsernames(string[] usernames)
        {
            string headline = string.Empty;
            for (int i = 0; i < usernames.Length; i++)
            {
                headline += usernames[i];
                // i + 2 equal to the length marks the second-to-last name, which is followed by
                // the localized "and". Earlier names get a comma and the last name gets nothing.
                if (i + 2 == usernames.Length)
                {
                    headline += " " + _loca.GetString("and") + " ";
                }
                else if (i + 1 < usernames.Length)
                {
                    headline += ", ";
                }
            }
            return headline;
        }

        #endregion

        #region MANAGER ACTIONS

        /// <summary>
        /// Requests the friend list from offset 0 with max_friend_amount as the count. The constant
        /// is cast to int, so a fractional value is truncated. The answer arrives in
        /// getFriends_OnComplete or getFriends_OnError.
        /// </summary>
        public void RefreshFriends()
        {
            _service.GetFriends((int)_gameConstants.GetNumber("max_friend_amount"), 0);
            UnityEngine.Debug.Log(_gameConstants.GetNumber("max_friend_amount"));
        }

        public void RefreshStars()
        {
            // The result arrives in getStars_OnComplete, which publishes StarsChangedMessage.
            _service.GetStars();
        }

        public void ValidateInvite(string name)
        {
            // The result arrives in validateInvite_OnComplete, which either sends the invite or
            // explains in a popup why not.
            _service.ValidateInvite(name);
        }

        /// <summary>
        /// Validate if user exists, and then open up the invite dialog
        /// </summary>
        public void OpenFriendInvite()
        {
            // The popup is shown with no buttons. OnInviteClosed reads the entered name from a
            // FriendInviteNotification and passes it to ValidateInvite.
            Logger.Log("[Friends] Attempting friend invite", LogLevel.MajorUpdate);
            
            _bus.Publish(new ShowPopupMessage(this, typeof (FriendInviteNotification),
                new NotificationButton[] {},
                new StandardNotificationData {Title = _loca.GetString("friend_invite_title")}));
        }

        /// <summary>
        /// Delete a friend by friendship ID
        /// </summary>
        /// <param name="id"></param>
        public void RemoveFriend(int id)
        {
            // The result arrives in removeFriend_OnComplete, which publishes FriendRemovedMessage
            // only on success.
            _service.RemoveFriend(id);
        }

        /// <summary>
        /// Fetch messages from the inbox messagebox
        /// </summary>
        /// <param name="count"></param>
        /// <param name="offset"></param>
        public void GetOffsettedInboxMessages(int count, int offset)
        {
            _service.GetMessages(count, offset);
        }

        public void GetInboxMessages()
        {
            // Passes count 0 and offset 0 to the same service call as GetOffsettedInboxMessages.
            // Results go through getMessages_OnComplete.
            _service.GetMessages(0, 0);
        }

        /// <summary>
        /// Fetch messages from the outbox messagebox (defined by message offset and count)
        /// </summary>
        /// <param name="count"></param>
        /// <param name="offset"></param>
        public void GetOutboxMessages(int count, int offset)
        {
            _service.GetOutboxMessages(count, offset);
        }

        /// <summary>
        /// Sends a message
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="subject"></param>
        /// <param name="content"></param>
        public void SendMessage(string recipient, string subject, string content)
        {
            // The single and multi-recipient sends both end in FriendMessageCreatedMessage, from
            // either the complete handler or the error handler.
            _service.CreateMessage(recipient, subject, content);
        }

        /// <summary>
        /// Sends a message to multiple recipients
        /// </summary>
        /// <param name="recipients"></param>
        /// <param name="subject"></param>
        /// <param name="content"></param>
        public void SendMessage(int[] recipients, string subject, string content)
        {
            _service.CreateMultiMessage(recipients, subject, content);
        }

        /// <summary>
        /// Deletes a message by id
        /// </summary>
        /// <param name="messageId"></param>
        public void DeleteMessage(int messageId)
        {
            _service.DeleteMessage(messageId);
        }

        /// <summary>
        /// Return single message (By id)
        /// </summary>
        /// <param name="messageId"></param>
        public void GetMessage(int messageId)
        {
            _service.GetMessage(messageId);
        }

        /// <summary>
        /// Update a friend note
        /// </summary>
        public void UpdateNote(int id, string note)
        {
            // The id is passed through unchanged. Success publishes FriendNoteChangedMessage;
            // failure is only logged.
            _service.UpdateNote(id, note);
        }

        /// <summary>
        /// Show the friends jobdone for last 7 days
        /// </summary>
        /// <param name="f"></param>
        public void GetFriendStarLogJobs(IFriend f)
        {
            Logger.Log("[Friends] Requesting StarLog data", LogLevel.MajorUpdate);
            // f must be non-null. Entries arrive in getFriendJobs_OnComplete, which turns them
            // into one entry per day.
            _service.GetFriendJobs(f.UserId);
        }

        public void VisitFriend(IFriend friend)
        {
            // Each call builds a new visit and replaces _friendVisit. OnReturn and OnJobDone are
            // hooked before Execute so that events raised during the visit reach this manager.
            var visit = new FriendParkVisit(friend, _bus, _instanceManager);
            _friendVisit = visit;

            //manual removal or on going out of the parknavigation?
            visit.OnReturn += OnFriendVisitReturn;
            visit.OnJobDone += OnFriendJobDone;

            //load the park!
            visit.Execute();
        }

        private void FriendLeft()
        {
            // Unhooks both handlers from the current visit and clears it. Calling it with no visit
            // does nothing.
            if (_friendVisit != null)
            {
                _friendVisit.OnReturn -= OnFriendVisitReturn;
                _friendVisit.OnJobDone -= OnFriendJobDone;
                _friendVisit = null;
            }
        }

        /// <summary>
        /// Gets the subject of the view controller
        /// </summary>
        /// <returns></returns>
        public IFriendsUiSubject GetVisitingFriend()
        {
            // The active FriendParkVisit is returned as the UI subject, or null when no visit is
            // running.
            return _friendVisit;
        } 

        private void ShowGenericError()
        {
            // Shows the localized generic connection error through ShowErrorMessage. Only the
            // delete error handlers use it.
            ShowError(_loca.GetString("generic_connection_error_action"));
        }

        private void ShowError(string message)
        {
            _bus.Publish(new ShowErrorMessage(this, message));
        }

        private void ShowStarReceivedPopup(string friendName)
        {
            // Yes calls OnReturnToParkClick, which ends the current visit through GoBack.
            // ShowInForeignPark lets the popup appear while the friend's park is on screen.
            var notification = new NotificationConfig(typeof(StandardNotification),
                new[]
                {
                    new NotificationButton(_loca.GetString("alert_button_yes"), OnReturnToParkClick, true),
                    new NotificationButton(_loca.GetString("alert_button_no"))
                },
                new StandardNotificationData()
                {
                    Title = _loca.GetString("popup_star_received_title"),
                    Content = _loca.GetString("popup_star_received_content", "user", friendName),
                    Icon = "icon_star_left",
                    ShowInForeignPark = true,
                    DoNotAnimateOnClose = true
                });

            _bus.Publish(new ShowPopupMessage(this, notification));
        }

        public void DeleteMessages(int[] messageIds)
        {
            _service.DeleteMessages(messageIds);
        }

        /// <summary>
        /// Called each time after a park calculation takes place to check if we have time to update the amount of unread messages
        /// </summary>
        public void AdvanceSimulation(ParkState state)
        {
            // Called after each park calculation, so the unread count is requested once per
            // simulation step. The park state is not used.
            RefreshUnreadMessages();
        }

        public void UpdateSimulation()
        {}

        /// <summary>
        /// Update the amount of unread messages
        /// </summary>
        public void RefreshUnreadMessages()
        {
            // The start data may carry a preloaded unread count. A value above -1 is published
            // once and then set to -1, so only the first refresh uses it and every later call asks
            // the service. For example, a cached 3 is published and becomes -1, and the next call
            // sends a request.
            if((_startDataManager.CachedResponse != null)&&(_startDataManager.CachedResponse.Friends_getUnreadMessageCount > -1)){
                getUnreadMessageCount_OnComplete(_startDataManager.CachedResponse.Friends_getUnreadMessageCount);
                _startDataManager.CachedResponse.Friends_getUnreadMessageCount = -1;
            }else{
                _service.GetUnreadMessageCount();
            }
        }

        #endregion

        #region FRIENDS

        private void getFriends_OnComplete(GetFriendsResult result)
        {
            // The result's data is cast to IFriend and published together with the total and
            // friend_jobs fields.
            _bus.Publish(new FriendsChangedMessage(this, result.data.Cast<IFriend>(), result.total, result.friend_jobs));
        }

        private void getStars_OnError(WebError obj)
        {
            Logger.Log("[Friends]GetStars failed: " + obj.message, LogLevel.Error);
        }

        private void getStars_OnComplete(float stars)
        {
            // The float star total from the backend is published unchanged.
            _bus.Publish(new StarsChangedMessage(this, stars));
        }

        private void getFriends_OnError(WebError obj)
        {
            Logger.Log("[Friends]GetFriends failed: " + obj.message, LogLevel.Error);
        }

        #endregion

        #region VALIDATE / INVITE

        private void validateInvite_OnError(WebError obj)
        {
            Logger.Log("[Friends]Validate Invite failed: " + obj.message, LogLevel.Error);
        }

        public void OnInviteClosed(INotification notification)
        {
            // The hard cast throws InvalidCastException if the closed notification is not a
            // FriendInviteNotification. The label text is passed on without trimming.
            var not = (FriendInviteNotification)notification;
            ValidateInvite(not.InputLabel.text);
        }

        private void validateInvite_OnComplete(ValidateInviteResult response)
        {
            string message = null;
            string icon = "icon_friend_remove";
            bool showCheckUserLink = false;

            // The New and Deleted states go straight to the invite request with no popup, since
            // message stays null. Every other listed state picks a localized explanation and icon.
            // An unlisted state falls to default, which is the only case where the go-back button
            // reopens the invite dialog.
            switch (response.State)
            {
                case ValidateInviteState.New:
                case ValidateInviteState.Deleted:
                    // Stored before the request so that the success popup can name the player.
                    _inviteUsername = response.Username;
                    _service.CreateInviteByUsername(response.Username);
                    break;
                case ValidateInviteState.Occupied:
                    message = _loca.GetString("friend_invite_view_model_slot_occupied", "player", response.Username);
                    break;
                case ValidateInviteState.Invite:
                    message = _loca.GetString("friend_invite_view_model_already_in_list","player", response.Username);
                    icon = "icon_friend_remove";
                    break;
                case ValidateInviteState.Accepted:
                    message = _loca.GetString("friend_invite_view_model_friendship_list", "player", response.Username);
                    icon = "icon_friend_remove";	
                    break;
                case ValidateInviteState.Amount:
                    message = _loca.GetString("friend_invite_view_model_too_many_friends", "player", response.Username);
                    break;
                case ValidateInviteState.Blocked:
                    message = _loca.GetString("friend_invite_view_model_blocked", "player", response.Username);
                    break;
                case ValidateInviteState.ConnectionError:
                    message = _loca.GetString("generic_connection_error_action");
                    icon = "error";
                    break;
                case ValidateInviteState.Friendfeature:
                    message = _loca.GetString("friend_invite_friend_feature_disabled");
                    icon = "error";
                    break;
                default:
                    message = _loca.GetString("friend_invite_view_model_unknown_user");
                    icon = "error";
                    showCheckUserLink = true;
                    break;
            }
            // message is null only for New and Deleted, which have already sent the invite
            // request.
            if (message != null)
            {
                NotificationConfig conf;
                if (showCheckUserLink)
                {
                    conf = new NotificationConfig(typeof (StandardNotification),
                        new[] //defining custom buttons
                        {
                            new NotificationButton(_loca.GetString("friend_invite_window_go_back"),
                                OnValidateMessageClosed, true, null, string.Empty)
                        },
                        new StandardNotificationData
                        {
                            Title = _loca.GetString("friend_invite_title"),
                            Content = message,
                            Icon = icon
                        });
                }
                else
                {
                    conf = new NotificationConfig(typeof (StandardNotification),
                        new[] //defining custom buttons
                        {
                            new NotificationButton(_loca.GetString("friend_invite_window_go_back"),
                                null, true, null, string.Empty)
                        },
                        new StandardNotificationData
                        {
                            Title = _loca.GetString("friend_invite_title"),
                            Content = message,
                            Icon = icon
                        });
                }

                _bus.Publish(new ShowPopupMessage(this, conf));
            }
        }

        /// <summary>
        /// Reopens the invite popup so that another name can be entered.
        /// </summary>
        private void OnValidateMessageClosed(INotification notification)
        {
            OpenFriendInvite();
        }

        private void createInviteByUsername_OnError(WebError obj)
        {
            Logger.Log("[Friends]Create invite by username failed: " + obj.message, LogLevel.MajorUpdate);
        }

        private void createInviteByUsername_OnComplete(bool success)
        {
            // On success the invite statistic is refreshed, which advances "friendinvite" tasks,
            // and the popup names _inviteUsername. On failure the go-back button reopens the
            // invite dialog.
            if (success)
            {
                _statistics.RefreshStat(STATISTIC_FRIEND_INVITE);

                var conf = new NotificationConfig(typeof (StandardNotification),
                    new[]
                    {
                        new NotificationButton(_loca.GetString("close_window_button"))

                    },
                    new StandardNotificationData
                    {
                        Title = _loca.GetString("friend_invite_title"),
                        Content = _loca.GetString("friend_invite_view_model_friendship_invitation", "player", _inviteUsername),
                        Icon = "icon_friend"
                    });

                _bus.Publish(new ShowPopupMessage(this, conf));
            }
            else
            {
                var conf = new NotificationConfig(typeof (StandardNotification),
                    new[]
                    {
                        new NotificationButton(_loca.GetString("friend_invite_window_go_back"),
                            OnValidateMessageClosed)

                    },
                    new StandardNotificationData
                    {
                        Title = _loca.GetString("friend_invite_title"),
                        Content = _loca.GetString("generic_connection_error_action"),
                        Icon = "error"
                    });
                _bus.Publish(new ShowPopupMessage(this, conf));
            }
            // Published whether or not the invite succeeded.
            _bus.Publish(new FriendInvitedMessage(this));
        }

        #endregion

        #region REQUEST SUGGESTIONS

        /// <summary>
        /// Matches the notification callback signature so it can be attached to a popup button. The
        /// argument is ignored, and the results go to getFriendSuggestions_OnComplete.
        /// </summary>
        public void OnSuggestFriends(INotification notification)
        {
            _service.GetFriendSuggestions();
        }
        
        #endregion

        #region DELETE/REMOVE

        private void removeFriend_OnError(WebError obj)
        {
        }

        /// <summary>
        /// Only success publishes FriendRemovedMessage. A false result and a web error produce no
        /// message or popup.
        /// </summary>
        private void removeFriend_OnComplete(bool success)
        {
            if (success)
            {
                _bus.Publish(new FriendRemovedMessage(this));
            }
            else
            {
            }
        }
        #endregion

        #region DECLINE/ACCEPT

        private void OnFriendInviteAccept(INotification notification)
        {
            // The notification's data must be the FriendInviteNotificationData built by the invite
            // handler. Other data makes the as-cast null, and reading InviteId then throws.
            _service.AcceptInvite((((notification.GetData() as FriendInviteNotificationData)).InviteId));
        }

        private void OnFriendInviteDecline(INotification notification)
        {
            _service.DeclineInvite((((notification.GetData() as FriendInviteNotificationData)).InviteId));
        }

        private void declineInvite_OnError(WebError obj)
        {
            Logger.Log("[Friends]Decline Invite failed: " + obj.message, LogLevel.MajorUpdate);
        }

        private void declineInvite_OnComplete(bool response)
        {
        }

        private void acceptInvite_OnError(WebError obj)
        {
            Logger.Log("[Friends]Accept invite failed: " + obj.message, LogLevel.MajorUpdate);
        }

        private void acceptInvite_OnComplete(AcceptInviteResult response)
        {
            // Only the Deleted and Amount reasons show an error. A success, or a failure with any
            // other reason, shows nothing; the earlier RefreshFriends in the invite handler is the
            // only list update.
            if (!response.Success)
            {
                if (response.Reason == ValidateInviteState.Deleted)
                {
                    ShowError(_loca.GetString("friends_invite_returned_text"));
                }
                else if (response.Reason == ValidateInviteState.Amount)
                {
                    ShowError(_loca.GetString("friends_your_list_full_text"));
                }
            }
        }
        #endregion

        #region MESSAGE CONTROLLER

        #region FETCHING / LISTING MESSAGES

        /// <summary>
        /// The fetching of offsetted/counted messages failed
        /// </summary>
        /// <param name="error"></param>
        private void getMessages_OnError(WebError error)
        {
            Logger.Log("[Friends]Get messages failed: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Messages fetched successfully
        /// </summary>
        /// <param name="response"></param>
        private void getMessages_OnComplete(GetMessagesResult response)
        {
            // Each message is tagged Inbox before being published as IFriendMessage with the
            // response's offset and total. The unread count is requested again afterwards.
            foreach (var voMessage in response.Data)
            {
                voMessage.MessageBox = MessageBoxType.Inbox;
            }
            _bus.Publish(new FriendMessagesChangedMessage(this, response.Data.Cast<IFriendMessage>(), MessageBoxType.Inbox, response.Offset, response.Total));
            RefreshUnreadMessages();
        }

        /// <summary>
        /// The fetching of offsetted/counted outbox messages failed
        /// </summary>
        /// <param name="error"></param>
        private void getOutboxMessages_OnError(WebError error)
        {
            Logger.Log("[Friends]Get outbox messages failed: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Outbox messages fetched successfully
        /// </summary>
        /// <param name="response"></param>
        private void getOutboxMessages_OnComplete(GetOutboxMessagesResult response)
        {
            // Same as the inbox path but tagged Outbox, and the unread count is not refreshed.
            foreach (var voMessage in response.Data)
            {
                voMessage.MessageBox = MessageBoxType.Outbox;
            }
            _bus.Publish(new FriendMessagesChangedMessage(this, response.Data.Cast<IFriendMessage>(), MessageBoxType.Outbox, response.Offset, response.Total));
        }

        #endregion

        #region CREATE

        /// <summary>
        /// Send message fails
        /// </summary>
        /// <param name="error"></param>
        private void createMessage_OnError(WebError error)
        {
            // A connection failure is reported through the same message type as a backend result,
            // carrying ERROR_CONNECTION_FAULT. Listeners therefore handle both outcomes through
            // FriendMessageCreatedMessage.
            _bus.Publish(new FriendMessageCreatedMessage(this, CreateMessageResult.ERROR_CONNECTION_FAULT));
        }

        /// <summary>
        /// Create message: messages successfully sent
        /// </summary>
        /// <param name="response"></param>
        private void createMessage_OnComplete(CreateMessageResult response)
        {
            _bus.Publish(new FriendMessageCreatedMessage(this, response));
        }

        /// <summary>
        /// Create multi message: send to multiple recipients failed
        /// </summary>
        /// <param name="error"></param>
        private void createMultiMessage_OnError(WebError error)
        {
            _bus.Publish(new FriendMessageCreatedMessage(this, CreateMessageResult.ERROR_CONNECTION_FAULT));
        }

        /// <summary>
        /// Create multi message: messages successfully sent
        /// </summary>
        /// <param name="response"></param>
        private void createMultiMessage_OnComplete(CreateMessageResult response)
        {
            _bus.Publish(new FriendMessageCreatedMessage(this, response));
        }

        #endregion

        #region DELETE

        /// <summary>
        /// Deleting message(s) failed
        /// </summary>
        /// <param name="obj"></param>
        private void deleteMessage_OnError(WebError obj)
        {
            // Shared by the single and bulk delete requests.
            ShowGenericError();
        }

        /// <summary>
        /// Message deleted
        /// </summary>
        /// <param name="messageId"></param>
        private void deleteMessage_OnComplete(int messageId)
        {
            // A single delete sets MessageId and a bulk delete sets MessageIds, so listeners tell
            // the two apart by which one is filled.
            _bus.Publish(new FriendMessageDeletedMessage(this){MessageId = messageId});
        }

        /// <summary>
        /// Messages deleted
        /// </summary>
        /// <param name="result"></param>
        private void deleteMessages_OnComplete(int[] result)
        {
            _bus.Publish(new FriendMessageDeletedMessage(this) { MessageIds = result});
        }

        #endregion

        #region READ MESSAGE

        /// <summary>
        /// Fetch single message failed
        /// </summary>
        /// <param name="obj"></param>
        private void getMessage_OnError(WebError obj)
        {
            
        }

        /// <summary>
        /// Also called directly by RefreshUnreadMessages with the cached start data count, so it
        /// works only from the count argument.
        /// </summary>
        private void getUnreadMessageCount_OnComplete(int count)
        {
            _bus.Publish(new FriendMessagesCountedMessage(this, count));
        }

        private void getUnreadMessageCount_OnError(WebError error)
        {
            Logger.Log("[Friends]Count unread messages failed: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Message requested
        /// </summary>
        /// <param name="msg"></param>
        private void getMessage_OnComplete(VOMessage msg)
        {
            // Publishes the fetched message, then requests the unread count again.
            _bus.Publish(new FriendMessageReceivedMessage(this, msg));
            RefreshUnreadMessages();
        }

        #endregion

        #region FRIEND NOTE

        /// <summary>
        /// Friend note failed
        /// </summary>
        /// <param name="error"></param>
        private void updateNote_OnError(WebError error)
        {
            Logger.Log("[Friends]Update friend note failed: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Friend note successfully updated
        /// </summary>
        /// <param name="response"></param>
        private void updateNote_OnComplete(UpdateNoteResult response)
        {
            // The update result is not forwarded; listeners only learn that a note changed.
            _bus.Publish(new FriendNoteChangedMessage(this));
        }

        #endregion

        #endregion

        #region STAR LOG

        /// <summary>
        /// Failed to get starlog
        /// </summary>
        /// <param name="error"></param>
        private void getFriendJobs_OnError(WebError error)
        {
            Logger.Log("[Friends]Update friend jobs failed: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Successfully received starlog data
        /// </summary>
        /// <param name="unsortedStarLogEntries"></param>
        private void getFriendJobs_OnComplete(List<VOFriendStarLogEntry> unsortedStarLogEntries)
        {
            Logger.Log("[Friends] Processing StarLog data", LogLevel.MajorUpdate);

            // Builds one entry per day, walking back from today. For example, with server entries
            // for today and two days ago the output is today's entry dated at noon, a zero-job
            // placeholder for yesterday, then the older entry dated at noon. The loop then stops
            // because no entries remain.
            var voStarLogEntries = unsortedStarLogEntries;
            var sortedStarLogEntries = new List<VOFriendStarLogEntry>();
            // Local midnight of today; each compared day is today minus dayCount days.
            var today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

            var dayCount = 0;

            // The loop ends only once every server entry has been matched or dropped, so the
            // output reaches back to the day of the oldest matched entry.
            while (voStarLogEntries.Count != 0)
            {
                var compareDate = today.AddDays(-dayCount);
                var compareDateMiddle = today.AddDays(-dayCount).AddHours(12);

                var compareDateFound = false;
                var voElementsToBeRemoved = new List<VOFriendStarLogEntry>();

                foreach (var voEntry in voStarLogEntries)
                {
                    int entryDay;
                    int compareDateDay;
                    try
                    {
                        // Days are compared by UTC day of year. If a conversion throws, both sides
                        // fall back to today's day, which then counts as a match when the years
                        // agree.
                        entryDay = voEntry.date.ToUniversalTime().DayOfYear;
                        compareDateDay = compareDate.ToUniversalTime().DayOfYear;
                    }
                    catch
                    {
                        entryDay = DateTime.Now.ToUniversalTime().DayOfYear;
                        compareDateDay = DateTime.Now.ToUniversalTime().DayOfYear;
                    }

                    // A match rewrites the entry's date to noon of the compared day, adds the
                    // entry and stops scanning. An entry dated after the compared day is marked
                    // for removal because the walk has already passed it, which also drops a
                    // second entry for a day already matched.
                    if ((entryDay == (compareDateDay)) && (voEntry.date.Year == compareDate.Year))
                    {
                        voEntry.date = compareDateMiddle;

                        sortedStarLogEntries.Add(voEntry);
                        compareDateFound = true;
                        break;
                    }
                    else if (((entryDay > compareDateDay) && (voEntry.date.Year >= compareDate.Year)) ||
                             (voEntry.date.Year > compareDate.Year)) //Check if was empty day
                    {
                        //add entry to remove entry list since current
                        voElementsToBeRemoved.Add(voEntry);
                    }
                }

                if (voElementsToBeRemoved.Count > 0)
                {
                    // Except builds a new list without the passed entries; the matched entry is
                    // still in it at this point.
                    voStarLogEntries = voStarLogEntries.Except(voElementsToBeRemoved).ToList();
                }
                // A day without an entry gets a zero-job placeholder. Otherwise the matched entry,
                // which is the last one added, is removed from the remaining list.
                if (!compareDateFound)
                {
                    var voDummy = new VOFriendStarLogEntry()
                    {
                        date = compareDate,
                        jobs_done = 0,
                        jobs_done_player = false
                    };

                    sortedStarLogEntries.Add(voDummy);
                }
                else
                {
                    voStarLogEntries.Remove(sortedStarLogEntries.Last());
                }

                dayCount++;
            }
            
            // Published newest day first, as built by the walk.
            _bus.Publish(new FriendStarLogEntriesChangedMessage(this, sortedStarLogEntries.ToArray()));
        }
        #endregion

        #region Friend Suggestions

        /// <summary>
        /// A non-empty suggestion list is shown in a FriendSuggestionsNotification with a cancel
        /// button. An empty list shows a popup with the error icon instead. response.data must be
        /// non-null.
        /// </summary>
        private void getFriendSuggestions_OnComplete(GetFriendSuggestionsResult response)
        {
            NotificationConfig conf;

            //suggestions were received
            if (response.data.Count > 0)
            {
                var data = new FriendSuggestionsNotificationData
                {
                    Title = _loca.GetString("popup_friend_suggestions_title"),
                    FriendSuggestions = response.data
                };

                conf = new NotificationConfig(typeof (FriendSuggestionsNotification),
                    new[] {new NotificationButton(_loca.GetString("alert_button_cancel"))}, data);
            }

            //no suggestions found
            else
            {
                conf = new NotificationConfig(typeof (StandardNotification),
                    new[]
                    {
                        new NotificationButton(_loca.GetString("alert_button_ok"), null, true, null, "button_ok")
                    },
                    new StandardNotificationData
                    {
                        Title = _loca.GetString("popup_no_friend_suggestions_found_title"),
                        Content = _loca.GetString("popup_no_friend_suggestions_found_content"),
                        Icon = "error"
                    });
            }
            _bus.Publish(new ShowPopupMessage(this, conf));
        }

        private void getFriendSuggestions_OnError(WebError error)
        {
            Logger.Log("[Friends]Fetching of friend suggestions failed: " + error.message, LogLevel.Error);
        }

        #endregion

        #region FRIEND VISIT / VIEW CONTROLLER DELEGATE

        /// <summary>
        /// On visit return, update stars and send jobDone to backend
        /// </summary>
        /// <param name="subject"></param>
        private void OnFriendVisitReturn(IFriendsUiSubject subject)
        {
            // Sends only the jobs not yet reported. For example, a friend's stored count of 3 and
            // a visit count of 7 send JobDone(userId, 4). Nothing is sent when the counts match or
            // the visit count is 0. The visit is released in every case.
            if (subject.JobsDone != subject.Friend.JobsDone && subject.JobsDone > 0)
            {
                _service.JobDone(subject.Friend.UserId, subject.JobsDone - subject.Friend.JobsDone);
            }

            FriendLeft();
        }

        /// <summary>
        /// Send jobDone to backend as soon as jobsdone reaches 10 during the visit
        /// </summary>
        /// <param name="subject"></param>
        private void OnFriendJobDone(IFriendsUiSubject subject)
        {
            // Sends one JobDone as soon as the visit's count reaches
            // FriendsConstants.JOBS_PER_STAR while the friend's stored count is still below it.
            // After jobDone_OnComplete stores the server's count on the friend, later jobs in this
            // visit fail the second check once that count has reached the threshold.
            if (subject.JobsDone >= FriendsConstants.JOBS_PER_STAR && subject.Friend.JobsDone < FriendsConstants.JOBS_PER_STAR)
            {
                _service.JobDone(subject.Friend.UserId, subject.JobsDone-subject.Friend.JobsDone);
            }
        }

        /// <summary>
        /// JobDone request failed
        /// </summary>
        /// <param name="error"></param>
        private void jobDone_OnError(WebError error)
        {
            Logger.Log("[Friends]JobDone failed: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Received json list, parse data
        /// </summary>
        /// <param name="result"></param>
        private void jobDone_OnComplete(JobDoneResult result)
        {
            // A null result is ignored. Otherwise the server's counts update the active visit, and
            // the granted XP is passed to the user level provider.
            if(result == null)
                return;

            UpdateJobsByServer(result.JobsDone, result.JobsOpen);
            _userProvider.GrantedXp(result.GrantedXp);
        }

        private void UpdateJobsByServer(int jobsDone, int jobsOpen)
        {
            // Without an active visit nothing happens, and a queued NextFriendToVisit is not
            // visited either.
            if (_friendVisit == null)
                return;

            //Update friend data from backend
            _friendVisit.Friend.JobsDone = jobsDone;
            _friendVisit.Friend.JobsOpen = jobsOpen;
            // The server's counts replace the friend's stored JobsDone and JobsOpen before
            // UpdateJobs passes the done count into the visit.
            _friendVisit.UpdateJobs(jobsDone);

            //Inform player about new star
            if (jobsDone >= 10)
            {
                // A done count of 10 or more shows the star popup and refreshes the friend star
                // statistic. For example, an answer of 10 done triggers it and 9 done does not.
                ShowStarReceivedPopup(_friendVisit.Friend.Name);

                _statistics.RefreshStat(STATISTIC_FRIEND_STARS);
            }


            //Check if other friend has to be visited, do it and set static to null
            if (NextFriendToVisit != null)
            {
                // A queued friend is visited at once and the queue is cleared. VisitFriend
                // replaces _friendVisit with the new visit.
                VisitFriend(NextFriendToVisit);
                NextFriendToVisit = null;
            }
        }

        private void OnReturnToParkClick(INotification not)
        {
            // Needs a visit to be active when Yes is clicked in the star popup.
            _friendVisit.GoBack();
        }

        #endregion

        #region FRIEND JOBS / PAYMENT

        private void OnCompleteJobsBought(PaymentSuccessMessage<CompleteFriendJobsResponse> msg)
        {
            _userProvider.GrantedXp(msg.Response.Data.GrantedXp);

            // Passes fixed counts of 10 done and 0 open rather than server values. When a visit is
            // active, this takes the star popup path in UpdateJobsByServer.
            UpdateJobsByServer(10, 0);
        }

        private void OnCompleteAllJobsBought(PaymentSuccessMessage<CompleteAllFriendJobsResponse> msg)
        {
            //notification popup
            _userProvider.GrantedXp(msg.Response.Data.GrantedXp);

            // Shows a summary popup listing the granted XP as additional display data, then
            // refreshes the star statistic. No visit state is changed.
            var n = new NotificationConfig(typeof(StandardNotification),
                new[] { new NotificationButton(_loca.GetString("alert_button_ok"), null, true, null, "button_ok") },
                new StandardNotificationData
                {
                    Title = _loca.GetString("popup_all_friend_jobs_completed_title"),
                    Content = _loca.GetString("popup_all_friend_jobs_completed_content"),
                    AdditionalData = new List<PopupDisplayData>()
                    {
                        new PopupDisplayData
                        {
                            // The granted XP is turned into text by string concatenation.
                            Value = msg.Response.Data.GrantedXp.XpGranted + string.Empty,
                            ValueType = PopupDisplayData.ValueTypes.Xp,
                            Description = Loca.Get("popup_achievement_granted_xp", "xp", string.Empty)
                        }
                    },
                    Icon = "icon_star",
                    ShowInForeignPark = true
                });

            _bus.Publish(new ShowPopupMessage(this, n));

            _statistics.RefreshStat(STATISTIC_FRIEND_STARS);
        }

        #endregion

        #region Card selection / notification delegates

        /// <summary>
        /// Stars earned, card selected, user clicked on OK
        /// </summary>
        /// <param name="notification"></param>
        private void OnStarCardSelectionClosed(INotification notification)
        {
            var not = notification as FriendCardSelectNotification;
            // SelectedCard is read from the popup's data, which the new-card handler set to the
            // first card. One copy is added.
            var selectedCard = (not.GetData() as FriendCardSelectNotificationData).SelectedCard;
            _cards.AddCard(selectedCard, 1);
        }

        private void OnFriendCardSelectionClosed(INotification notification)
        {
            // A null SelectedCard means nothing was chosen, and no card is added.
            var not = notification as FriendGiftNotification;
            var card = not.SelectedCard;

            if (card != null)
            {
                _cards.AddCard(card, 1);
            }
        }

        private void OnFriendGiftReceivedClosed(INotification notification)
        {
            // Asks listeners to reload the user's cards. The bus is fetched from ServiceLocator
            // here instead of using _bus.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UserCardsUpdateRequired(this));
        }

        private void OnFriendInviteAcceptedClosed(INotification notification)
        {
        }

        private void OnFriendHelpedClosed(INotification notification)
        {
            // Dismissing the helped popup refreshes the star statistic, which advances
            // "friendstar" tasks.
            _statistics.RefreshStat(STATISTIC_FRIEND_STARS);
        }

        #endregion

        #region TASK SYSTEM

        /// <summary>
        /// Returns null for task types not in _taskStats. Otherwise it returns a CountingTask
        /// towards target, starting at startCount and startProgress, whose progress reads the
        /// mapped statistic and which is re-evaluated by a StatisticChangedTrigger on the same
        /// field. param is not used.
        /// </summary>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask resultTask = null;

            if (_taskStats.ContainsKey(taskType))
            {
                var stat = _taskStats[taskType];
                resultTask = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, stat.StatField));
                resultTask.AddTrigger(new StatisticChangedTrigger(_bus, stat.StatField));
            }

            return resultTask;
        }

        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            Navigate nav = null;
            ITaskAction taskAction = null;

            // Both friend task types navigate to FriendsWindow; any other type gets a null action.
            if (taskType == "friendstar"
                || taskType == "friendinvite")
            {
                nav = new Navigate(this, typeof (FriendsWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true);
            }

            if (nav != null)
            {
                taskAction = new NavigateTaskAction(nav, _bus);
            }

            return taskAction;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            // Sets icons for the two friend task types. Other types leave IconProvider unchanged.
            if (taskType == "friendstar")
            {
                iTask.IconProvider = new TaskIconImageProvider("icon_star");
            }
            else if (taskType == "friendinvite")
            {
                iTask.IconProvider = new TaskIconImageProvider("minitasks/icon_minitask_friends");
            }
        }

        private void InitTaskStats()
        {
            // ToDictionary keys by TaskType and throws on a duplicate key, so each task type
            // appears only once here.
            _taskStats = new ITaskStat[]
            {
                new TaskStat("friendinvite", STATISTIC_FRIEND_INVITE),
                new TaskStat("friendstar", STATISTIC_FRIEND_STARS)

            }.ToDictionary(e => e.TaskType);
        }

        public void AddTaskStat(ITaskStat stat)
        {
            // A stat for a task type already present is ignored, so the first registration wins,
            // including over the two built-in ones.
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }

        #endregion
    }
}
