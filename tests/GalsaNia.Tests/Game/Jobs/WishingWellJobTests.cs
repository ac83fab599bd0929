/*
 * Wishing well donation tests: Started rewrites decoration 51's prototype to 3 and returns the one
 * entity with a WishingWellModule, and Donate sends a coin-for-xp request through the payment
 * manager and clicks the popup it opens. A donation of 100 coins is checked for its cost, xp and
 * cooldown on client and server. One of 5001 coins, more than the 5000 in the data file, is
 * checked for its failure.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Wonder;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class WishingWellJobTests {
    /// <summary>
    /// Starts the game with the park's decoration 51 a wishing well (prototype 3).
    /// </summary>
    static GameRun Started(out DecorationDataProvider well) {
      // The captured prefix keeps the id and key text, and only the prototype digit after it
      // becomes 3; \s* allows any whitespace between the two keys.
      var game = GameRun.Started(new GameRun(data => Regex.Replace(data, "(\"id\": 51,\\s*\"decoration_id\": )1", "${1}3")));
      // Single fails unless exactly one entity has the well module.
      well = game.Service<IInstanceManager>().Own.EntityManager.GetEntities()
        .Single(each => each.HasModule<WishingWellModule>()).GetModule<DecorationDataProvider>();
      return game;
    }

    /// <summary>
    /// Donates coins for xp as the well's window does on its donate button, and confirms.
    /// </summary>
    static ShowPopupMessage Donate(GameRun game, DecorationDataProvider well, int coins) {
      ShowPopupMessage popup = null;
      game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
      // The same amount is both the price in coins and the donation, with xp as the donation type.
      game.Service<IPaymentManager>().ExecuteRequest(new UseWishingWellRequest(well, new VOPrice { Price = coins, Currency = Currency.Default }, coins, WishingDonationType.Xp, game.Service<WonderPaymentService>()));
      Popup.Click(popup);
      // Returns the latest popup, which is the error popup when the payment fails.
      return popup;
    }

    [Fact]
    public void CoinsDonatedToTheWishingWellBringXpAndACooldown() {
      DecorationDataProvider well;
      using (var game = Started(out well)) {
        var xp = game.Service<IUserLevelProvider>().Level.Xp;
        UseWishingWellResponse used = null;
        game.Bus.Subscribe<PaymentSuccessMessage<UseWishingWellResponse>>(m => used = m.Response);

        Donate(game, well, 100);

        Assert.True(game.RunUntil(() => used != null));
        Assert.Equal(4900, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        // Each donated coin gives one xp here: 100 coins, 100 xp.
        Assert.Equal(xp + 100, game.Service<IUserLevelProvider>().Level.Xp);
        // A cooldown of 6000 seconds, with 10 seconds of slack for the test's run, on both the
        // client and the server.
        Assert.InRange(well.Data.cooldown_expires_delta.GetRemainingSeconds(), 5990, 6000);
        Assert.InRange(ParkJobTests.ServerPark(game).decoration.Single(each => each.id == 51).cooldown_expires_delta.GetRemainingSeconds(), 5990, 6000);
      }
    }

    [Fact]
    public void MoreCoinsThanThePlayerHasAreNotDonated() {
      DecorationDataProvider well;
      using (var game = Started(out well)) {
        var failed = false;
        game.Bus.Subscribe<PaymentFailMessage<UseWishingWellResponse>>(m => failed = true);

        var popup = Donate(game, well, 5001);

        Assert.True(failed);
        Assert.Equal("purchase_error_balance_default_title", popup.Data.Title);
        Assert.Equal(5000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        // The server shows no cooldown on the well, so nothing was donated.
        Assert.Null(ParkJobTests.ServerPark(game).decoration.Single(each => each.id == 51).cooldown_expires_delta);
      }
    }
  }
}
