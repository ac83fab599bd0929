using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Park.Messages;

using Newtonsoft.Json.Linq;

using UnityEngine;

using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;

/// <summary>
/// Bridges the season event backend service and the UI. It keeps the latest event and calendar,
/// drives the event button and popups, and turns end-of-event backend notifications into popups.
/// </summary>
public class SeasonEventManager : InitializableService
{
    /// <summary>
    /// Backend notification ids handled by this manager. The "finished" id carries rewards and the
    /// other id carries progress only.
    /// </summary>
    private const int SeasoneventFinishedNotificationId = 230;
    private const int SeasoneventFinishedNotificationIdNoReward = 231; 

    private readonly SeasonEventService service;
    private bool buyCardEventUpdateInProgress;
    private bool openPopup;
    private CalendarEventEntry selectedCalendarEntry;
    private CalendarEventPopup calendarPopup;

    public SeasonEventManager(GalsaNia.Core.Messages.IMessageBus messageBus) : base(messageBus)
    {
        
        // Each tick checks whether the buy-card interval has run out and refetches events when it
        // has.
        AddSubscribtionForCleanup(messageBus.Subscribe<GameTickMessage>(this.OnGameTick));
        this.service = ServiceLocator.Instance.GetService<SeasonEventService>();
        this.service.getSeasonalEvents.OnComplete += GetSeasonEventOnComplete;
        this.service.buySeasonalEvent.OnComplete += this.BuyCardPartOnComplete;
        this.service.getCalendarEvents.OnComplete += GetCalendarEventsOnComplete;
        this.service.openCalendarEntry.OnComplete += this.OpenCalendarEntryOnComplete;
        this.service.redeemReward.OnComplete += RedeemRewardOnOnComplete;
        AddSubscribtionForCleanup(messageBus.Subscribe<LevelUp>(OnLevelUp));

        var bnm = ServiceLocator.Instance.GetService<IBackendNotificationManager>();
        // The returned configs are shown as popups. Both ids must stay in step with the backend.
        bnm.AddNotificationHandler(SeasoneventFinishedNotificationId, this.OnSeasonEventFinished);
        bnm.AddNotificationHandler(SeasoneventFinishedNotificationIdNoReward, this.OnSeasonEventFinishedNoReward);
    }

    private void OnLevelUp(LevelUp levelUp)
    {
        // The calendar has a minimum level, so a level up can make it available and the calendar
        // is fetched again.
        GetCallendarEvent();
    }

    public Texture2D CurrencySprite { get; private set; }
    public Texture2D ButtonSprite { get; private set; }

    public VOSeasonEvent GetEvent { get; private set; }
    public VOCalendarEvent CurrentCalendar { get; private set; }

    public override int PriorityNum
    {
        get { return 4; }
    }

    /// <summary>
    /// This function handles the response of a retrieved calendar entry once it has been confirmed by the server.
    /// If this response is valid, it triggers the function which assigns the actual reward determined by the server
    /// </summary>
    /// <param name="obj">Successful response of the 'open calendar entry' request</param>
    private void OpenCalendarEntryOnComplete(VOOpenCalendarEntryResponse obj)
    {
        // The server balance replaces the local one before the reward is applied, so money rewards
        // are not counted twice.
        ServiceLocator.Instance.GetService<IBalanceProvider>().Balance = obj.Balance;
        CurrentCalendar = obj.Calendar;
        // This needs selectedCalendarEntry and calendarPopup, which are set by OpenCalendarEntry
        // before the request is sent.
        this.SetupCalendarReward(obj.Calendar);
    }

