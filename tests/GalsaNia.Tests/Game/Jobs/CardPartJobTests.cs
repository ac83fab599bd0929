using System.Linq;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Card parts, as the parts overview redeems and completes them through the card part manager.</summary>
  public class CardPartJobTests {
    const int CowPart = 109, Cow = 105;

    static string Parts(string data, int count) {
      var d = JObject.Parse(data);
      d["cards"].First(c => (int)c["id"] == CowPart)["count"] = count;
      return d.ToString();
    }

    [Fact]
    public void RedeemingAllPartsOfACardGivesTheCard() {
      using (var game = ShopJobTests.Started(data => Parts(data, 3))) {
        var cards = game.Service<ICardManager>();
        ShowPopupMessage confirmation = null;
        ICard redeemed = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<CardRedeemedMessage>(m => redeemed = m.Card);

        game.Service<ICardPartManager>().RedeemCard(CowPart);
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => redeemed != null));
        Assert.Equal(CowPart, redeemed.Id);
        for (int i = 0; i < 2; i++) {
          Assert.Equal(0, cards.GetCard(CowPart).Count);
          Assert.Equal(2, cards.GetCard(Cow).Count);
          ShopJobTests.Reload(game);
        }
      }
    }

    [Fact]
    public void MissingPartsAreCompletedWithPremiumAndTheCardRedeemed() {
      using (var game = ShopJobTests.Started()) {
        var cards = game.Service<ICardManager>();
        var wallet = game.Service<IBalanceProvider>();
        ShowPopupMessage confirmation = null;
        var completed = false;
        ICard redeemed = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<CompleteCardPartsResponse>>(m => completed = true);
        game.Bus.Subscribe<CardRedeemedMessage>(m => redeemed = m.Card);

        game.Service<ICardPartManager>().CompleteCard(cards.GetCard(CowPart));
        var price = ((StandardNotificationData)confirmation.Data).Price;
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => completed));
        Assert.Equal(Currency.Premium, price.Currency);
        Assert.Equal(3, cards.GetCard(CowPart).Count);
        Assert.Equal(1, cards.GetCard(Cow).Count);
        game.Service<ICardPartManager>().RedeemCard(CowPart);
        Popup.Click(confirmation);
        Assert.True(game.RunUntil(() => redeemed != null));
        for (int i = 0; i < 2; i++) {
          Assert.Equal(0, cards.GetCard(CowPart).Count);
          Assert.Equal(2, cards.GetCard(Cow).Count);
          Assert.Equal(100 - price.Price, wallet.Balance.GetBalance(Currency.Premium));
          ShopJobTests.Reload(game);
        }
      }
    }

    [Fact]
    public void TooLittlePremiumCompletesNothing() {
      using (var game = ShopJobTests.Started(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 5"))) {
        var cards = game.Service<ICardManager>();
        ShowPopupMessage confirmation = null;
        var failed = 0;
        var partsFailed = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentFailMessage<CompleteCardPartsResponse>>(m => failed++);
        game.Bus.Subscribe<CardPartPurchaseFailedMessage>(m => partsFailed = true);

        game.Service<ICardPartManager>().CompleteCard(cards.GetCard(CowPart));
        Popup.Click(confirmation);

        Assert.Equal(1, failed);
        Assert.True(partsFailed);
        Assert.Equal("purchase_error_balance_premium_title", ((StandardNotificationData)confirmation.Data).Title);
        ShopJobTests.Reload(game);
        Assert.Equal(2, cards.GetCard(CowPart).Count);
        Assert.Equal(1, cards.GetCard(Cow).Count);
        Assert.Equal(5, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
      }
    }
  }
}
