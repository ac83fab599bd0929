/*
 * Shows the starter package popup by publishing a ShowPopupMessage, with a PopupManager as its
 * parent and its text parts built by BoosterWindowJobTests.Part, then presses purchase at a price
 * of 110. The payment is expected to fail with a PaymentFailMessage, leave the purchase flag out
 * of PlayerPrefs, and after a reload leave the premium balance at 100.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>The starter package offer's purchase button, with the popup shown as the main menu shows it.</summary>
  public class StarterPackageJobTests {
    [Fact]
    public void AFailedPurchaseLeavesTheOfferStanding() {
      using (var game = ShopJobTests.Started()) {
        var unpaid = false;
        game.Bus.Subscribe<PaymentFailMessage<VerifyPurchaseResponse>>(m => unpaid = true);
        // The purchase needs the payment controller ready and holding its data, so both are
        // awaited first.
        Assert.True(game.RunUntil(() => PaymentController.Instance.Ready && PaymentController.Instance.HasData));
        var manager = new GameObject("PopupManager").AddComponent<PopupManager>();
        manager.ModalOverlay = BoosterWindowJobTests.Part<Image>(manager);
        var popup = new GameObject("StarterPackageNotification");
        // The popup starts inactive under the manager; publishing the message is what makes it
        // active.
        popup.SetActive(false);
        popup.transform.SetParent(manager.transform);
        var offer = popup.AddComponent<StarterPackageNotification>();
        offer.Description = BoosterWindowJobTests.Part<Text>(offer);
        offer.Title = BoosterWindowJobTests.Part<Text>(offer);
        offer.PurchaseButtonText = BoosterWindowJobTests.Part<Text>(offer);
        offer.PriceText = BoosterWindowJobTests.Part<Text>(offer);
        offer.OldPriceText = BoosterWindowJobTests.Part<Text>(offer);
        game.Bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StarterPackageNotification), null, new StarterPackageNotificationData { Price = 110, Priority = PopupPriority.PRIORITY_USER_INTERACTION })));
        Assert.True(popup.activeSelf);

        offer.OnPurchase();

        // Waits at most two seconds for the failure.
        Assert.True(game.RunUntil(() => unpaid, 2));
        Assert.False(PlayerPrefs.HasKey("StarterPackagePurchased"));
        ShopJobTests.Reload(game);
        // The reload reads the balance anew, so an unchanged 100 shows nothing was charged.
        Assert.Equal(100, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
      }
    }
  }
}
