/*
 * Tests of the card shop that start a game run from seed data, which is optionally rewritten as
 * text first. They send buy and unlock requests through the payment manager the way the shop
 * window does. Each test subscribes to the bus messages it counts before it acts, then runs the
 * game until they arrive. Counts and balances are checked twice: once as the client holds them
 * after the payment, and again after Reload has fetched the server's view. The last test builds a
 * card tile with the Scene helper instead of going through the payment flow.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>The card shop and its payments, as the shop window starts them.</summary>
  public class ShopJobTests {
    /// <summary>
    /// Card ids from the seed data. The assertions below show that a kiosk costs 400 coins, a
    /// statue 10 premium, and a pig 350 coins once it is unlocked.
    /// </summary>
    const int Kiosk = 102;
    const int Statue = 114;
    const int Pig = 113;

    /// <summary>
    /// changeData receives the seed data as text and returns the text to start from; null keeps the
    /// data as it is.
    /// </summary>
    internal static GameRun Started(System.Func<string, string> changeData = null) {
      var game = GameRun.Started(new GameRun(changeData));
      return game;
    }

    /// <summary>The shop window's buy button: a BuyCardRequest run by the payment manager.</summary>
    static void Buy(GameRun game, ICard card, int amount) {
      game.Service<IPaymentManager>().ExecuteRequest(new BuyCardRequest(card, amount, game.Service<CardPaymentService>()));
    }

    /// <summary>Asks the server again for the cards and the balance, as the game does on a refresh.</summary>
    internal static void Reload(GameRun game) {
      // The flags are local, so each call waits only for the messages caused by its own refresh.
      var received = false;
      var balance = false;
      game.Bus.Subscribe<UserCardsReceivedMessage>(m => received = true);
      game.Bus.Subscribe<BalanceChanged>(m => balance = true);
      game.Service<ICardManager>().RefreshCards();
      game.Service<IBalanceProvider>().RefreshBalance();
      // Both messages must arrive before the call returns, so that cards and balance read
      // afterwards come from the server's answers.
      Assert.True(game.RunUntil(() => received && balance));
    }

    [Fact]
    public void BuyingCardsWithCoinsAndPremiumAddsThemAndTakesTheirPrices() {
      using (var game = Started()) {
        var cards = game.Service<ICardManager>();
        var wallet = game.Service<IBalanceProvider>();
        var bought = 0;
        game.Bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(m => bought++);

        Buy(game, cards.GetCard(Kiosk), 2);
        Buy(game, cards.GetCard(Statue), 1);

        // The two purchases run at the same time; the test waits until both report success.
        Assert.True(game.RunUntil(() => bought == 2));
        // The first pass checks the client's own state after paying and the second checks the
        // state reloaded from the server: 5000 - 2 * 400 = 4200 coins and 100 - 10 = 90 premium in
        // both.
        for (int i = 0; i < 2; i++) {
          Assert.Equal(2, cards.GetCard(Kiosk).Count);
          Assert.Equal(1, cards.GetCard(Statue).Count);
          Assert.Equal(5000 - 2 * 400, wallet.Balance.GetBalance(Currency.Default));
          Assert.Equal(100 - 10, wallet.Balance.GetBalance(Currency.Premium));
          Reload(game);
        }
      }
    }

    [Fact]
    public void TooLittleCoinsOrPremiumBuysNothingAndReportsTheShortBalance() {
      // With 300 coins and 5 premium, the player can afford neither the kiosk's 400 coins nor the
      // statue's 10 premium.
      using (var game = Started(data => data.Replace("\"balance\": 5000", "\"balance\": 300").Replace("\"balance_premium\": 100", "\"balance_premium\": 5"))) {
        var cards = game.Service<ICardManager>();
        var wallet = game.Service<IBalanceProvider>();
        var failed = 0;
        var popups = new List<StandardNotificationData>();
        game.Bus.Subscribe<PaymentFailMessage<BuyCardResponse>>(m => failed++);
        game.Bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(m => Assert.Fail("bought"));
        game.Bus.Subscribe<ShowPopupMessage>(m => popups.Add(m.Data as StandardNotificationData));

        Buy(game, cards.GetCard(Kiosk), 1);
        Buy(game, cards.GetCard(Statue), 1);

        // This is checked without running the game, so both requests must fail at once, before
        // anything reaches the server.
        Assert.Equal(2, failed);
        // One popup per failed buy, in buy order: Price carries the balance the player has and
        // ExchangePrice the card's price.
        Assert.Equal(new[] { "purchase_error_balance_default_title", "purchase_error_balance_premium_title" }, popups.Select(p => p.Title));
        Assert.Equal(new[] { 300, 5 }, popups.Select(p => p.Price.Price));
        Assert.Equal(new[] { cards.GetCard(Kiosk).Price, cards.GetCard(Statue).Price }, popups.Select(p => p.ExchangePrice));
        Reload(game);
        Assert.Equal(0, cards.GetCard(Kiosk).Count);
        Assert.Equal(0, cards.GetCard(Statue).Count);
        Assert.Equal(300, wallet.Balance.GetBalance(Currency.Default));
        Assert.Equal(5, wallet.Balance.GetBalance(Currency.Premium));
      }
    }

    [Fact]
    public void UnlockingACardAboveThePlayersLevelLetsItBeBought() {
      using (var game = Started()) {
        var cards = game.Service<ICardManager>();
        var wallet = game.Service<IBalanceProvider>();
        var pig = cards.GetCard(Pig);
        ShowPopupMessage confirmation = null;
        var unlocked = false;
        var bought = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<UnlockCardResponse>>(m => unlocked = true);
        game.Bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(m => bought = true);

        var price = cards.CalcUnlockPriceForCard(pig);
        // The unlock request shows a confirmation popup straight away, which the handler above
        // stores; Popup.Click presses its first button, and the unlock proceeds only after that
        // click.
        game.Service<IPaymentManager>().ExecuteRequest(new UnlockCardRequest(pig, price, game.Service<CardPaymentService>()));
        Popup.Click(confirmation);
        Assert.True(game.RunUntil(() => unlocked));
        Assert.True(pig.ManuallyUnlocked);
        // The unlock is paid in premium, so the later coin purchase leaves this value unchanged.
        Assert.Equal(100 - price.Price, wallet.Balance.GetBalance(Currency.Premium));
        Buy(game, pig, 1);

        Assert.True(game.RunUntil(() => bought));
        Reload(game);
        Assert.True(cards.GetCard(Pig).ManuallyUnlocked);
        Assert.Equal(1, cards.GetCard(Pig).Count);
        Assert.Equal(100 - price.Price, wallet.Balance.GetBalance(Currency.Premium));
        // 5000 - 350 = 4650 coins after buying one pig.
        Assert.Equal(5000 - 350, wallet.Balance.GetBalance(Currency.Default));
      }
    }

    /// <summary>
    /// A card tile skips the parts its scene doesn't hold: here the baby animator beside the
    /// animator and plant preview.
    /// </summary>
    [Fact]
    public void ACardTileWithoutABabyAnimatorShowsItsCard() {
      using (var game = Started()) {
        // Scene.Build fills only fields whose types come from the engine, so the game's own parts
        // are attached by hand; the card image is only parented under the tile and assigned to no
        // field.
        var tile = Scene.Build<CardViewModel>();
        tile.SetAnimatorUI = Scene.Build<SetAnimatorUI>(tile.transform);
        tile.PlantPreviewController = Scene.Build<PlantPreviewController>(tile.transform);
        tile.Lock = Scene.Build<LockComponent>(tile.transform);
        var image = Scene.Build<CardImage>(tile.transform);
        tile.gameObject.SetActive(true);

        // Setting Card is the step that updates the tile; the tile has no baby animator, yet it
        // still shows the image, hides the plant background and stays unlocked.
        tile.Card = game.Service<ICardManager>().GetCard(Statue);
        Assert.True(image.gameObject.activeSelf);
        Assert.False(tile.PlantBackground.activeSelf);
        Assert.False(tile.Lock.Locked);
      }
    }
  }
}
