/*
 * Drives IBoosterManager directly in a running shop game. The tests open a bronze pack, reveal
 * four slots and redeem it; buy a silver pack through the payment manager; and buy another try for
 * a fifth reveal. Each test gathers bus messages into locals, waits with RunUntil and then checks
 * the pack data, the premium balance and the state reloaded from the server.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Booster packs, as the booster window drives them through the booster manager.</summary>
  public class BoosterJobTests {
    [Fact]
    public void OpeningABoosterRevealsFourCardsAndCollectsThem() {
      using (var game = ShopJobTests.Started()) {
        var boosters = game.Service<IBoosterManager>();
        var cards = game.Service<ICardManager>();
        IBoosterGameData open = null;
        var revealed = new List<VOBoosterCard>();
        List<ICard> collected = null;
        // Starts at -1 so that a count of 0 can be told apart from no message at all.
        var count = -1;
        game.Bus.Subscribe<BoosterOpenedMessage>(m => open = m.BoosterGameData);
        game.Bus.Subscribe<CardRevealedMessage>(m => revealed.Add(m.Card));
        game.Bus.Subscribe<BoosterClosedMessage>(m => collected = m.Cards);
        game.Bus.Subscribe<BoosterCountChangedMessage>(m => count = m.NewCount);

        // OpenBooster takes the quality as an int.
        boosters.OpenBooster((int)BoosterQuality.Bronze);
        Assert.True(game.RunUntil(() => open != null));
        // The opened pack shows 8 cards, of which 4 may be revealed.
        Assert.Equal(8, open.Cards.Count);
        Assert.Equal(4, open.RevealsLeft);
        // Slots are numbered from 1.
        for (int slot = 1; slot <= 4; slot++) boosters.RevealCard(slot);
        Assert.True(game.RunUntil(() => revealed.Count == 4));
        Assert.Equal(0, open.RevealsLeft);
        // Four reveals out of 8 cards leave 4 hidden.
        Assert.Equal(4, open.CardsLeft);
        boosters.RedeemCards(open.BoosterId);

        // Waits for both the close message and a booster count of 0.
        Assert.True(game.RunUntil(() => collected != null && count == 0));
        Assert.Equal(revealed.Select(c => c.Id), collected.Select(c => c.Id));
        // Counts are read from the client before the reload; ToDictionary needs the collected ids
        // to be distinct. After Reload each collected card must count one more, which shows that
        // the server added them.
        var before = collected.ToDictionary(c => c.Id, c => cards.GetCard(c.Id).Count);
        ShopJobTests.Reload(game);
        Assert.All(collected, c => Assert.Equal(before[c.Id] + 1, cards.GetCard(c.Id).Count));
      }
    }

    [Fact]
    public void BuyingAPackTakesItsPriceAndAddsThePack() {
      using (var game = ShopJobTests.Started()) {
        var boosters = game.Service<IBoosterManager>();
        var wallet = game.Service<IBalanceProvider>();
        BoostersReceivedMessage offer = null;
        ShowPopupMessage confirmation = null;
        var count = -1;
        game.Bus.Subscribe<BoostersReceivedMessage>(m => offer = m);
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<BoosterCountChangedMessage>(m => count = m.NewCount);
        // The answer lists the prices of each quality and the packs the player holds.
        boosters.CheckForOpenBooster();
        Assert.True(game.RunUntil(() => offer != null));

        var silver = offer.Prices.Single(p => p.Quality == BoosterQuality.Silver);
        game.Service<IPaymentManager>().ExecuteRequest(new BuyBoosterRequest(silver, game.Service<BoosterPaymentService>(), string.Empty));
        Popup.Click(confirmation);

        // Waits for the booster count message to report 2.
        Assert.True(game.RunUntil(() => count == 2));
        // The silver pack costs 5 of the 100 premium.
        Assert.Equal(100 - 5, wallet.Balance.GetBalance(Currency.Premium));
        offer = null;
        boosters.CheckForOpenBooster();
        Assert.True(game.RunUntil(() => offer != null));
        // Asking the server again shows one silver pack held.
        Assert.Equal(1, offer.Boosters.Single(b => b.Quality == BoosterQuality.Silver).Count);
      }
    }

    [Fact]
    public void AnotherTryBoughtWithPremiumRevealsOneMoreCard() {
      using (var game = ShopJobTests.Started()) {
        var boosters = game.Service<IBoosterManager>();
        var wallet = game.Service<IBalanceProvider>();
        IBoosterGameData open = null;
        ShowPopupMessage confirmation = null;
        var revealed = new List<int>();
        game.Bus.Subscribe<BoosterOpenedMessage>(m => open = m.BoosterGameData);
        game.Bus.Subscribe<CardRevealedMessage>(m => revealed.Add(m.SlotId));
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        boosters.OpenBooster((int)BoosterQuality.Bronze);
        Assert.True(game.RunUntil(() => open != null));
        for (int slot = 1; slot <= 4; slot++) boosters.RevealCard(slot);
        Assert.True(game.RunUntil(() => revealed.Count == 4));

        // Buys a reveal of slot 7 at the pack's reveal price once the four free reveals are used
        // up.
        game.Service<IPaymentManager>().ExecuteRequest(new BuyAnotherTryRequest(open.BoosterId, open.RevealPrice, 7, game.Service<BoosterPaymentService>()));
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => revealed.Count == 5));
        Assert.Equal(7, revealed.Last());
        // Five reveals out of 8 cards leave 3 hidden.
        Assert.Equal(3, open.CardsLeft);
        // The extra try costs 2 premium.
        Assert.Equal(100 - 2, wallet.Balance.GetBalance(Currency.Premium));
      }
    }
  }
}
