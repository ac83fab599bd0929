/*
 * Exercises redeeming and completing card parts for the cow part card and the cow card, either
 * directly through the card part manager or through a parts overview built in code. Each test
 * starts the shop game, subscribes to popup, payment and card messages, triggers the action,
 * clicks the confirmation and runs the loop until the outcome arrives. Final counts are checked
 * twice, before and after ShopJobTests.Reload, so they must hold in the client's state and in what
 * is loaded back from the server. The confirmation variable is overwritten by each new popup, so
 * after a click it holds whichever popup followed.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Card parts, as the parts overview redeems and completes them through the card part manager.</summary>
  public class CardPartJobTests {
    /// <summary>
    /// Ids of the part card and of the full card that a complete set of parts is redeemed for.
    /// </summary>
    const int CowPart = 109, Cow = 105;

    static string Parts(string data, int count) {
      // Parses the whole seed data as JSON and overwrites the part card's count; First throws if
      // the cards array has no entry with id 109.
      var d = JObject.Parse(data);
      d["cards"].First(c => (int)c["id"] == CowPart)["count"] = count;
      return d.ToString();
    }

    [Fact]
    public void RedeemingAllPartsOfACardGivesTheCard() {
      // The seed holds 2 cow parts; 3 is a full set, the same count the completion test reaches by
      // buying the one missing part.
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
        // Checked twice, on the client right after the redeem and again after reloading from the
        // server: parts drop to 0 and cows rise from 1 to 2 both times.
        for (int i = 0; i < 2; i++) {
          Assert.Equal(0, cards.GetCard(CowPart).Count);
          Assert.Equal(2, cards.GetCard(Cow).Count);
          ShopJobTests.Reload(game);
        }
      }
    }

    /// <summary>The parts overview as the scene holds it, its list made of part items, opened.</summary>
    static PartsOverviewViewModel OpenOverview() {
      var overview = Scene.Build<PartsOverviewViewModel>();
      var list = overview.SwipeListConfig = Scene.Build<SwipeListConfig>(overview.transform);
      list.ContentWrapper = BoosterWindowJobTests.Part<UpdatableWrapContent>(list);
      var prefabs = new GameObject("prefabs");
      // The prefab parent is inactive, so the template item itself stays inactive and is not shown
      // as a list entry.
      prefabs.SetActive(false);
      var item = Scene.Build<CardPartDetailViewModel>(prefabs.transform);
      item.ProgressBar = Scene.Build<ProgressBar>(item.transform);
      item.CardImage = Scene.Build<CardImage>(item.transform);
      list.ItemPrefab = item.gameObject;
      // Loaded with the scene (its list starts on the first frame) and hidden until the player opens it.
      overview.Show();
      PlayerLoop.Frame(1f);
      overview.Hide();
      overview.Show();
      return overview;
    }

    [Fact]
    public void MissingPartsAreCompletedInThePartsOverviewForTheShownPremiumAndTheCardRedeemed() {
      using (var game = ShopJobTests.Started()) {
        var cards = game.Service<ICardManager>();
        var wallet = game.Service<IBalanceProvider>();
        ShowPopupMessage confirmation = null;
        var completed = false;
        ICard redeemed = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<CompleteCardPartsResponse>>(m => completed = true);
        game.Bus.Subscribe<CardRedeemedMessage>(m => redeemed = m.Card);
        var overview = OpenOverview();
        CardPartDetailViewModel cow = null;
        // Waits until some list item has been bound to a card; items that have no card yet are
        // skipped.
        Assert.True(game.RunUntil(() => (cow = overview.GetComponentsInChildren<CardPartDetailViewModel>().FirstOrDefault(each => each.Card != null)) != null));

        // Selecting the cow item makes it the overview's selected card; with 2 of 3 parts only
        // Complete is enabled.
        cow.Selected();
        Assert.Equal(CowPart, overview.SelectedCard.Id);
        Assert.True(overview.CompleteButton.interactable);
        Assert.False(overview.RedeemButton.interactable);
        overview.CompleteCard();
        // Read from the confirmation's data before clicking, to compare it with what was actually
        // charged.
        var price = ((StandardNotificationData)confirmation.Data).Price;
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => completed));
        // One missing part: its normalized price 20 over the benefit factor 1, in premium.
        Assert.Equal(Currency.Premium, price.Currency);
        Assert.Equal(20, price.Price);
        // Completing only adds the missing part: the part count becomes 3 while the cow card stays
        // at 1, and the buttons swap so that only Redeem is enabled.
        Assert.Equal(3, cards.GetCard(CowPart).Count);
        Assert.Equal(1, cards.GetCard(Cow).Count);
        Assert.True(overview.RedeemButton.interactable);
        Assert.False(overview.CompleteButton.interactable);
        // confirmation now holds the redeem popup, because the subscription overwrites it with
        // every popup shown.
        overview.RedeemCard();
        Popup.Click(confirmation);
        Assert.True(game.RunUntil(() => redeemed != null));
        for (int i = 0; i < 2; i++) {
          Assert.Equal(0, cards.GetCard(CowPart).Count);
          Assert.Equal(2, cards.GetCard(Cow).Count);
          // 100 premium less the 20 paid stays 80 after reload, so redeeming charged no premium.
          Assert.Equal(100 - 20, wallet.Balance.GetBalance(Currency.Premium));
          ShopJobTests.Reload(game);
        }
      }
    }

    [Fact]
    public void TooLittlePremiumCompletesNothing() {
      // Premium is cut to 5, below the 20 that the missing part costs.
      using (var game = ShopJobTests.Started(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 5"))) {
        var cards = game.Service<ICardManager>();
        ShowPopupMessage confirmation = null;
        var failed = 0;
        var partsFailed = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentFailMessage<CompleteCardPartsResponse>>(m => failed++);
        game.Bus.Subscribe<CardPartPurchaseFailedMessage>(m => partsFailed = true);

        // Called on the manager with the card itself; no overview is involved.
        game.Service<ICardPartManager>().CompleteCard(cards.GetCard(CowPart));
        Popup.Click(confirmation);

        // Counting the fail messages proves the failure is reported exactly once, and the card
        // part fail message is sent as well.
        Assert.Equal(1, failed);
        Assert.True(partsFailed);
        // After the failure, confirmation holds the error popup that followed the confirmation,
        // with the premium balance error title.
        Assert.Equal("purchase_error_balance_premium_title", ((StandardNotificationData)confirmation.Data).Title);
        // Checked only after reload, so the values come from the server: still 2 parts, 1 cow and
        // 5 premium.
        ShopJobTests.Reload(game);
        Assert.Equal(2, cards.GetCard(CowPart).Count);
        Assert.Equal(1, cards.GetCard(Cow).Count);
        Assert.Equal(5, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
      }
    }
  }
}
