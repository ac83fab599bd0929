/*
 * Buys the starter package through PaymentController and checks what the server books. Started
 * adds bus counters for the verify-purchase success and failure messages, then waits until the
 * controller is ready to purchase. Without a granted purchase the store flow ends unpaid, and the
 * balances stay at 100 premium and 5000 coins. After UnityPurchasing.GrantNextPurchaseForTest the
 * server books the purchase, and the balances gain 100 premium and 5000 coins.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using UnityEngine.Purchasing;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Premium currency bought with real money, as the starter package popup buys it through the payment controller.</summary>
  public class PremiumJobTests {
    /// <summary>
    /// Instance fields: xUnit creates a new test class instance for each test, so both counters
    /// start at zero in every test.
    /// </summary>
    int _paid, _unpaid;

    GameRun Started() {
      var game = ShopJobTests.Started();
      game.Bus.Subscribe<PaymentSuccessMessage<VerifyPurchaseResponse>>(m => _paid++);
      game.Bus.Subscribe<PaymentFailMessage<VerifyPurchaseResponse>>(m => _unpaid++);
      Assert.True(game.RunUntil(() => PaymentController.Instance.Ready));
      return game;
    }

    static void BuyStarterPackage() {
      var controller = PaymentController.Instance;
      // Finds the store product whose ID is the starter package config's identifier and purchases
      // by its definition id.
      controller.Purchase(controller.StoreController.products.WithID(controller.StarterPackageConfig.Identifier).definition.id);
    }

    [Fact]
    public void BuyingPremiumWithRealMoneyEndsUnpaid() {
      using (var game = Started()) {
        BuyStarterPackage();

        // Waits, bounded by 2, for exactly one failure message.
        Assert.True(game.RunUntil(() => _unpaid == 1, 2));
        // Reloads so that the balances checked below are the stored ones.
        ShopJobTests.Reload(game);
        var wallet = game.Service<IBalanceProvider>();
        Assert.Equal(0, _paid);
        Assert.Null(PaymentController.Instance.LastPurchaseConfig);
        Assert.Equal(100, wallet.Balance.GetBalance(Currency.Premium));
        Assert.Equal(5000, wallet.Balance.GetBalance(Currency.Default));
      }
    }

    [Fact]
    public void APurchaseTheStoreGrantsIsBookedByTheServer() {
      using (var game = Started()) {
        UnityPurchasing.GrantNextPurchaseForTest();
        BuyStarterPackage();

        Assert.True(game.RunUntil(() => _paid == 1));
        ShopJobTests.Reload(game);
        var wallet = game.Service<IBalanceProvider>();
        Assert.Equal("starter_package", PaymentController.Instance.LastPurchaseConfig.Identifier);
        Assert.Equal(100 + 100, wallet.Balance.GetBalance(Currency.Premium));
        Assert.Equal(5000 + 5000, wallet.Balance.GetBalance(Currency.Default));
        Assert.Equal(0, _unpaid);
      }
    }
  }
}
