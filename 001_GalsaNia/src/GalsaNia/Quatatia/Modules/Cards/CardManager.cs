/*
 * Keeps the client-side catalogue of every game card and answers queries and local changes against
 * it. Start-up subscribes to the card and condition-reward web calls and loads the catalogue from
 * the local database cache or the server. The catalogue arrives first and is then annotated with
 * per-card info by the registered handlers. The user's library counts are then merged into those
 * card objects, so catalogue loading must come before any library update. Sell, trash and release
 * only send requests, and the local cards change when the matching callback reports success. As a
 * task handler it turns task-type strings and parameter arrays into tasks, shop-navigation actions
 * and icon providers, resolving names to card ids through the factory templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.ActionReward;
using GalsaNia.Quatatia.Modules.ActionReward.DataTransfer;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Plants;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json.Linq;
using Galsania.Quatatia.Modules.StartData;
using Galsania.Quatatia.Modules.Bulldozer;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Core.Game.Entities;


namespace GalsaNia.Quatatia.Modules.Cards
{

/// <summary>
/// This class provides all functions for card informations. Functions to fetch cards as well as calculate specific card informations.
/// </summary>
	public class CardManager : InitializableService, ICardManager, ITaskHandler
	{
		
		/// <summary>
		/// Base unlock price taken from the start-data response; CalcUnlockPriceForCard adds a
		/// level-dependent surcharge to its Price and reuses its Currency.
		/// </summary>
		private IPrice UnlockCardPrice;
		private CardService _cardService;
		private ActionRewardService _actionRewardService;
		/// <summary>
		/// The whole catalogue, replaced as a new list on every all-cards response; it stays null
		/// until the first response or cache load, which GetCard and GetUserCards check for.
		/// </summary>
		private List<ICard> _allCards;
		private readonly IBalanceProvider _balanceProvider;
		private readonly IStatistics _statistics;
		private readonly IGameConstants _constants;
		private IFactoryManager _factoryManager;
		private IInstanceManager _instanceManager;
		/// <summary>
		/// Created lazily by RegisterCardInfoHandler because the field has no initializer and the
		/// constructor registers handlers right away.
		/// </summary>
		private List<CardInfoHandler> _handlers;
		private IUserLevelProvider _userLevel;
		private StartDataManager _startDataManager;
		/// <summary>
		/// Subset of _allCards carrying plant or animal info, rebuilt together with _allCards;
		/// GetCardByProductTemplate searches only this list.
		/// </summary>
		private List<ICard> _productCards;
		/// <summary>
		/// Set only when the getConditionRewards call completes, so the HasConditionReward lookups
		/// need that response first.
		/// </summary>
		private List<ConditionReward> _conditionRewards;

		public override int PriorityNum
		{
			get { return 0; }
		}



		// Constructor
		public CardManager(CardService cardService, IMessageBus bus, IBalanceProvider balanceProvider, IStatistics statistics, IGameConstants constants, IUserLevelProvider userLevel, StartDataManager startDataManager)
			: base(bus)
		{
			// Only dependencies are stored here; no web call or bus subscription happens until
			// InitializeSelf.
			_startDataManager = startDataManager;
			_cardService = cardService;
			_balanceProvider = balanceProvider;
			_statistics = statistics;
			_constants = constants;
			_userLevel = userLevel;

			// Register Async Card Info Handler

			// 1. handler for animal card infos of user cards
			RegisterCardInfoHandler(new CardInfoHandler((JToken data, ICard card) =>
			{
				// Each of the five handlers reacts to one distinct CardType and returns null
				// otherwise, so for any card at most one handler produces an info object.
				if (card.type == CardType.Animal)
				{
					var cardInfo = AnimalCardInfo.FromJToken(data);
					return cardInfo;
				}
				return null;
			}));

			// 2. handler for plant card infos of user cards
			RegisterCardInfoHandler(new CardInfoHandler((JToken data, ICard card) =>
			{
				if (card.type == CardType.Plant)
				{
					var cardInfo = PlantCardInfo.FromJToken(data);
					return cardInfo;
				}
				return null;
			}));

			// 3. handler for building card infos of user cards
			RegisterCardInfoHandler(new CardInfoHandler((JToken data, ICard card) =>
			{
				if (card.type == CardType.Building)
				{
					var cardInfo = BuildingCardInfo.FromJToken(data);
					return cardInfo;
				}
				return null;
			}));

			// 4. handler for enclosure card infos of user cards
			RegisterCardInfoHandler(new CardInfoHandler((JToken data, ICard card) =>
			{
				if (card.type == CardType.Enclosure)
				{
					var cardInfo = EnclosureCardInfo.FromJToken(data);
					return cardInfo;
				}
				return null;
			}));

			// 5. handler for bulldozer card infos
			RegisterCardInfoHandler(new CardInfoHandler((JToken data, ICard card) =>
			{
				if (card.type == CardType.Bulldozer)
				{
					var cardInfo = BulldozerCardInfo.FromJToken(data);
					return cardInfo;
				}
				return null;
			}));

		}

		/// <summary>
		/// Initializes this service. Triggers the server connection to fetch all card information.
		/// </summary>
		protected override void InitializeSelf()
		{
			// subscribe for web service events
			Logger.Log("Init Cards");
			// Every web-call completion is paired with the shared onError, which logs and still
			// marks the service initialized so start-up does not wait forever on a failed call.
			_cardService.getAllCards.OnComplete += getAllCards_OnComplete;
			_cardService.getAllCards.OnError += onError;
			_cardService.getLibraryCards.OnComplete += getLibraryCards_OnComplete;
			_cardService.getLibraryCards.OnError += onError;
			_cardService.sellCard.OnComplete += sellCard_OnComplete;
			_cardService.sellCard.OnError += onError;
			_cardService.releaseCard.OnComplete += releaseCard_OnComplete;
			_cardService.releaseCard.OnError += onError;
			_cardService.getUnlockCardPrice.OnComplete += getUnlockCardPrice_OnComplete;
			_cardService.getUnlockCardPrice.OnError += onError;
			_cardService.trashCard.OnComplete += trashCard_OnComplete;
			_cardService.trashCard.OnError += onError;

			// Resolved from the service locator at initialization rather than injected, so
			// ActionRewardService must be registered before this service initializes.
			_actionRewardService = ServiceLocator.Instance.GetService<ActionRewardService>();
			_actionRewardService.pickupConditionReward.OnComplete += pickupConditionReward_OnComplete;
			_actionRewardService.pickupConditionReward.OnError += onError;
			_actionRewardService.getConditionRewards.OnComplete += getConditionRewards_OnComplete;
			_actionRewardService.getConditionRewards.OnError += onError;

			// listen to messages
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnCardBought));
			// Bus subscriptions are registered for cleanup here and are therefore not removed in
			// DeInitializeSelf.
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<UnlockCardResponse>>(OnCardUnlocked));
			AddSubscribtionForCleanup(_bus.Subscribe<UserCardsUpdateRequired>(OnUserCardsUpdateRequired));

			// task stuff
			_bus.Publish(new RegisterTaskHandlerMessage(this));

			// Loads the catalogue first; its completion chains into the library load, which is
			// what finally sets IsInitializedSelf.
			RefreshCards();
			// The unlock price comes straight from the start-data response instead of a web call,
			// so CalcUnlockPriceForCard depends on CachedResponse having been filled.
			getUnlockCardPrice_OnComplete(_startDataManager.CachedResponse.Shop_getUnlockCardPrice);

			// Fires an asynchronous request; _conditionRewards is set only when
			// getConditionRewards_OnComplete runs.
			RefreshConditionRewards();
		}



		protected override void DeInitializeSelf()
		{
			// Removes exactly the handlers added in InitializeSelf, each OnComplete and OnError
			// pair in the same order.
			_cardService.getAllCards.OnComplete -= getAllCards_OnComplete;
			_cardService.getAllCards.OnError -= onError;
			_cardService.getLibraryCards.OnComplete -= getLibraryCards_OnComplete;
			_cardService.getLibraryCards.OnError -= onError;
			_cardService.sellCard.OnComplete -= sellCard_OnComplete;
			_cardService.sellCard.OnError -= onError;
			_cardService.releaseCard.OnComplete -= releaseCard_OnComplete;
			_cardService.releaseCard.OnError -= onError;
			_cardService.getUnlockCardPrice.OnComplete -= getUnlockCardPrice_OnComplete;
			_cardService.getUnlockCardPrice.OnError -= onError;
			_cardService.trashCard.OnComplete -= trashCard_OnComplete;
			_cardService.trashCard.OnError -= onError;

			_actionRewardService.pickupConditionReward.OnComplete -= pickupConditionReward_OnComplete;
			_actionRewardService.pickupConditionReward.OnError -= onError;
			_actionRewardService.getConditionRewards.OnComplete -= getConditionRewards_OnComplete;
			_actionRewardService.getConditionRewards.OnError -= onError;
		}

		public void RefreshCards()
		{
			// The local database is used only when caching is on and the stored version matches;
			// any other case, including a failed fetch, falls back to the server call.
			if (DBCache.Instance.CachingEnabled() && DBCache.Instance.CheckVersion())
			{
				bool dbResult;
				// Fetch returns every stored all-cards response; dbResult reports whether the read
				// succeeded.
				var data = DBCache.Instance.Fetch<GetAllCardsResponse>(DBCache.Table.AllCards, out dbResult);
				if (dbResult)
				{
					foreach (var response in data)
					{
						// Each replayed response rebuilds _allCards from scratch, so when several
						// are stored the last one decides the catalogue.
						HandleAllCardsResponse(response);
					}
					// Published here because the cache path bypasses getAllCards_OnComplete, which
					// publishes the same message on the server path.
					_bus.Publish(new AllCardsReceivedMessage(this));
					IsInitializedSelf = true;
				}
				else
				{
					_cardService.GetAllCards();
				}
			}
			else
			{
				// Server path: the result arrives in getAllCards_OnComplete, which also writes it
				// to the cache when caching is enabled.
				_cardService.GetAllCards();
			}
		}

        /// <summary>
        /// Gets the cards.
        /// </summary>
        /// <returns>The cards.</returns>
        public IEnumerable<ICard> GetCards()
		{
			// Returns the live list, not a copy; null before the first catalogue load.
			return _allCards;
		}

		/// <summary>
		/// Gets all user cards. This function only returns cards, which are in the users inventory or are unlockd manually by the user.
		/// </summary>
		/// <returns>All user cards.</returns>
		public IEnumerable<ICard> GetUserCards ()
		{
			if (_allCards == null)
				return null;
			// A card is the user's when they own at least one copy or unlocked it by hand, and
			// card-part cards are always left out, e.g. Count 0 with ManuallyUnlocked true is
			// included, while Count 3 with a CardPartInfo is not.
			return _allCards.Where (each => (each.Count > 0 || each.ManuallyUnlocked) && !each.HasCardInfo<CardPartInfo> ());
		}

        /// <summary>
        /// Gets all shoppable cards. This are the user cards AND the cards which are available in the shop, but not unlocked by the user.
        /// This function returns ALL cards of the game.
        /// </summary>
        /// <returns>All shoppable cards.</returns>
        public IEnumerable<ICard> GetShopCards ()
		{
			// Same list as GetCards: the shop shows every card, owned or not.
			return _allCards;
		}

        /// <summary>
        /// Called when a card bought. This function updates the user card inventory.
        /// </summary>
        /// <param name="message">Message.</param>
        private void OnCardBought(PaymentSuccessMessage<BuyCardResponse> message)
		{
			// A purchase without a returned card leaves the local catalogue untouched.
			if (message.Response.NewCard != null)
			{
				UpdateUserCard(message.Response.NewCard);
			}
		}

        /// <summary>
        /// Called when a card is unlocked. This function updates the user card inventory.
        /// </summary>
        /// <param name="message">Message.</param>
        private void OnCardUnlocked(PaymentSuccessMessage<UnlockCardResponse> message)
		{
			// The unlock response's card is used only for its Id; UnlockCard marks the local copy.
			UnlockCard(message.Response.Data.Card);
		}

        /// <summary>
        /// Raises the user cards update required event. This function is called when the user cards need to be updated. to this manually, send the "UserCardsUpdateRequired" message.
        /// </summary>
        /// <param name="message">Message.</param>
        private void OnUserCardsUpdateRequired(UserCardsUpdateRequired message)
		{
			// Refetches the user library; getLibraryCards_OnComplete merges the counts into the
			// existing cards and republishes UserCardsReceivedMessage.
			_cardService.GetLibraryCards();
		}

        /// <summary>
        /// Updates an existing user card. This functions updates the user cards locally. In this context an "User Card" is a card which is unlocked by the user.
        /// </summary>
        /// <param name="card">Card.</param>
        public void UpdateUserCard(ICard card)
		{
			// Matches by Id and copies the new data into the existing object, so references held
			// elsewhere stay valid; a card not in the catalogue is silently ignored.
			var oldCard = _allCards.Find(c => c.Id == card.Id);
			if (oldCard != null)
			{
				oldCard.Update(card);
			}
		}

		/// <summary>
		/// Adds the a new card to the user cards.
		/// </summary>
		/// <param name="card">Card.</param>
		public void AddCardFromServer (ICard card)
		{
			// Money cards are not kept in the catalogue as counts; the balance is refetched
			// instead.
			if (card.type == CardType.Money) {
				_balanceProvider.RefreshBalance();
			} else {
				UpdateUserCard(card);
			}
		}

		// Add or subtract the given amount of the specific card to the users card collection
		public void AddCard (ICard card, int amount)
		{
			// Local-only adjustment with no server call; a negative amount removes copies.
			if (card.type == CardType.Money) {
				_balanceProvider.RefreshBalance();
			} else {
				var cache = _allCards.Find (c => c.Id == card.Id);

				// The timestamp is stamped when the card goes from none owned to owned, or on any
				// removal, e.g. Count 0 plus 1 or Count 5 minus 2 both update LastAction, while
				// Count 5 plus 1 does not.
				if (cache.Count == 0 || amount < 0) {
					// Seconds since the Unix epoch in UTC, truncated to int.
					TimeSpan tSpan = DateTime.UtcNow - new DateTime (1970, 1, 1);
					cache.LastAction = (int)tSpan.TotalSeconds;
				}

				// The count is not clamped, so a removal larger than the current count leaves it
				// negative.
				cache.Count = cache.Count + amount;

			}
		}

		public ICard GetCard (int cardId)
		{
			// Null both before the catalogue is loaded and when no card has the id, so callers
			// cannot tell these cases apart.
			if (_allCards != null) {
				return _allCards.Find (c => c.Id == cardId);
			} else {
				return null;
			}
		}

		// Removes the given amount of the specific card and sells it for credits
		public void SellCard(ICard card, int amount)
		{
			// Only sends the request; the local card and balance change in sellCard_OnComplete.
			_cardService.SellCard(card, amount);
		}
		
		public void TrashCard (ICard card)
		{
			// Only sends the request; the card update and CardTrashedMessage follow in
			// trashCard_OnComplete.
			_cardService.TrashCard (card);
		}

		public void ReleaseCard(ICard card, int amount)
		{
			// Only sends the request; releaseCard_OnComplete updates the card and publishes the
			// granted XP.
			_cardService.ReleaseCard(card, amount);
		}

		// special tutorial handling
		private void OnTutorialFinished(TutorialFinishedMessage msg)
		{
			// Only the tutorial named "main" leads to a catalogue reload; all others are ignored.
			if (msg.Tutorial.Name != "main")
				return;

			// Tutorial ended successfully, so we get new shop cards
			RefreshCards();
		}

		private void onError(WebError error)
		{
			// Shared by every web call, so the log does not say which request failed.
			Logger.Log(error);
			// Marks the service initialized even on failure, so dependants are released with
			// whatever data is loaded, possibly none.
			IsInitializedSelf = true;
		}

		/// <summary>
		/// Registers the card info handler. The handler is used when cards are fetched from the server, whereby it can recognize card infos
		/// on a card by card basis. For example it can determine wheter a animal card has a animalCardInfo or not.
		/// </summary>
		/// <param name="handler">Handler.</param>
		public void RegisterCardInfoHandler(CardInfoHandler handler)
		{
			// Handlers run in registration order for every card that has a card-info token.
			if (_handlers == null)
				_handlers = new List<CardInfoHandler>();
			_handlers.Add(handler);
		}

		#region Web service callbacks
        private void getAllCards_OnComplete(GetAllCardsResponse response)
		{
			// Rebuilds the catalogue and triggers the library load before anything is cached or
			// announced.
			HandleAllCardsResponse(response);

			// The raw response is stored, so a later cache load replays it through the same
			// HandleAllCardsResponse path.
			if (DBCache.Instance.CachingEnabled())
			{
				DBCache.Instance.Insert(DBCache.Table.AllCards, response);
			}
			// Published after the catalogue is rebuilt but possibly before the library counts
			// arrive, since the library may still be loading from the server.
			_bus.Publish(new AllCardsReceivedMessage(this));
		}
			
		private void pickupConditionReward_OnComplete (PickupConditionRewardResponse respone)
		{
			// Success arrives as a string; only the exact value "True" counts, any other casing or
			// value is treated as failure.
			if (respone.Success == "True") {
				_bus.Publish (new UserCardsUpdateRequired(this));
				_balanceProvider.RefreshBalance ();
				// A persistent local flag in Unity's PlayerPrefs recording that the chest reward
				// was collected; the button update message follows it.
				UnityEngine.PlayerPrefs.SetInt ("TreasureChestRetrieved", 1);
				_bus.Publish (new UpdateTreasureChestButtonMessage(this));
			}
		}
		
		private void getConditionRewards_OnComplete (GetConditionRewardsResponse response)
		{
			// Replaces the previous list wholesale; the HasConditionReward lookups read this
			// field.
			_conditionRewards = response;
		}

		public void PickupConditionReward (int id)
		{
			// Result handling happens in pickupConditionReward_OnComplete, which requests a
			// library refresh and balance update on success.
			_actionRewardService.PickupConditionReward(id);
		}

		/// <summary>
		/// Handles a allcards response
		/// </summary>
		/// <param name="response">Response.</param>
		private void HandleAllCardsResponse(GetAllCardsResponse response)
		{
			// Both lists are replaced rather than cleared, so anything holding the old list keeps
			// the old cards.
			_allCards = new List<ICard> ();
			_productCards = new List<ICard> ();
			
			var data = response.Cards;
			var toCache = new List<VOCard> ();
			
			foreach (VOCard cardInfo in data) {
				VOCard card = cardInfo;
				// Card enhancements
				if (card.CardInfoToken != null) {
					// Every handler is asked, and any non-null result is linked back to its card
					// and attached; a card without a token gets no infos.
					foreach (CardInfoHandler handler in _handlers) {
						ICardInfo res = handler (cardInfo.CardInfoToken, cardInfo);
						if (res != null) {
							res.Card = card;
							card.AddCardInfo (res);
						}
					}
				}
				toCache.Add (card);
				_allCards.Add (card);

				// Product cards are those whose attached info is plant or animal, which only the
				// plant and animal handlers can supply.
				if (card.HasCardInfo<PlantCardInfo>() || card.HasCardInfo<AnimalCardInfo>()) {
					_productCards.Add (card);
				}
			}
			
			// Library counts are merged right after the catalogue is built, because
			// getLibraryCards_OnComplete looks cards up by id in _allCards.
			RefreshLibrary();
		}
		
		private void RefreshConditionRewards ()
		{
			_actionRewardService.GetConditionRewards();
		}
		
		public bool HasConditionRewardWithId (int id)
		{
			// True when at least one reward with this id is present in the last received list.
			return _conditionRewards.Where (each => each.Id == id).Any ();
		}
		
		public bool HasConditionRewardWithName (string name)
		{
			return _conditionRewards.Where (each => each.Name == name).Any ();
		}

		private void RefreshLibrary ()
		{
			// Uses the start-data copy of the library when present; otherwise asks the server.
			if (_startDataManager.CachedResponse == null || _startDataManager.CachedResponse.Shop_getLibraryCards == null) {
				_cardService.GetLibraryCards();
			}
			else {
				// This branch runs only when the cached response carries the library.
				getLibraryCards_OnComplete(_startDataManager.CachedResponse.Shop_getLibraryCards);
				// Cleared after one use so every later refresh fetches fresh library data from the
				// server.
				_startDataManager.CachedResponse.Shop_getLibraryCards = null;
			}
		}

		private void SetCardsFromCache(List<VOCard> data)
		{
			// Rebinds each card info's Card back-reference to the card it belongs to before the
			// list becomes the catalogue.
			data.ForEach(c => {
				c.GetCardInfos().ToList().ForEach(i => { i.Card = c; });
			});
			// Replaces _allCards but leaves _productCards untouched.
			_allCards = data.Cast<ICard>().ToList();
		}

		private void getLibraryCards_OnComplete(GetLibraryCardsResponse response)
		{
			// Get all cards and assign the number and last_action info
			foreach(var userCardData in response.Library)
			{
				// Each library entry is matched by id to a catalogue card, which then takes the
				// entry's count and last-action data.
				ICard localCard = GetCard(userCardData.id);
				localCard.UpdateUserHasCardInfos(userCardData);
			}

			// Only the first library load completes initialization; later refreshes just republish
			// UserCardsReceivedMessage.
			if (!IsInitialized)
			{
				IsInitializedSelf = true;
			}
			// Published on every library load, including those requested through
			// UserCardsUpdateRequired.
			_bus.Publish(new UserCardsReceivedMessage(this));
		}

		private void sellCard_OnComplete(SellCardResponse response)
		{
			// On failure nothing changes locally, neither the card nor the balance.
			if (response.Success)
			{
				UpdateUserCard(response.Card);
				_balanceProvider.RefreshBalance();
			}
		}

		private void trashCard_OnComplete(TrashCardResponse response)
		{
			if (response.Success)
			{
				UpdateUserCard (response.Card);
				// The message carries the card returned by the server, published after the local
				// copy is updated.
				_bus.Publish(new CardTrashedMessage(this, response.Card));
			}
		}

		private void releaseCard_OnComplete(ReleaseCardResponse response)
		{
			if (response.Success)
			{
				// Read before UpdateUserCard, because the update overwrites the local count with
				// the server's.
				var oldCard = GetCard(response.Card.Id);
				var amount = oldCard.Count - response.Card.Count;

				UpdateUserCard(response.Card);
				// XP comes from the server response, not from the local count difference.
				_bus.Publish(new XpReceivedMessage(this, response.granted_xp));
			}
		}
		private void getUnlockCardPrice_OnComplete(VOPrice response)
		{
			// Called with the start-data price during initialization and again if the web call
			// completes.
			UnlockCardPrice = response;
		}

		public IPrice CalcUnlockPriceForCard (ICard card)
		{
			// The three tuning numbers come from game constants; the level cap is the divisor for
			// the level gap.
			float levelCap = _constants.GetNumber ("unlock_shop_card_level_cap");
			float linearIncrease = _constants.GetNumber ("unlock_shop_card_level_cap_linear_increase");
			float exponentialIncrease = _constants.GetNumber ("unlock_shop_card_level_cap_exponential_increase");
			int playerLevel = ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level;

			// Surcharge is max(ceil((MinLevel - playerLevel) / cap) * linear, 1) raised to the
			// exponent and added to the base price, then truncated to int, e.g. base 100, MinLevel
			// 10, level 4, cap 3, linear 2, exponent 2: ceil(6/3)=2, 2*2=4, 4^2=16, price 116; a
			// player at or above MinLevel gets max(...)=1 and pays base+1.
			return new VOPrice (0, (int)(UnlockCardPrice.Price + Math.Pow (Math.Max (Math.Ceiling ((double)((card.Price.MinLevel - playerLevel) / levelCap)) * linearIncrease, 1), exponentialIncrease)), UnlockCardPrice.Currency, card.Price.MinLevel);
		}
		
		public void UnlockCard (ICard newCard)
		{
			var oldCard = GetCard(newCard.Id);
			// ManuallyUnlocked is set through the runtime type's public property setter found by
			// reflection, so the concrete card type must expose a public setter of that name or
			// GetSetMethod returns null.
			oldCard.GetType ().GetProperty ("ManuallyUnlocked").GetSetMethod().Invoke(oldCard, new object[] {true});
			// Both amount arguments are 0 because unlocking does not change the count.
			_bus.Publish(new UserCardChangedMessage(this, oldCard, 0, 0));
		}
		#endregion
		
		public ITask CreateTask (string taskType, string[] param, float startCount, float startProgress, float target)
		{
			// The factory and instance managers are resolved on first use from the service locator
			// and cached in the fields.
			if (_factoryManager == null) {
				_factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
			}
			if (_instanceManager == null) {
				_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			}
			
			// param[1] names a card type and param[2] an id or category; each card type gets a
			// counting task tied to park entities plus a trigger on the bus.
			if (taskType == "build" || taskType == "buildonfarm")
			{
				// The id is parsed up front for every build type; a param[2] that is not numeric,
				// such as a rarity name, leaves it 0, and the decoration branch then makes no task.
				int id;
				Int32.TryParse(param[2], out id);
				var cardType = CardUtils.ConvertToCardType(param[1]);
				
				// For animals, enclosures and buildings the id from param[2] feeds both the
				// progress counter and the trigger.
				if (cardType == CardType.Animal)
				{
					ITask animalTask = new CountingTask (target, startCount, startProgress, new BuildAnimalProgress (_instanceManager.Own.EntityManager, id));
					animalTask.AddTrigger (new BuildAnimalTaskTrigger (_bus, id));
					return animalTask;
				}
				else if (cardType == CardType.Enclosure)
				{
					ITask enclosureTask = new CountingTask (target, startCount, startProgress, new BuildEnclosureProgress(_instanceManager.Own.EntityManager, id));
					enclosureTask.AddTrigger (new BuildEnclosureTaskTrigger (_bus, id));
					return enclosureTask;
				}
				else if (cardType == CardType.Building)
				{
					ITask buildingTask = new CountingTask (target, startCount, startProgress, new BuildEnclosureProgress(_instanceManager.Own.EntityManager, id));
					buildingTask.AddTrigger (new BuildBuildingTaskTrigger (_bus, id, true));
					return buildingTask;
				}
				
				else if (cardType == CardType.Decoration)
				{
					int deco_id;
					bool success = Int32.TryParse(param[2], out deco_id);
					if(success){
						ITask decoTask = new Task (target, startCount, startProgress);
						decoTask.AddTrigger(new BuildDecorationTaskTrigger(_bus, deco_id, true));
						return decoTask;
					}
				}
			} else if (taskType.Equals ("buildtype"))
			{
				// param[2] is a type name string passed to the trigger; every branch here returns
				// a task.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				
				if (cardType == CardType.Building) {
					ITask buildingTask = new Task (target, startCount, startProgress);
					buildingTask.AddTrigger (new BuildBuildingTypeTaskTrigger (_bus, param [2], true));
					return buildingTask;
				}
				else if (cardType == CardType.Decoration) {
					ITask buildingTask = new Task (target, startCount, startProgress);
					buildingTask.AddTrigger (new BuildDecorationTypeTaskTrigger (_bus, param [2], true));
					return buildingTask;
				} else if (cardType == CardType.Enclosure_Object) {
					ITask buildingTask = new Task (target, startCount, startProgress);
					buildingTask.AddTrigger (new BuildEnclosureObjectTypeTrigger (_bus, param [2], true));
					return buildingTask;
				}
				else if (cardType == CardType.Enclosure) {
					ITask buildingTask = new Task (target, startCount, startProgress);
					buildingTask.AddTrigger (new BuildEnclosureTypeTrigger (_bus, param [2], true));
					return buildingTask;
				}
				else if (cardType == CardType.Animal) {
					ITask buildingTask = new Task (target, startCount, startProgress);
					buildingTask.AddTrigger (new BuildAnimalTypeTaskTrigger (_bus, param [2], true));
					return buildingTask;
				}
				else {
					// Card types without their own branch use a generic trigger that gets the card
					// type and param[2] converted to GameEntityType.
					ITask genericBuildingTask = new Task (target, startCount, startProgress);
					genericBuildingTask.AddTrigger (new BuildTypeTaskTrigger (_bus, cardType, (GameEntityType) param [2]));
					return genericBuildingTask;
				}
			}
			else if (taskType.Equals ("buildcard") || taskType.Equals ("buildspecific")) //specific
			{
				// -1 is the starting value; buildspecific resolves the id from the template name
				// and yields 0 when none matches, while buildcard parses param[1] and throws on a
				// non-numeric value.
				int cardId = -1;
				if (taskType.Equals ("buildspecific")) {
					cardId = GetCardIdByCardTypeAndName (CardUtils.ConvertToCardType (param [1]), param [2]);
				} else {
					cardId = int.Parse(param[1]);
				}
				
				// Any id of 0 or below aborts with an exception instead of producing a task that
				// could never trigger.
				if(cardId <= 0)
				{
					throw new Exception("Error trying to create task! Card id was not found for: " + taskType + param.ToString());
				}

				var task1 = new Task (target, startCount, startProgress);
				task1.AddTrigger (new BuildCardTaskTrigger (_bus, cardId));
				return task1;
			}
			else if(taskType.Equals("finishtype"))
			{
				// Only buildings are handled; other card types fall through to the final null
				// return.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				if (cardType == CardType.Building ) {
					var task = new Task (target, startCount, startProgress);
					task.AddTrigger (new FinishBuildingTypeTaskTrigger (_bus, param [2]));
					return task;
				}
			} else if(taskType.Equals("finishspecific"))
			{
				// Unlike finishtype, every card type is accepted and passed to the trigger
				// together with the name.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				var task = new Task (target, startCount, startProgress);
				task.AddTrigger (new FinishSpecificTaskTrigger (_bus, cardType, param [2]));
				return task;
			} else if(taskType.Equals("buildnew"))
			{
				// param[2] holds either a numeric category or a rarity name; which one is decided
				// by whether it parses as an integer.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				
				if(cardType == CardType.Animal)
				{
					int categoryId;
					// e.g. "3" yields a category-based task for category 3, while a rarity name
					// fails the parse and gives a rarity-based task.
					bool success = Int32.TryParse(param[2],out categoryId);
					if(success){
						ITask task = new CountingTask (target, startCount, startProgress, new BuildNewAnimalByCategoryProgress(_factoryManager, _instanceManager.Own.EntityManager, categoryId));
						task.AddTrigger (new BuildAnimalByEnclosureCategoryTaskTrigger (_bus, categoryId));
						return task;
					}else{
						var rarity = CardUtils.ConvertToRarity(param[2]);
						ITask task = new CountingTask (target, startCount, startProgress, new BuildNewAnimalByRarityProgress(_factoryManager, _instanceManager.Own.EntityManager, this, rarity));
						task.AddTrigger (new BuildAnimalByRarityTaskTrigger (_bus, rarity));
						return task;
					}
				}else{
					if(cardType == CardType.Enclosure)
					{
						// Enclosures accept only a numeric category; Int32.Parse throws for
						// anything else.
						var category = Int32.Parse(param[2]);
						ITask task = new CountingTask (target, startCount, startProgress, new BuildNewEnclosureByCategoryProgress(_instanceManager.Own.EntityManager, category));
						task.AddTrigger (new BuildEnclosureTaskTrigger (_bus, category));
						return task;
					}else if(cardType == CardType.Decoration)
					{
						// Decorations take a category or a rarity like animals do; the trigger's
						// false flag differs from the true used by the build branch.
						int category;
						bool success = Int32.TryParse(param[2],out category);
						if(success){
							ITask task = new CountingTask (target, startCount, startProgress, new BuildNewEntityByCardCategoryProgress(_instanceManager.Own.EntityManager, this, category, GameEntityTypeZoo.DECORATIONS));
							task.AddTrigger (new BuildDecorationTaskTrigger (_bus, category, false));
							return task;
						}else{
							var rarity = CardUtils.ConvertToRarity(param[2]);
							ITask task = new CountingTask (target, startCount, startProgress, new BuildNewDecorationByRarityProgress(_instanceManager.Own.EntityManager, this, rarity));
							task.AddTrigger (new BuildDecorationByRarityTaskTrigger (_bus, rarity, false));
							return task;
						}
					}else if(cardType == CardType.Building)
					{
						// Buildings, like enclosures, require a numeric category and throw
						// otherwise.
						int category = Int32.Parse(param[2]);
						ITask task = new CountingTask (target, startCount, startProgress, new BuildNewEntityByCardCategoryProgress(_instanceManager.Own.EntityManager, this, category, GameEntityTypeZoo.BUILDINGS));
						task.AddTrigger (new BuildBuildingTaskTrigger (_bus, category, false));
						return task;
					}
				}
			}else if(taskType.Equals("buildnewtype"))
			{
				// Only buildings and decorations are handled; other types fall through to null.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				
				if (cardType == CardType.Building) {
					ITask task = new CountingTask (target, startCount, startProgress, new BuildNewBuildingProgress (_instanceManager.Own.EntityManager, param [2]));
					task.AddTrigger (new BuildBuildingTypeTaskTrigger (_bus, param [2], false));
					return task;
				}else if (cardType == CardType.Decoration) {
					ITask task = new CountingTask (target, startCount, startProgress, new BuildNewDecorationProgress (_instanceManager.Own.EntityManager, param [2]));
					task.AddTrigger (new BuildDecorationTypeTaskTrigger (_bus, param [2], false));
					return task;
				}
			}
			else if (taskType == "sellspecific_animal")
			{	
				// param[1] is an animal type name resolved to its template id, whose "sold"
				// statistic counts progress.
				int animal_id = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param [1]).id;
				ITask sellTask = new CountingTask (target, startCount, startProgress, new StatActionProgress (_statistics, "sold", animal_id));
				sellTask.AddTrigger (new StatActionTrigger (_bus, "sold"));
				return sellTask;
			}
			// A separate if rather than part of the chain above; it is still reached after a
			// matching branch that built no task, such as a build of an unparsable decoration.
			if (taskType.Equals("animalsinenclosure"))
			{
				
				ITask numberAnimalsInEnclosureTask = new CountingTask(target, startCount, startProgress, new HaveAnimalsInEnclosureProgress(_instanceManager.Own.EntityManager, param [1]));
				numberAnimalsInEnclosureTask.AddTrigger (new BuildAnimalTypeTaskTrigger (_bus, param [1],false));
				return numberAnimalsInEnclosureTask;
			}
			
			// Any type string or card type not handled above yields null.
			return null;
		}
		
		public ITaskAction CreateTaskAction(string taskType, string[] param)
		{
			// Stays null for unmatched types, in which case no action is created and null is
			// returned.
			Navigate navigate = null;
			ITaskAction action = null;
			if (_factoryManager == null) {
				_factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
			}
			if (_instanceManager == null) {
				_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			}
			
			// These types open the shop filtered to a card type and category, with the target card
			// selected when it can be resolved.
			if (taskType.Equals ("build") || taskType.Equals("buildnew") || taskType.Equals ("buildspecific")) //specific
			{
				var cardType = CardUtils.ConvertToCardType (param [1]);
				ShopWindowAction infoObj = null;

				int cardId = 0;
				int category;
				// buildspecific resolves the card from the template name and takes its category
				// from the catalogue card.
				if (taskType.Equals ("buildspecific"))
				{
					cardId = GetCardIdByCardTypeAndName (cardType, param [2]);
					ICard card = GetCard(cardId);
					category = card.category;
				} else {
					// TryParse writes 0 on failure, so a rarity with no matching shop card leaves
					// both category and cardId at 0.
					bool success = Int32.TryParse (param [2], out category);
					// Not an integer, so it's a rarity
					if (!success) {
						var rarity = CardUtils.ConvertToRarity(param[2]);
						// The first shop card of that rarity stands for the whole rarity; its
						// category becomes the filter.
						var card = GetShopCards ().FirstOrDefault (each => each.rarity == rarity);
						if (card != null) {
							category = card.category;
							cardId = card.Id;
						}
					}
				}
				
				// CardFilter narrows the shop to the card type and category, and CardId marks the
				// card to show.
				infoObj = new ShopWindowAction () { Filter = new CardFilter (cardType, category), CardId = cardId };
				navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, infoObj, true);
			} else if (taskType.Equals ("buildtype") || taskType.Equals ("finishtype") || taskType.Equals ("buildnewtype")) //specific
			{
				// param[2] names an object type, matched against the type field that fits each
				// factory; unknown card types leave the template null.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				int cardId = 0;
				VOParkObjectTemplate tmpl = null;
				
				if (cardType == CardType.Building) {
					tmpl = _factoryManager.GetFactory<BuildingFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.building_type == param [2]);
				} else if (cardType == CardType.Decoration) {
					tmpl = _factoryManager.GetFactory<DecorationFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.decoration_type == param [2]);
				} else if (cardType == CardType.Enclosure_Object) {
					tmpl = _factoryManager.GetFactory<EnclosureObjectFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.enclosure_object_type == param [2]);
				} else if (cardType == CardType.Enclosure) {
					tmpl = _factoryManager.GetFactory<EnclosureFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == param [2]);
				} else if (cardType == CardType.Animal) {
					tmpl = _factoryManager.GetFactory<AnimalFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == param [2]);
				}
				
				// Without a matching template cardId stays 0, and the filter then uses category 0.
				if (tmpl != null) {
					cardId = tmpl.card_id;
				}
				
				// The catalogue lookup supplies only the category for the filter; a missing card
				// falls back to 0.
				var card = GetCard(cardId);
				var infoObj = new ShopWindowAction () { Filter = new CardFilter (cardType, (card != null) ? card.category : 0), CardId = cardId };
				navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, infoObj, true);
			}
			else if(taskType.Equals ("buildcard"))//specific
			{
				// param[1] is parsed as the card id and throws when not numeric; an unknown id
				// gives CardType.Unknown, category 0 and CardId 0.
				var card = GetCard(int.Parse (param [1]));
				var infoObj = new ShopWindowAction () { Filter = new CardFilter ((card != null) ? card.type : CardType.Unknown, (card != null)? card.category : 0), CardId = (card != null)? card.Id : 0};
				navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, infoObj, true);
			}
			else if(taskType.Equals("animalsinenclosure"))
			{
				// param[1] names an animal type; its template's card id is the card to show.
				var animal = _factoryManager.GetFactory<AnimalFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == param [1]);
				ICard card = (animal != null) ? GetCard (animal.card_id) : null;
				var infoObj = new ShopWindowAction () { Filter = new CardFilter ((card != null) ? card.type : CardType.Unknown, (card != null)? card.category : 0), CardId = (card != null)? card.Id : 0};
				navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, infoObj, true);
			}
			else if(taskType.Equals ("finishspecific"))//specific
			{
				// The card type comes from param[1], but the template is always looked up in the
				// building factory by game object type.
				var type = CardUtils.ConvertToCardType(param[1]);
				var tmpl = _factoryManager.GetFactory<BuildingFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == param [2]);
				var card = (tmpl != null) ? GetCard(tmpl.card_id) : null;
				var infoObj = new ShopWindowAction () { Filter = new CardFilter (type, (card != null) ? card.category : 0), CardId = (card != null) ? card.Id : 0};
				navigate = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, infoObj, true);
			}
			
			// Wraps the navigation in a task action only when one of the branches above built it.
			if (navigate != null) {
				action = new NavigateTaskAction (navigate, _bus);
			}
			
			return action;
		}
		
		public void CreateImageProvider(ITask iTask, string taskType, string[] param)
		{
			// Leaves IconProvider unset for task types without a branch here.
			if (taskType.Equals("build") || taskType.Equals("buildnew"))
			{
				int unused;
				// A non-numeric param[2] is a rarity; a numeric one is a category.
				bool success = Int32.TryParse(param[2], out unused);
				// Not an integer, so it's a rarity
				if (!success) {
					var rarity = CardUtils.ConvertToRarity(param[2]);
					var card = GetShopCards().FirstOrDefault (each => each.rarity == rarity);
					if (card != null) {
						iTask.IconProvider = new TaskCardImageProvider(card.Id, this);
					}
				} else
				{
					var cardType = CardUtils.ConvertToCardType(param[1]);
					// Decoration categories get fixed category icons: the plant icon for Flowers,
					// the general decoration icon for any other category.
					if(cardType == CardType.Decoration)
					{
						int category;
						if(Int32.TryParse(param[2], out category))
						{
							CardDecorationsCategory deco = (CardDecorationsCategory)category;
							
							switch(deco){
							case CardDecorationsCategory.Flowers:
								iTask.IconProvider = new TaskIconImageProvider("icon_category_deco_plants");
								break;
							default:
								iTask.IconProvider = new TaskIconImageProvider("icon_category_decoration");
								break;
							}
						}
					}

					// let's see if a card icon fits in here...
					if (iTask.IconProvider == null) {
						// Fallback when no category icon was set: the first shop card with the
						// same type and category; param[2] already parsed as an integer above, so
						// int.Parse cannot throw here.
						ICard card = GetShopCards().FirstOrDefault (each => each.type == cardType && each.category == int.Parse(param[2]));
						if (card != null) {
							iTask.IconProvider = new TaskCardImageProvider(card.Id, this);
						}
					}

					// could not find anything...
					if (iTask.IconProvider == null) {
						// Missing icons are only logged; the task keeps a null IconProvider.
						Logger.Log("There is no icon provided for this task:"+iTask.TaskString);
					}
				}
				
			}
			else if (taskType.Equals ("buildtype") || taskType.Equals("finishtype") ||
			         taskType.Equals("buildnewtype") || taskType.Equals ("buildspecific") || taskType.Equals ("finishspecific")) //specific
			{
				// The icon is the card found by type and name; an unmatched name gives card id 0.
				var cardType = CardUtils.ConvertToCardType (param [1]);
				iTask.IconProvider = new TaskCardImageProvider (GetCardIdByCardTypeAndName (cardType, param [2]), this);
			}
			else if(taskType.Equals ("buildcard"))//specific
			{
				// param[1] must be a numeric card id; Int32.Parse throws otherwise.
				iTask.IconProvider = new TaskCardImageProvider (Int32.Parse(param [1]), this);
			}
			else if(taskType.Equals("buildonfarm"))
			{
				var cardType = CardUtils.ConvertToCardType(param[1]);
				
				// Only enclosures get an icon here: the card of the first enclosure template for
				// the numeric animal category in param[2].
				if(cardType == CardType.Enclosure )
				{
					CardAnimalCategory category = (CardAnimalCategory)(Int32.Parse (param [2]));
					var tmpl = _factoryManager.GetFactory<EnclosureFactory>().GetFirstTemplateOfType (category);
					iTask.IconProvider = new TaskCardImageProvider(tmpl.card_id,this);
				}
			}
			else if(taskType.Equals("animalsinenclosure"))
			{
				// An unknown animal type leaves the task without an icon.
				var animal = _factoryManager.GetFactory<AnimalFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == param [1]);
				if (animal != null) {
					iTask.IconProvider = new TaskCardImageProvider(animal.card_id, this);
				}
			}
			else if (taskType == "sellspecific_animal")
			{		
				// param[1] is the animal type name, as in the matching CreateTask branch.
				iTask.IconProvider = new TaskCardImageProvider(GetCardIdByCardTypeAndName(CardType.Animal, param[1]),this);
			}
			
		}
		
		public VOParkObjectTemplate GetCardTemplate (ICard card)
		{
			// Redundant with the check inside GetCardTemplateByTypeAndName, which resolves the
			// factory manager on its own.
			if (_factoryManager == null) {
				_factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
			}
			
			return GetCardTemplateByTypeAndName (card.type, card.name);
		}
		
		private VOParkObjectTemplate GetCardTemplateByTypeAndName (CardType cardType, string name)
		{
			if (_factoryManager == null) {
				_factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
			}
			
			VOParkObjectTemplate outVal = null;
			
			// Templates are matched by game_object_type against the card name; Enclosure_Object
			// also tries enclosure_object_type first, and card types without a branch return null.
			if (cardType == CardType.Building) {
				outVal = _factoryManager.GetFactory<BuildingFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == name);
			} else if (cardType == CardType.Decoration) {
				outVal = _factoryManager.GetFactory<DecorationFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == name);
			} else if (cardType == CardType.Enclosure_Object) {
				// first search for names that match "enclosure_object_type", second match "game_object_type".
				outVal = _factoryManager.GetFactory<EnclosureObjectFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.enclosure_object_type == name);
				if (outVal == null) {
					outVal = _factoryManager.GetFactory<EnclosureObjectFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == name);
				}
			} else if (cardType == CardType.Enclosure) {
				outVal = _factoryManager.GetFactory<EnclosureFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == name);
			} else if (cardType == CardType.Animal) {
				outVal = _factoryManager.GetFactory<AnimalFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == name);
			}else if( cardType == CardType.Plant)
			{
				outVal = _factoryManager.GetFactory<PlantFactory> ().Templates.GetTemplates ().FirstOrDefault (each => each.game_object_type == name);
			}

			// Null when the card type has no factory or no template carries the name.
			return outVal;
		}

		public ICard GetCardByProductTemplate (IProductTemplate template)
		{
			// Checks plant info before animal info on each card and returns the first card whose
			// product id equals the template id, or null when none does.
			foreach(ICard card in _productCards) {
				if (card.HasCardInfo<PlantCardInfo>() && card.GetCardInfo<PlantCardInfo>().ProductId == template.Id) {
					return card;
				} else if (card.HasCardInfo<AnimalCardInfo>() && card.GetCardInfo<AnimalCardInfo>().ProductId == template.Id) {
					return card;
				}
			}

			return null;
		}

		public int GetCardIdByCardTypeAndName(CardType cardType, string name)
		{
			// 0 means no template matched; callers treat it as not found, for example the
			// buildspecific branch of CreateTask throws on it.
			int outVal = 0;
			var card = GetCardTemplateByTypeAndName (cardType, name);
			if(card != null)
			{
				outVal = card.card_id;
			}
			return outVal;
		}
		
	}
}
