/*
 * Drives BankWindow, built from new GameObjects, to exchange premium for coins through a
 * confirmation popup. The first test checks the label, the prices the popup shows and the balances
 * before and after a reload from the server. The second checks that an exchange larger than the
 * premium held is refused with an error popup and changes nothing.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Premium exchanged for coins in the bank window.</summary>
  public class BankJobTests {
    /// <summary>
    /// The object stays inactive while its parts are attached, so the component's Awake and
    /// OnEnable run only on SetActive(true), when every field is set.
    /// </summary>
    static BankWindow Open() {
      var go = new GameObject("BankWindow");
      go.SetActive(false);
      var window = go.AddComponent<BankWindow>();
      window.ExchangeLabel = BoosterWindowJobTests.Part<Text>(window);
      window.ExchangeButton = BoosterWindowJobTests.Part<Button>(window);
      window.IncreaseButton = BoosterWindowJobTests.Part<Button>(window);
      window.DecreaseButton = BoosterWindowJobTests.Part<Button>(window);
      window.Input = BoosterWindowJobTests.Part<InputField>(window);
      go.SetActive(true);
      return window;
    }

    [Fact]
    public void PremiumIsExchangedForWhatTheWindowShows() {
      using (var game = ShopJobTests.Started()) {
        var window = Open();
        var wallet = game.Service<IBalanceProvider>();
        ShowPopupMessage confirmation = null;
        var exchanged = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<ExchangeMoneyResponse>>(m => exchanged = true);

        // 50 premium at premium_to_dollar_factor 10: the label shows 500, the exchange adds 5%.
        window.Input.text = "50";
        // CalcMoney reads the input text and writes the coin amount to the label.
        window.CalcMoney();
        Assert.Equal("500", window.ExchangeLabel.text);
        window.Exchange(50);
        var shown = (StandardNotificationData)confirmation.Data;
        // Clicking the confirmation sends the exchange; success arrives on the bus later.
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => exchanged));
        // The popup shows 50 premium for 525 coins, which is 500 plus 5 percent.
        Assert.Equal(new[] { 50, 525 }, new[] { shown.Price.Price, shown.ExchangePrice.Price });
        // The first pass checks what the client holds, the second what it loaded again from the
        // server, so both must show the exchange.
        for (int i = 0; i < 2; i++) {
          Assert.Equal(100 - 50, wallet.Balance.GetBalance(Currency.Premium));
          Assert.Equal(5000 + 525, wallet.Balance.GetBalance(Currency.Default));
          ShopJobTests.Reload(game);
        }
      }
    }

    [Fact]
    public void MorePremiumThanHeldIsNotExchanged() {
      using (var game = ShopJobTests.Started(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 40"))) {
        var window = Open();
        ShowPopupMessage popup = null;
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
        game.Bus.Subscribe<PaymentFailMessage<ExchangeMoneyResponse>>(m => failed = true);

        // Refusal comes during Exchange itself, with no confirmation click or frame, so failed can
        // be asserted at once.
        window.Exchange(50);

        Assert.True(failed);
        Assert.Equal("purchase_error_balance_premium_title", ((StandardNotificationData)popup.Data).Title);
        // Loading again from the server shows that neither balance moved.
        ShopJobTests.Reload(game);
        Assert.Equal(40, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        Assert.Equal(5000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }
  }
}