    /// <summary>
    ///     Assigns the correct reward based on the response from the server and inserts
    ///     the credited asset into the game.
    /// </summary>
    /// <param name="calendar">
    ///     The calendar event entry which references the reward to be granted
    /// </param>
    private void SetupCalendarReward(VOCalendarEvent calendar)
    {
        // Get the currently clicked calendar event entry's associated reward
        VOCalendarEntry entryWithReward = calendar.Entries.FirstOrDefault(each => each.Id == this.selectedCalendarEntry.EntryData.Id);

        // We let the UI show the reward -> because the UI knows how many entries we have in the UI
        this.calendarPopup.SetupReward(entryWithReward.Content);

        // Assign the correct reward type of the clicked calendar event entry for all instances of the game
        switch (entryWithReward.Content.Type)
        {
            // Only card rewards are added locally. Boosters and money are refreshed from their
            // managers, which take the server's count.
            case RewardType.Card:
                {
                    var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(entryWithReward.Content.Value);
                    ServiceLocator.Instance.GetService<ICardManager>().AddCard(card, 1);
                    break;
                }
            case RewardType.Booster:
                {
                    ServiceLocator.Instance.GetService<IBoosterManager>().GetBoosterCount();
                    break;
                }
            case RewardType.Money:
                {
                    ServiceLocator.Instance.GetService<IBalanceProvider>().RefreshBalance();
                    break;
                }
        }
    }

    
    /// <summary>
    ///     Tries to buy the seasonal event card with the provided ID. The cost of the card will
    ///     be multiplied by the amount of cards to buy. Only sufficient balance will allow the
    ///     player to buy the card.
    /// </summary>
    /// <param name="id">
    ///     The ID of the seasonal event card
    /// </param>
    /// <param name="amount">
    ///     The amount of cards to buy. Multiplies the price. Default: 1
    /// </param>
    public void BuyCardPart(int id, int amount = 1)
    {
        var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(id);
        // Total price is unit price times amount. For example, a price of 50 and an amount of 3
        // checks for 150. When the balance is short, the check shows its own popup and nothing is
        // sent.
        if (ServiceLocator.Instance.GetService<IBalanceProvider>().Balance.IsSufficientCheckWithPopup(
            card.Price.Currency, card.Price.Price * amount))
        {
            this.service.BuySeasonalEvent(id, amount);
        }
    }

    /// <summary>
    /// Checks if the current event can provide an event card buy
    /// </summary> 
    public bool CheckEventDecoration()
    {
        // Category bit 256 marks event cards. The loop only writes log output.
        foreach (ICard card in ServiceLocator.Instance.GetService<ICardManager>().GetShopCards().Where(card => card.in_shop && (card.category & 256) == 256))
        {
            Debug.Log("card " + card.name + "   " + card.category + "  " + card.type);
        }
        // True only when an event shop decoration or landmark exists and an event with a positive
        // EndTime is loaded.
        return ServiceLocator.Instance.GetService<ICardManager>().GetShopCards().Any(card => card.in_shop && (card.type == CardType.Decoration || card.type == CardType.Landmark) && (card.category & 256) == 256) && this.GetEvent != null && this.GetEvent.EndTime > 0;
    }

    
    /// <summary>
    /// Gets the amount of a specific event card. 
    /// </summary>
    public int GetEventCurrencyForCard(int cardId)
    {
        // Returns 0 when no event is loaded or no card matches with a positive Value.
        return this.GetEvent != null &&
               this.GetEvent.Cards.Any(card => card.Id.Equals(cardId) && card.Value > 0)
                   ? this.GetEvent.Cards.FirstOrDefault(card => card.Id.Equals(cardId) && card.Value > 0).Value
                   : 0;
    }

    public void OpenPopup()
    {
        // The flag makes the next event response show a popup once. OpenPopup(VOSeasonEvent)
        // clears it again.
        this.openPopup = true;
        this.service.GetSeasonalEvents();
    }

    protected override void DeInitializeSelf()
    {
        // The redeemReward handler stays subscribed here.
        this.service.getSeasonalEvents.OnComplete -= GetSeasonEventOnComplete;
        this.service.buySeasonalEvent.OnComplete -= this.BuyCardPartOnComplete;
        this.service.getCalendarEvents.OnComplete -= GetCalendarEventsOnComplete;
        this.service.openCalendarEntry.OnComplete -= this.OpenCalendarEntryOnComplete;
    }

    protected override void InitializeSelf()
    {
        GetCallendarEvent();
        this.service.GetSeasonalEvents();
    }

