/*
 * Drives BoosterWindow built in code: Part adds each field's component on its own child object,
 * and Open wires the fields while the window is inactive, then waits until the selection panel
 * shows. The tests buy a silver pack from the window's button, click "buy another try" twice with
 * the first still open, and try to buy with too little premium. ServerSilverPacks reads the silver
 * count back from the server to check what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Messages;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Booster.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Booster packs bought from the booster window's selection buttons.</summary>
  public class BoosterWindowJobTests {
    /// <summary>A part of a window as the scene holds it: a child object with the component.</summary>
    internal static T Part<T>(Component window) where T : Component {
      // Each part gets a child object named after its component type.
      var part = new GameObject(typeof(T).Name).AddComponent<T>();
      part.transform.SetParent(window.transform);
      return part;
    }

    /// <summary>The booster window with its parts, opened; it asks for the player's packs.</summary>
    static BoosterWindow Open(GameRun game) {
      var go = new GameObject("BoosterWindow");
      // Inactive until every field is set, so the window's start-up code finds them filled.
      go.SetActive(false);
      var window = go.AddComponent<BoosterWindow>();
      window.WindowTitle = Part<Text>(window);
      window.BoosterSelection = Part<RectTransform>(window);
      window.BoosterGame = Part<RectTransform>(window);
      window.BronzeLabel = Part<Text>(window);
      window.SilverLabel = Part<Text>(window);
      window.GoldLabel = Part<Text>(window);
      window.CardList = Part<ListConfig>(window);
      window.Cards = Part<ListConfig>(window);
      window.BuyAnotherTry = Part<Button>(window);
      // Gives the another-try button a Text child.
      Part<Text>(window.BuyAnotherTry);
      go.SetActive(true);
      // On activation the window asks for the player's packs; the selection panel turns active
      // once they arrive.
      Assert.True(game.RunUntil(() => window.BoosterSelection.gameObject.activeSelf));
      return window;
    }

    /// <summary>
    /// Subscribes before asking, so the answer is caught; Single needs exactly one silver entry in
    /// it.
    /// </summary>
    static int ServerSilverPacks(GameRun game) {
      BoostersReceivedMessage offer = null;
      game.Bus.Subscribe<BoostersReceivedMessage>(m => offer = m);
      game.Service<IBoosterManager>().CheckForOpenBooster();
      Assert.True(game.RunUntil(() => offer != null));
      return offer.Boosters.Single(b => b.Quality == BoosterQuality.Silver).Count;
    }

    [Fact]
    public void ASilverPackIsBoughtFromTheWindow() {
      using (var game = ShopJobTests.Started()) {
        var window = Open(game);
        ShowPopupMessage confirmation = null;
        var bought = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<BuyBoosterResponse>>(m => bought = true);

        window.SilverClicked();
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => bought));
        // The confirmation showed the silver price of 5 premium.
        Assert.Equal(5, ((StandardNotificationData)confirmation.Data).Price.Price);
        Assert.Equal(100 - 5, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        // With one silver pack held, the label shows the localized open text with count 1.
        Assert.Equal(game.Service<ILocalization>().GetString("booster_button_open", "count", "1"), window.SilverLabel.text);
        Assert.Equal(1, ServerSilverPacks(game));
      }
    }

    [Fact]
    public void ASecondTryClickWhileTheFirstIsPendingChargesOnce() {
      using (var game = ShopJobTests.Started()) {
        var window = Open(game);
        // Both lists of the window get item prefabs before a pack is opened.
        window.CardList.ItemPrefab = Scene.Build<BoosterListEntryViewModel>().gameObject;
        var tile = Scene.Build<BoosterCardViewModel>();
        tile.Rarity = null; // a pack's tile shows no rarity while its card is hidden
        window.Cards.ItemPrefab = tile.gameObject;
        var boosters = game.Service<IBoosterManager>();
        IBoosterGameData open = null;
        var confirmations = new List<ShowPopupMessage>();
        var revealed = 0;
        var bought = 0;
        game.Bus.Subscribe<BoosterOpenedMessage>(m => open = m.BoosterGameData);
        game.Bus.Subscribe<PaymentSuccessMessage<BuyAnotherTryResponse>>(m => bought++);
        game.Bus.Subscribe<CardRevealedMessage>(m => revealed++);
        // Only confirmations raised by a BuyAnotherTryRequest are kept.
        game.Bus.Subscribe<ShowPopupMessage>(m => { if (m.Sender is BuyAnotherTryRequest) confirmations.Add(m); });
        window.BronzeClicked();
        Assert.True(game.RunUntil(() => open != null));
        for (int slot = 1; slot <= 4; slot++) boosters.RevealCard(slot);
        Assert.True(game.RunUntil(() => revealed == 4));

        // The second click comes while the first purchase is still waiting for its confirmation.
        window.BuyTry();
        window.BuyTry();
        // Iterates a copy, since a click may add to the list during the loop.
        foreach (var confirmation in confirmations.ToList()) Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => bought > 0));
        // Runs one more second so that a second success would show up.
        game.RunUntil(() => bought > 1, 1);
        Assert.Single(confirmations);
        Assert.Equal(1, bought);
        // Only one try was charged: 2 of the 100 premium.
        Assert.Equal(100 - 2, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
      }
    }

    [Fact]
    public void TooLittlePremiumBuysNoPack() {
      // 4 premium is below the silver price of 5.
      using (var game = ShopJobTests.Started(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 4"))) {
        var window = Open(game);
        ShowPopupMessage popup = null;
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
        game.Bus.Subscribe<PaymentFailMessage<BuyBoosterResponse>>(m => failed = true);

        window.SilverClicked();
        // Clicking the confirmation fails the purchase at once, and the error popup then replaces
        // it in popup.
        Popup.Click(popup);

        Assert.True(failed);
        Assert.Equal("purchase_error_balance_premium_title", ((StandardNotificationData)popup.Data).Title);
        Assert.Equal(4, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        // The server holds no silver pack after the refusal.
        Assert.Equal(0, ServerSilverPacks(game));
      }
    }
  }
}
