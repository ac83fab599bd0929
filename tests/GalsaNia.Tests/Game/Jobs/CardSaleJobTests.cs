using System.Linq;
using System.Text.RegularExpressions;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class CardSaleJobTests {
    // Wheat seed cards (107): 5 held, price 10 a stack, here of 5 cards.
    static GameRun Started() {
      var game = GameRun.Started(new GameRun(data => Regex.Replace(data, "(\"id\": 107,[^}]*\"stack_size\": )99", "${1}5")));
      return game;
    }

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

        // The popup shows SellPrice x amount / stack size: 5 x 5 / 5.
        cards.SellCard(card, 5);

        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Default) != 5000));
        Assert.Equal(5005, balance.Balance.GetBalance(Currency.Default));
        Assert.Equal(0, cards.GetCard(107).Count);
        Assert.Equal(0, ServerCount(game, 107));
      }
    }

    [Fact]
    public void MoreCardsThanHeldAreNotSold() {
      using (var game = Started()) {
        var cards = game.Service<ICardManager>();
        var balance = game.Service<IBalanceProvider>();

        cards.SellCard(cards.GetCard(107), 6);

        game.RunUntil(() => false, 1);
        Assert.Equal(5000, balance.Balance.GetBalance(Currency.Default));
        Assert.Equal(5, cards.GetCard(107).Count);
        Assert.Equal(5, ServerCount(game, 107));
      }
    }
  }
}