    /// <summary>
    /// Handles the response when the BuyCardPart function was successful
    /// </summary>
    private void BuyCardPartOnComplete(BuyEventCardResponse response)
    {
        // The buy response reuses the normal event handler, so the button state and the popup
        // refresh the same way a fetch would.
        ServiceLocator.Instance.GetService<IBalanceProvider>().Balance = response.Balance;

        ServiceLocator.Instance.GetService<ICardManager>().AddCardFromServer(response.Data.Card);

        // Rewards are sorted by their target before the event is handed on to the popup data.
        response.Data.Event.Rewards.Sort(new SeasonEventNotificationData.RewardTargetComparer());

        this.GetSeasonEventOnComplete(new List<VOSeasonEvent>() { response.Data.Event });
    }

    /// <summary>
    /// Returns whether the buy event part is still active.
    /// Event is active while time delta is larger than 0.
    /// </summary>
    private bool CheckBuyEventActive(VOSeasonEvent seasonEvent)
    {
        // Reads only the first buyable card, so callers must make sure the list is not empty. The
        // purchase stays open while both the total and the per-interval limits leave room and the
        // interval time has not run out.
        return seasonEvent.BuyableCards[0].BoughtAmountTotal < seasonEvent.BuyableCards[0].MaxAmountTotal &&
               seasonEvent.BuyableCards[0].BoughtAmount < seasonEvent.BuyableCards[0].MaxAmount &&
               seasonEvent.BuyableCards[0].IntervalDeltaTime > 0;
    }

    private void GetSeasonEventOnComplete(List<VOSeasonEvent> response)
    {
        // Clears the refetch guard that OnGameTick sets.
        this.buyCardEventUpdateInProgress = false;
        // An empty list means no event is running. The last known event is shown once more before
        // it is dropped.
        if (response.Count <= 0)
        {
            SeasonEventButton.Instance.Set(false);
            if (this.GetEvent != null)
            {
                OpenPopup(this.GetEvent);
            }
            this.GetEvent = null;
            return;
        }

        // A different event has different artwork, so the cached currency sprite is cleared and
        // then reloaded.
        if (this.GetEvent == null || this.GetEvent.Name != response[0].Name)
        {
            this.CurrencySprite = null;
        }

        this.GetEvent = response[0];

        OpenPopup(this.GetEvent);
    }

    private NotificationConfig OnSeasonEventFinishedNoReward(VOBackendNotification notification)
    {
        JToken seasonal_event = notification.Params.Value<JToken>("seasonal_event");

        // The notification is marked as fetched before the popup is built, so it is not delivered
        // again.
        ServiceLocator.Instance.GetService<IBackendNotificationManager>().SetNotificationFetched(notification.Id);

        return new NotificationConfig(
           typeof(StandardNotification),
               new[]
                {
                    new NotificationButton(Loca.Get("alert_button_ok"))
                },
               new StandardNotificationData { 
                   Title = Loca.Get("season_event_finished_title"),
                   Content = Loca.Get("season_event_finished").Replace("%%event%%", Loca.Get("season_" + seasonal_event.Value<string>("name") + "_title")).Replace("%%currency%%", Loca.Get("currency_" + seasonal_event.Value<string>("currency"))).Replace("%%amount%%", seasonal_event.Value<int>("progress").ToString()) + "\n" + Loca.Get("season_event_finished_no_rewards"),
                   Icon = "icon_checkmark"
               });
    }

