/*
 * Exercises selling wheat seed cards (107) through the card manager, together with the price the
 * sell popup shows. The popup's price is recomputed here as SellPrice times amount divided by
 * stack size. A sale is checked against the default balance, the client's card count and the count
 * the server reports through ServerCount. One test runs under a German culture to show that comma
 * decimals do not change the price.
 */
using System.Globalization;
using System.Linq;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class CardSaleJobTests {
    // Wheat seed cards (107): 5 held, price 10 a stack of 5 cards.
    static GameRun Started() {
      return GameRun.Started(new GameRun());
    }

    /// <summary>
    /// Fetches all cards from the server, waits for the callback and returns the given card's
    /// count; Single throws if the card is missing.
    /// </summary>
    internal static int ServerCount(GameRun game, int card) {
      GetAllCardsResponse answer = null;
      game.Service<CardService>().getAllCards.Call(each => answer = each, null);
      Assert.True(game.RunUntil(() => answer != null));
      return answer.Cards.Single(each => each.Id == card).Count;
    }

    [Fact]
    public void SoldCardsPayTheSellPopupsPrice() {
      using (var game = Started()) {
        var cards = game.Service<ICardManager>();
        var balance = game.Service<IBalanceProvider>();
        var card = cards.GetCard(107);

        // The popup shows SellPrice x amount / stack size: 5 x 2 / 5.
        Assert.Equal(2, card.Price.SellPrice * 2 / card.stack_size);
        cards.SellCard(card, 2);

        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Default) != 5000));
        // 5000 plus the 2 shown; the held count drops from 5 to 3 on the client and on the server.
        Assert.Equal(5002, balance.Balance.GetBalance(Currency.Default));
        Assert.Equal(3, cards.GetCard(107).Count);
        Assert.Equal(3, ServerCount(game, 107));
      }
    }

    [Fact]
    public void TheSellPopupsPriceIsTheSameOnADeviceWithCommaDecimals() {
      // Saved so that finally can restore it even if an assert throws, leaving other tests on the
      // process's culture.
      var culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try {
        using (var game = Started()) {
          var card = game.Service<ICardManager>().GetCard(107);

          // sell_price_factor comes as the text "0.5": 5 x 2 / 5, as above.
          Assert.Equal(2, card.Price.SellPrice * 2 / card.stack_size);
        }
      } finally {
        CultureInfo.CurrentCulture = culture;
      }
    }

    [Fact]
    public void MoreCardsThanHeldAreNotSold() {
      using (var game = Started()) {
        var cards = game.Service<ICardManager>();
        var balance = game.Service<IBalanceProvider>();

        // Six is one more than the 5 held.
        cards.SellCard(cards.GetCard(107), 6);

        // A full second runs with a condition that never holds, giving any sale time to arrive
        // before the check that none did.
        game.RunUntil(() => false, 1);
        Assert.Equal(5000, balance.Balance.GetBalance(Currency.Default));
        Assert.Equal(5, cards.GetCard(107).Count);
        Assert.Equal(5, ServerCount(game, 107));
      }
    }
  }
}
