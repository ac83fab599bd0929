/*
 * Uses the shop tests' start to get a running game with one active merchant. The test declines
 * that merchant so it goes into cooldown, then pays premium to end the cooldown early. The price
 * in the confirmation popup is read before the popup's button is clicked. After a reload, the
 * premium balance and a fresh active merchant show that the payment was booked.
 */
using System.Linq;
using Galsania.Quatatia.Modules.Merchant;
using Galsania.Quatatia.Modules.Merchant.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>A merchant's cooldown sped up for premium.</summary>
  public class MerchantJobTests {
    [Fact]
    public void AMerchantIsSpedUpForThePriceShown() {
      using (var game = ShopJobTests.Started()) {
        var merchants = game.Service<IMerchantTaskManager>();
        ShowPopupMessage confirmation = null;
        var paid = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<AccelerateMerchantResponse>>(m => paid = true);
        Assert.True(game.RunUntil(() => merchants.GetActiveTaskCount() == 1));
        merchants.DeclineMerchantTask(merchants.GetActiveTasks().Single());
        Assert.True(game.RunUntil(() => merchants.GetInactiveTasks().Count == 1));

        // The confirmation is read straight after this call, so the popup message has to arrive
        // while AccelerateMerchant runs; otherwise confirmation would still be null.
        merchants.AccelerateMerchant(merchants.GetInactiveTasks().Single());
        var price = ((StandardNotificationData)confirmation.Data).Price.Price;
        // Clicks button 0, which hands the popup's data to the button and raises its click.
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => paid));
        // Just after the decline nearly all of the cooldown (merchant_task_cooldown, in minutes) is left.
        Assert.Equal(20, price);
        Assert.Empty(merchants.GetInactiveTasks());
        // Reloads so that the premium balance checked next is the stored one: the 100 at start
        // minus the 20 paid.
        ShopJobTests.Reload(game);
        Assert.Equal(100 - 20, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        Assert.True(game.RunUntil(() => merchants.GetActiveTaskCount() == 1));
      }
    }
  }
}