    private NotificationConfig OnSeasonEventFinished(VOBackendNotification notification)
    {
        ServiceLocator.Instance.GetService<ICardManager>().RefreshCards();

        List<VOSeasonEventReward> rewards = new List<VOSeasonEventReward>();
        JToken rewardsJson = notification.Params.Value<JToken>("rewards");
        JToken seasonal_event = notification.Params.Value<JToken>("seasonal_event");
        // Reward types other than "card" and "booster" are still added, with default Type and
        // Value.
        var rewardChilds = rewardsJson.Value<JToken>("rewards").Children();
        foreach (JToken each in rewardChilds) {
            String type = each.Value<String>("type");
            VOSeasonEventReward reward = new VOSeasonEventReward();
            switch (type)
            {
                case "card":
                    reward.Type = RewardType.Card;
                    reward.Value = each.Value<int>("value");
                    break;
                case "booster":
                    reward.Type = RewardType.Booster;
                    reward.Value = each.Value<int>("value");
                    break;
            }
            rewards.Add(reward);
        }



        SeasonEventFinishedNotificationData data = new SeasonEventFinishedNotificationData
        {
            NotificationId = notification.Id,
            Rewards = rewards,
            EventName = seasonal_event.Value<string>("name"),
            Currency = seasonal_event.Value<string>("currency"),
            EventProgress = seasonal_event.Value<int>("progress"),
            BalanceGain = rewardsJson.Value<int>("balance_gain"), 
            BalancePremiumGain = rewardsJson.Value<int>("balance_premium_gain"),
            Title = Loca.Get("season_event_finished_title"), 
            Id = notification.Id,
            Priority = PopupPriority.PRIORITY_EXTERNAL
        };

        return new NotificationConfig(
            typeof(SeasonEventFinishedNotification),
            new[]
            {
                new NotificationButton(Loca.Get("alert_button_ok"))
            },
            data);
    }

    /// <summary>
    /// The sprite is loaded only when none is cached. The callback stores it and turns the event
    /// button on.
    /// </summary>
    private IEnumerator LoadCurrencySprite(string url)
    {
        if (this.CurrencySprite == null)
        {
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(url, this.LoadCurrencySpriteCallback);
            yield return null;
        }
    }

    private void LoadCurrencySpriteCallback(Texture2D response)
    {
        this.CurrencySprite = response;
        SeasonEventButton.Instance.Set(true);
    }

    private void LoadButtonIconCallback(Texture2D response)
    {
        this.ButtonSprite = response;
    }

    private void OnGameTick(GameTickMessage gameTickMessage)
    {
        // No refetch while one is in flight, with no buy-card event, or while the interval time is
        // still non-negative.
        if (this.buyCardEventUpdateInProgress ||
            this.GetEvent == null ||
            this.GetEvent.BuyableCards == null ||
            this.GetEvent.BuyableCards.Count <= 0 ||
            this.GetEvent.BuyableCards[0].IntervalDeltaTime >= 0)
        {
            return;
        }

        this.buyCardEventUpdateInProgress = true;
        this.service.GetSeasonalEvents();
    }

    /// <summary>
    /// Buy-card events set the button from the purchase limits. Other events load their artwork,
    /// and the button turns on once the currency sprite is in.
    /// </summary>
    private void OpenPopup(VOSeasonEvent seasonEvent)
    {
        SeasonEventNotificationData data = new SeasonEventNotificationData(seasonEvent);

        if (seasonEvent.BuyableCards != null && seasonEvent.BuyableCards.Count > 0)
        {
            SeasonEventButton.Instance.Set(this.CheckBuyEventActive(seasonEvent));
            if (!this.openPopup)
            {
                return;
            }
            this.openPopup = false;
            ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(
                new ShowPopupMessage(
                    this,
                    new NotificationConfig(
                        typeof(SeasonBuyEventPopup),
                        new[]
                        {
                            new NotificationButton(Loca.Get("alert_button_ok"))
                        },
                        data)));
        }
        else
        {
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(data.ButtonUrl, this.LoadButtonIconCallback);
            Bootstrap.Instance.StartCoroutine(LoadCurrencySprite(data.CurrencyUrl));
            if (!this.openPopup)
            {
                return;
            }
            this.openPopup = false;
            // Only types 0 and 2 have popups. Any other type shows nothing, but the openPopup
            // request is still used up.
            switch (seasonEvent.Type)
            {
                case 0:
                    ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(
                        new ShowPopupMessage(
                            this,
                            new NotificationConfig(
                                typeof(SeasonEventPopup),
                                new[]
                                {
                                    new NotificationButton(Loca.Get("alert_button_ok"))
                                },
                                data)));
                    break;
                case 2:
                    ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(
                        new ShowPopupMessage(
                            this,
                            new NotificationConfig(
                                typeof(SeasonEventPopup2),
                                new[]
                                {
                                    new NotificationButton(Loca.Get("alert_button_ok"))
                                },
                                data)));
                    break;
            }
        }
    }

