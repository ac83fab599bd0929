/*
 * Holds the player's two-currency balance and the catalogue of buy options, and turns
 * payment-related backend notifications into popup configurations. Initialization subscribes to
 * the user service's balance call, then seeds the balance and buy options from the start data's
 * cached response. The service counts as initialized once a balance has arrived and the processed
 * option count reaches the expected count. Every assignment to Balance publishes a BalanceChanged
 * message. Requests run through ExecuteRequest, which gives them the level provider, this manager
 * and the bus before executing.
 */
using Assets.Quatatia.Payment.Notifications;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment.Notifications;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Galsania.Quatatia.Modules.StartData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Payment
{

    public class PaymentManager : InitializableService, IBalanceProvider, IPaymentManager
    {

		public const string FINISH_BUILDING_FEE = "finish_building_fee";
        
		public const string FINISH_ANIMAL_FEE = "finish_animal_fee";

        public const string FINISH_UPGRADE_FEE = "finish_upgrade_fee";
        
        public const string COMPLETE_FRIEND_JOBS = "complete_friend_jobs";

        public const string COMPLETE_ALL_FRIEND_JOBS = "complete_all_friend_jobs";

        public const string CREATE_GUILD = "create_guild";
        
        public const string RESET_BREEDING_TASK = "reset_breeding_task";

        /// <summary>
        /// Backend notification type handled by OnPaymentSuccessful; the constructor registers the
        /// handler under this key.
        /// </summary>
        private const int EN_NOTIFICATION_TYPE_PAYMENT_SUCCESSFUL = 170;
		
		/// <summary>
		/// Backend notification type handled by OnStarterPackagePurchased.
		/// </summary>
		private const int EN_NOTIFICATION_TYPE_STARTER_PACKAGE = 500;

        private UserService _userService;
        private IUserLevelProvider _levelProvider;
        protected IMessageBus _bus;
        private StartDataManager _startDataManager;

        private Dictionary<string, VOBuyOption> _buyOptions;
        private bool _balanceLoaded;
        /// <summary>
        /// Counts every option entry processed across all responses, including repeated
        /// identifiers, so it can exceed the dictionary's size.
        /// </summary>
        private int _buyOptionsLoaded;
        /// <summary>
        /// Starts at 0 and is set to 1 only by RefreshBuyOptions, so the cached start-data options
        /// alone satisfy the init check.
        /// </summary>
        private int _buyOptionsToLoad;

        private ILocalization _loca;

        /// <summary>
        /// Sets only the bus and a fresh Balance; the services, localization, start data and
        /// notification handlers stay unset with this constructor.
        /// </summary>
        public PaymentManager(IMessageBus bus)
            : base(bus)
        {
            _bus = bus;
            Balance = new Balance();
		}

        public PaymentManager(PaymentService paymentService, UserService userService, IUserLevelProvider levelProvider, IMessageBus bus, IBackendNotificationManager notifications, ILocalization loca, StartDataManager startDataManager)
            : base(bus)
        {
            PaymentService = paymentService;
            _userService = userService;
            _levelProvider = levelProvider;
            _bus = bus;
            _loca = loca;
            _startDataManager = startDataManager;
            Balance = new Balance();

            // Each handler receives the raw notification and returns the popup description to show
            // for it.
            notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_PAYMENT_SUCCESSFUL, OnPaymentSuccessful);
			notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_STARTER_PACKAGE, OnStarterPackagePurchased);
        }
        public override InitPriority Priority { get { return InitPriority.NORMAL; } }

        public PaymentService PaymentService { get; private set; }

        /// <summary>
        /// The setter publishes on every assignment, even an unchanged value, so both UpdateBalance
        /// and server responses notify listeners.
        /// </summary>
        public IBalance Balance {
            get { return _balance; }
            set {
                _balance = value;
                _bus.Publish(new BalanceChanged(this, _balance));
            }
        }
        private IBalance _balance;

        /// <summary>
        /// Localization must be ready first because the notification handlers build popup texts and
        /// button labels through _loca.
        /// </summary>
        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                return new List<IInitializable>()
                {
                    _loca
                };
            }
        }

        protected override void InitializeSelf()
        {
            // Subscribing before seeding lets later RefreshBalance results reach the same handler
            // that processes the cached start data.
            _userService.getBalance.OnComplete += getBalance_OnComplete;
            _userService.getBalance.OnError += getBalance_OnError;
            AddSubscribtionForCleanup(_bus.Subscribe<GameResumedMessage>(OnGameResumed));
            // No request is sent here; the cached start-data responses are pushed through the same
            // completion handlers used for live responses.
            getBalance_OnComplete(_startDataManager.CachedResponse.User_getBalance);
            getBuyOptions_OnComplete(_startDataManager.CachedResponse.Payment_getBuyOptions);
        }

        protected override void DeInitializeSelf()
        {
            _userService.getBalance.OnComplete -= getBalance_OnComplete;
            _userService.getBalance.OnError -= getBalance_OnError;
        }

        private void OnGameResumed(GameResumedMessage msg)
        {
            RefreshBalance();
        }

        #region IPaymentManager implementation
        /// <summary>
        /// Throws both when options were never loaded and when the identifier is unknown.
        /// </summary>
        public IPrice GetBuyOption(string identifier)
        {
            if (_buyOptions == null || !_buyOptions.ContainsKey(identifier))
            {
                throw new Exception("Unknown BuyOption " + identifier);
            }
            return _buyOptions[identifier];
        }

        /// <summary>
        /// Has no null check, so it expects _buyOptions to have been created by
        /// getBuyOptions_OnComplete.
        /// </summary>
        public bool HasBuyOption(string identifier)
        {
            return _buyOptions.ContainsKey(identifier);
        }
        
        /// <summary>
        /// Overwrites whatever dependencies the request already held, then runs it with this
        /// manager as its balance provider.
        /// </summary>
        public void ExecuteRequest(IPaymentRequest request)
        {
            request.UserLevel = _levelProvider;
            request.Balance = this;
            request.Bus = _bus;
            request.Execute();
        }
        #endregion

        /// <summary>
        /// The new balance comes back through the getBalance handlers subscribed in InitializeSelf.
        /// </summary>
        public void RefreshBalance()
        {
            _userService.GetBalance();
        }

        /// <summary>
        /// Adds the change per currency without clamping; balance 100 default and 5 premium with a
        /// change of +20 and -3 gives 120 and 2, published as a new Balance.
        /// </summary>
        public void UpdateBalance(IBalanceChange change)
        {
            Balance = new Balance(
                _balance.GetBalance(Currency.Default) + change.GetBalanceChange(Currency.Default),
                _balance.GetBalance(Currency.Premium) + change.GetBalanceChange(Currency.Premium)
            );
        }

        private void RefreshBuyOptions()
        {
            // Raises the expected count so that CheckInitComplete also waits for at least one
            // option from this request.
            _buyOptionsToLoad = 1;
            PaymentService.GetBuyOptions(null, getBuyOptions_OnComplete, getBuyOptions_OnError);
        }

        private void CheckInitComplete()
        {
            // The IsInitialized guard sets the flag once; both the balance and the options must
            // have been processed.
            if(!IsInitialized && _balanceLoaded && _buyOptionsLoaded >= _buyOptionsToLoad)
            {
                IsInitializedSelf = true;
            }
        }

        #region callbacks
        private void getBalance_OnError(WebError error)
        {
            Logger.Log("Could not retrieve balance: " + error.message);
        }

        private void getBalance_OnComplete(Balance response)
        {
            Logger.Log("Balance received: "+response.BalanceDefault+", "+response.BalancePremium);
            // Replaces the whole balance object; after initialization this only updates and
            // publishes, since CheckInitComplete no longer acts.
            Balance = response;
            _balanceLoaded = true;
            CheckInitComplete();
        }

        private void getBuyOptions_OnError(WebError error)
        {
            // nothing
        }

        private void getBuyOptions_OnComplete(GetBuyOptionsResponse response)
        {
            if(_buyOptions == null)
            {
                // Created lazily so later responses merge into the existing catalogue instead of
                // replacing it.
                _buyOptions = new Dictionary<string, VOBuyOption>();
            }
            foreach(JToken product in response)
            {
                VOBuyOption option = VOBuyOption.FromToken(product);
                // A repeated identifier overwrites the earlier option while the counter still
                // increases; three cached options give a count of 3, which passes the expected
                // count of 0.
                _buyOptions[option.Identifier] = option;
                _buyOptionsLoaded++;
            }
            if(_buyOptionsLoaded >= _buyOptionsToLoad)
            {
                CheckInitComplete();
            }
        }

        /// <summary>
        /// Card ids are read from the "cards" parameter and parsed as integers, so a non-numeric id
        /// throws; each card is added with a count of 1.
        /// </summary>
        private NotificationConfig OnPaymentSuccessful(VOBackendNotification notification)
        {
            ICardManager cardManager = ServiceLocator.Instance.GetService<ICardManager>();
            var cardsObtained = new List<ICard>();
            if (notification.Params["cards"] != null)
            {
                var cards = notification.Params["cards"].Values().ToArray();
                foreach (var cardId in cards)
                {
                    cardsObtained.Add(cardManager.GetCard(int.Parse(cardId.ToString())));
                }

                foreach (var card in cardsObtained)
                {
                    cardManager.AddCard(card, 1);
                }
            }

            // Refresh balance as well
            ServiceLocator.Instance.GetService<IPaymentManager>().RefreshBalance();

            // Any obtained card selects the popup variant that lists the cards and also asks
            // listeners to reload the user's cards.
            if (cardsObtained.Count > 0)
            {
                _bus.Publish(new UserCardsUpdateRequired(this));
                return new NotificationConfig(
                    typeof (PaymentSuccessfulNotificationWithCards),
                    new[] { new NotificationButton(
                        "   " + _loca.GetString("alert_button_ok") + "   ",
                        null, true, null, string.Empty
                    ) }
                    , new PaymentSuccessfulNotificationWithCardsData()
                    {
                        Cards = cardsObtained,
                        Title = _loca.GetString("payment_successful_popup_title"),
                        Content = _loca.GetString("payment_successful_popup_text", "premium", notification.Params.Value<int>("amount") + string.Empty),
                        Icon = "icon_currency_premium",
                        CardsTitle = _loca.GetString("payment_successful_popup_label_cards"),
                        Id = notification.Id,
                        Priority = PopupPriority.PRIORITY_EXTERNAL
                    });
            }
            
            return new NotificationConfig(
                typeof (PaymentSuccessfulNotificationWithoutCards),
                new[] { new NotificationButton(
                    "   " + _loca.GetString("alert_button_ok") + "   ",
                    null, true, null, string.Empty
                ) }
                , new PaymentSuccessfulNotificationWithoutCardsData()
                {
                    Title = _loca.GetString("payment_successful_popup_title"),
                    Content = _loca.GetString("payment_successful_popup_text", "premium", notification.Params.Value<int>("amount") + string.Empty),
                    Icon = "icon_currency_premium",
                    Id = notification.Id,
                    Priority = PopupPriority.PRIORITY_EXTERNAL
                });
        }
        
        private NotificationConfig OnStarterPackagePurchased(VOBackendNotification notification)
        {
            // The "rewards" parameter is serialized back to compact JSON and deserialized with the
            // remote services converter into the popup data.
            var data = GalsaNia.Core.WebServices.RemoteServices.Converter.DeserializeObject<StarterPackagePurchasedNotificationData>(notification.Params["rewards"].ToString(Newtonsoft.Json.Formatting.None));
            data.Id = notification.Id;
            data.Priority = PopupPriority.PRIORITY_EXTERNAL;

            return new NotificationConfig(
                typeof(StarterPackagePurchasedNotification),
                new[] { new NotificationButton(
                    "   " + _loca.GetString("alert_button_ok") + "   ",
                    null, true, null, string.Empty
                ) }
                , data
                );
        }

        #endregion
    }
}
