/*
 * Drives PaymentController through the static ServiceLocator with an in-memory server and wallet,
 * counting the success and fail messages it publishes for purchase verification. A purchase the
 * store does not grant fails before anything is sent to the server; a granted one is verified by
 * the server and its premium balance lands in the wallet. The ServiceLocator collection keeps
 * these tests from running alongside the other class in that collection that replaces the static
 * locator.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace GalsaNia.Tests.Game {
  [Collection("ServiceLocator")]
  public class PaymentControllerTests {
    /// <summary>Offers one product and books every purchase it is asked to verify.</summary>
    public class Server : IRemoteServices {
      int _id;
      /// <summary>
      /// Records each method name sent, in order, so tests can check whether verification was
      /// requested; methods other than the two below get no answer.
      /// </summary>
      public readonly List<string> Methods = new List<string>();
      public string Endpoint { get; set; }
      public WebMessage CreateMessage() { return new WebMessage(++_id); }
      public void QueueMessage(IWebCall call, WebMessage message) {
        Methods.Add(message.Method);
        if (message.Method == "getPaymentConfigs") {
          call.HandleResult(message, JToken.Parse("[{\"identifier\":\"premium_500\",\"is_product_package\":false}]"));
        } else if (message.Method == "verifyPurchase") {
          call.HandleResult(message, JToken.Parse("{\"Result\":0,\"Balance\":{\"balance\":10,\"balance_premium\":500}}"));
        }
      }
    }

    public class Wallet : IBalanceProvider {
      public IBalance Balance { get; set; }
      /// <summary>
      /// Does nothing, so the wallet's Balance changes only through its setter.
      /// </summary>
      public void UpdateBalance(IBalanceChange change) { }
      public void RefreshBalance() { }
    }

    Server _server;
    IBalanceProvider _wallet;
    /// <summary>
    /// xUnit builds a new instance of this class for each test, so both counts start at zero.
    /// </summary>
    int _succeeded, _failed;

    PaymentController SetUp() {
      var locator = new ServiceManager();
      locator.RegisterSingleton<IRemoteServices, Server>();
      locator.RegisterSingleton<IMessageBus, MessageBus>();
      locator.RegisterSingleton<IBalanceProvider, Wallet>();
      // Installed before the controller is created and set up, so any lookup through the static
      // locator during Setup sees these registrations.
      ServiceLocator.Instance = locator;
      _server = (Server)locator.GetService<IRemoteServices>();
      _wallet = locator.GetService<IBalanceProvider>();
      var bus = locator.GetService<IMessageBus>();
      bus.Subscribe<PaymentSuccessMessage<VerifyPurchaseResponse>>(m => _succeeded++);
      bus.Subscribe<PaymentFailMessage<VerifyPurchaseResponse>>(m => _failed++);
      var controller = new GameObject("Payment").AddComponent<PaymentController>();
      controller.Setup(100, "de", 1, 7, true);
      return controller;
    }

    [Fact]
    public void APurchaseEndsUnpaid() {
      var controller = SetUp();
      Assert.True(controller.Ready);

      controller.Purchase("premium_500");

      Assert.Equal(1, _failed);
      Assert.Equal(0, _succeeded);
      Assert.DoesNotContain("verifyPurchase", _server.Methods);
      Assert.Null(_wallet.Balance);
      Assert.Null(controller.LastPurchaseConfig);
    }

    [Fact]
    public void AGrantedPurchaseIsBookedByTheServer() {
      var controller = SetUp();
      // Makes the store grant the next purchase; without it, as in the test above, the purchase
      // fails.
      UnityPurchasing.GrantNextPurchaseForTest();

      controller.Purchase("premium_500");

      Assert.Equal(1, _succeeded);
      Assert.Equal(0, _failed);
      Assert.Contains("verifyPurchase", _server.Methods);
      // 500 is the balance_premium value in the server's verifyPurchase reply.
      Assert.Equal(500, _wallet.Balance.GetBalance(Currency.Premium));
      Assert.Equal("premium_500", controller.LastPurchaseConfig.Identifier);
    }
  }
}
