/*
 * Trade tests on the default game data, which holds one friend's offer of a cow part for the
 * player's flower bed. OpenOffers loads the offers and the insert price that AcceptOffer needs; an
 * acceptance opens a popup whose first button confirms it. The tests check card counts, the coin
 * balance and whether the offer remains, and the last one starts the game with an added trade
 * notification and checks the popup it produces.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class TradeJobTests {
    /// <summary>
    /// Opens the trade window's offers overview: the offers and the insert price.
    /// </summary>
    private static InsertPriceReceivedMessage OpenOffers(GameRun game) {
      var trade = game.Service<ITradeManager<ICard>>();
      InsertPriceReceivedMessage insert = null;
      // Subscribed before both requests, so a price that arrives quickly is still caught.
      game.Bus.Subscribe<InsertPriceReceivedMessage>(m => insert = m);
      trade.RefreshOffers(new List<int>(), new List<int>(), false, false);
      trade.GetInsertPrice();
      // Waits for both answers; the returned message carries the price and identifier that
      // AcceptOffer takes.
      Assert.True(game.RunUntil(() => trade.Offers != null && insert != null));
      return insert;
    }

    [Fact]
    public void AcceptingAFriendsCardPartOfferSwapsTheCardsForTheInsertPrice() {
      using (var game = GameRun.Started(new GameRun())) {
        var trade = game.Service<ITradeManager<ICard>>();
        var cards = game.Service<ICardManager>();
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var insert = OpenOffers(game);
        var offer = trade.Offers.Single();
        Assert.Equal("cow_part", offer.Offer.name);
        Assert.Equal("flower_bed", offer.Request.name);

        trade.AcceptOffer(offer, insert.Price, insert.Identifier);
        // popups.Single() also asserts that accepting opened exactly one popup; button 0 confirms
        // it.
        Popup.Click(popups.Single(), 0);

        // The player ends with 3 of card 109 and 1 of card 103, and 10 coins are gone.
        Assert.True(game.RunUntil(() => cards.GetCard(109).Count == 3));
        Assert.Equal(1, cards.GetCard(103).Count);
        Assert.Equal(5000 - 10, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        // A fresh refresh returns no offers, so the accepted one is gone.
        trade.RefreshOffers(new List<int>(), new List<int>(), false, false);
        Assert.True(game.RunUntil(() => !trade.Offers.Any()));
      }
    }

    [Fact]
    public void AnOfferForACardThePlayerDoesntHoldIsRefusedAndCostsNothing() {
      using (var game = GameRun.Started(new GameRun(data => {
        var json = JObject.Parse(data);
        // Sets the player's count of card 103, the card the offer asks for, to 0.
        json["cards"].Single(each => (int)each["id"] == 103)["count"] = 0;
        return json.ToString();
      }))) {
        var trade = game.Service<ITradeManager<ICard>>();
        var popups = new List<ShowPopupMessage>();
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<PaymentFailMessage<AcceptTradeOfferResponse>>(m => failed = true);
        var insert = OpenOffers(game);

        trade.AcceptOffer(trade.Offers.Single(), insert.Price, insert.Identifier);
        Popup.Click(popups.Single(), 0);

        // The refusal comes as a payment failure, and card 109 stays at 2.
        Assert.True(game.RunUntil(() => failed));
        Assert.Equal(2, game.Service<ICardManager>().GetCard(109).Count);
        // The balance is fetched again; RunUntil must time out after 3 without it moving from
        // 5000.
        game.Service<IBalanceProvider>().RefreshBalance();
        Assert.False(game.RunUntil(() => game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default) != 5000, 3));
        trade.RefreshOffers(new List<int>(), new List<int>(), false, false);
        // Runs the loop for the full limit of 2, since no condition marks the refresh as done; the
        // offer is still there.
        game.RunUntil(() => false, 2);
        Assert.Single(trade.Offers);
      }
    }

    [Fact]
    public void ATradeWithAFriendShowsTheLostCardAsTradedAndTheGainedCardAsGained() {
      // A friend took the player's pig part (121) for a cow part (109).
      using (var game = new GameRun(data => {
        var json = JObject.Parse(data);
        ((JArray)json["notifications"]).Add(JObject.Parse("{\"Id\": 3, \"Type\": 110, \"Params\": {\"friend\": {\"username\": \"Ben\"}, \"lost_card\": 121, \"gained_card\": 109}}"));
        return json.ToString();
      })) {
        TradeBackendNotificationData<ICard> traded = null;
        game.Start();
        // Keeps the last popup whose data is a trade notification; popups of other kinds leave
        // traded unchanged.
        game.Bus.Subscribe<ShowPopupMessage>(m => traded = m.Data as TradeBackendNotificationData<ICard> ?? traded);

        Assert.True(game.RunUntil(() => traded != null));
        var loca = game.Service<ILocalization>();
        Assert.Equal("pig_part", traded.Offer.name);
        // The lost card is on the left with the traded subtitle and the gained card on the right,
        // both compared with the localized strings.
        Assert.Equal(loca.GetString("trade_traded_card"), traded.LeftSubTitle);
        Assert.Equal("cow_part", traded.Request.name);
        Assert.Equal(loca.GetString("trade_gained_card"), traded.RightSubTitle);
      }
    }
  }
}