    /// <summary>
    ///     Redeems rewards from Backend
    /// </summary>
    /// <param name="reward">
    ///     reward data. Its target is subtracted from the progress of the current event and sent to the Backend as value
    /// </param>
    public void RedeemReward(VOSeasonEventReward reward)
    {
        // Update actual progress
        this.GetEvent.Progress -= reward.Target;

        //Redeems actual reward with reward target as backend value
        this.service.RedeemReward(this.GetEvent.Id, reward.Target);
    }

    /// <summary>
    ///     Granting Reward after Backend sends positive response
    /// </summary>
    /// <param name="response">
    ///     response data of backend with reward
    /// </param>
    private void RedeemRewardOnOnComplete(JToken response)
    {
        // Rewards are granted only when the response reports success as "1".
        if (response["success"].ToString().Equals("1")) {
            ServiceLocator.Instance.GetService<IRewardManager>().GrantRewardsFromJson(response["reward"]);
        }
    }

    /// <summary>
    /// retrieves all available calendar events
    /// </summary>
    public void GetCallendarEvent()
    {
        this.service.GetCalendarEvents();
    }

    /// <summary>
    /// Handles the response of the 'get all calendar events' response.
    /// If the response is valid, it updates the standard player-view and starts to preload files
    /// </summary>
    /// <param name="voCallendarEvents">List containing all calendar events</param>
    private void GetCalendarEventsOnComplete(List<VOCalendarEvent> voCallendarEvents)
    {
        // The calendar button is shown only when an event exists, the backend sets
        // calendar_min_level, and the player's level reaches it. Only the first calendar is used.
        if (voCallendarEvents.Count > 0 && GalsaNia.Quatatia.Services.Const.Has("calendar_min_level") && GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.User.IUserManager>().Level.Level >= GalsaNia.Quatatia.Services.Const.Get("calendar_min_level")) {
            this.CurrentCalendar = voCallendarEvents[0];
            SeasonEventButton.Instance.SetCalendar(true);
            
            // Preloads the day images 1.png up to Count, so with 24 entries it requests 1.png
            // through 24.png. No callback is passed, so the loads only fill the cache.
            for (int i = 0; i < this.CurrentCalendar.Entries.Count; i++) {
                ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + this.CurrentCalendar.Skin + "/" + (i + 1) + ".png", null);
            }

            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + this.CurrentCalendar.Skin + "/background.png", null);
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + this.CurrentCalendar.Skin + "/upper.png", null);
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + this.CurrentCalendar.Skin + "/lowerleft.png", null);
            ServiceLocator.Instance.GetService<ImageLoader>().LoadImage(Bootstrap.CDNUrl + "images/calendar/" + this.CurrentCalendar.Skin + "/lowerright.png", null);
        }
        else
        {
            SeasonEventButton.Instance.SetCalendar(false);
        }
    }

    public void OpenCalendarEntry(CalendarEventEntry entry, bool forPremium, CalendarEventPopup popup)
    {
        this.selectedCalendarEntry = entry;
        this.calendarPopup = popup;
        this.service.OpenCalendarEntry(entry.EntryData.Id,forPremium);
    }

    public string GetCurrentCalendarDay()
    {
        if (this.CurrentCalendar != null)
        {
            // The day shown is the first entry still in Default state. When there is none, it is
            // the last opened entry.
            VOCalendarEntry entry = this.CurrentCalendar.Entries.FirstOrDefault(each => each.CurrentState == VOCalendarEntry.State.Default);
            if (entry == null) { entry = this.CurrentCalendar.Entries.LastOrDefault(each => each.CurrentOpenState == VOCalendarEntry.OpenState.Open); }
            if (entry != null)
            {
                // Shows the first word of the localized entry text when it exists, and otherwise
                // the raw entry name.
                return Loca.Has("calendar_event_entry_" + CurrentCalendar.Name + "_" + entry.Name) ? Loca.Get("calendar_event_entry_" + CurrentCalendar.Name + "_" + entry.Name).Split(' ')[0] : entry.Name;
            }
            return string.Empty;
            
        }
        return string.Empty;
    }

    
}
