/*
 * Exercises bakery production, customer tasks and merchant tasks on a started game whose data
 * holds 10 wheat, 4 milk and a default balance of 5000. Production tests start the bakery's
 * conversion in the first slot that may produce and wait for the started message. They then
 * collect it, or finish it for premium, and read the warehouse counts. Customer and merchant tests
 * first wait until the game offers a task, then accept or decline it and check the products and
 * the balance. Cases expected to change nothing run the loop for a fixed time and then assert that
 * counts and balance are unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.Modules.Merchant;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using GalsaNia.Quatatia.Modules.Customers;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class EconomyJobTests {
    // Wheat (1) and milk (2) make bread (3) in the bakery (building 11); data: 10 wheat, 4 milk.
    const int Wheat = 1, Milk = 2, Bread = 3;

    static GameRun Started(Func<string, string> changeData = null) {
      var game = GameRun.Started(new GameRun(changeData));
      return game;
    }

    /// <summary>
    /// Finds the player's own building entity with the given data id; Single throws unless exactly
    /// one matches.
    /// </summary>
    static GameEntity Building(GameRun game, int id) {
      return game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
        .Single(each => each.GetModule<BuildingDataProvider>().Id == id);
    }

    /// <summary>
    /// Every occurrence written exactly as "Duration": 60, becomes 0, so productions finish as soon
    /// as they start.
    /// </summary>
    static string Instant(string data) {
      return data.Replace("\"Duration\": 60,", "\"Duration\": 0,");
    }

    [Fact]
    public void ProductionStartsFromTheWarehouseAndItsProductsAreCollected() {
      using (var game = Started(Instant)) {
        var production = game.Service<IProductionManager>();
        var products = game.Service<IProductManager>();
        var bakery = Building(game, 11);
        // First throws if no slot may produce.
        var slot = bakery.GetModule<ProductionEntityModule>().ProductionSlots.First(each => each.MayProduce);
        var started = false;
        var collected = false;
        game.Bus.Subscribe<ProductionStartedMessage>(m => started = true);
        game.Bus.Subscribe<ProductionCollectedMessage>(m => collected = true);

        // Two breads from the single conversion returned for 1: wheat falls from 10 to 6 and milk
        // from 4 to 2, so each bread takes 2 wheat and 1 milk.
        production.StartProduction(slot, production.GetProductConversionsForBuilding(1).Single(), 2);
        Assert.True(game.RunUntil(() => started));
        Assert.Equal(6, products.GetProductCount(Wheat));
        Assert.Equal(2, products.GetProductCount(Milk));

        production.CollectProducts(slot, bakery.GetModule<BuildingDataProvider>());
        Assert.True(game.RunUntil(() => collected));
        Assert.Equal(2, products.GetProductCount(Bread));
        // Collecting empties the slot, so its conversion is null again.
        Assert.Null(slot.ProductConversion);

        products.RefreshWarehouse();
        var refreshed = false;
        game.Bus.Subscribe<ProductsChangedMessage>(m => refreshed = true);
        Assert.True(game.RunUntil(() => refreshed));
        // After a reload from the server the counts are unchanged: 6 wheat, 2 milk and 2 bread.
        Assert.Equal(new[] { 6, 2, 2 }, new[] { Wheat, Milk, Bread }.Select(products.GetProductCount));
      }
    }
    [Fact]
    public void ProductionTakesNoMoreThanTheWarehouseHoldsAndStartsNothingWithoutIt() {
      using (var game = Started(Instant)) {
        var production = game.Service<IProductionManager>();
        var products = game.Service<IProductManager>();
        var bakery = Building(game, 11);
        var slot = bakery.GetModule<ProductionEntityModule>().ProductionSlots.First(each => each.MayProduce);
        var bread = production.GetProductConversionsForBuilding(1).Single();
        var started = 0;
        var collected = false;
        game.Bus.Subscribe<ProductionStartedMessage>(m => started++);
        game.Bus.Subscribe<ProductionCollectedMessage>(m => collected = true);

        // Five breads are asked for, but 4 milk allow only 4: the slot's quantity is cut to 4,
        // which uses 8 wheat and all the milk.
        production.StartProduction(slot, bread, 5);
        Assert.True(game.RunUntil(() => started == 1));
        Assert.Equal(4, slot.Quantity);
        Assert.Equal(0, products.GetProductCount(Milk));
        production.CollectProducts(slot, bakery.GetModule<BuildingDataProvider>());
        Assert.True(game.RunUntil(() => collected));

        // With no milk left, a one-bread start must not happen: after 2 seconds the started count
        // is still 1 and the slot is empty.
        production.StartProduction(slot, bread, 1);
        game.RunUntil(() => started > 1, 2);
        Assert.Equal(1, started);
        Assert.Null(slot.ProductConversion);
        // 2 wheat, 0 milk and 4 bread: only the first production changed the warehouse.
        Assert.Equal(new[] { 2, 0, 4 }, new[] { Wheat, Milk, Bread }.Select(products.GetProductCount));
      }
    }

    [Fact]
    public void AProductionIsFinishedForPremiumAndCollected() {
      // Without Instant the production keeps its duration, so it has to be finished for premium
      // before it can be collected.
      using (var game = Started()) {
        var production = game.Service<IProductionManager>();
        var balance = game.Service<IBalanceProvider>();
        var bakery = Building(game, 11);
        var slot = bakery.GetModule<ProductionEntityModule>().ProductionSlots.First(each => each.MayProduce);
        var started = false;
        var collected = false;
        BuyFinishProductionResponse paid = null;
        ShowPopupMessage confirm = null;
        game.Bus.Subscribe<ProductionStartedMessage>(m => started = true);
        game.Bus.Subscribe<ProductionCollectedMessage>(m => collected = true);
        game.Bus.Subscribe<PaymentSuccessMessage<BuyFinishProductionResponse>>(m => paid = m.Response);
        game.Bus.Subscribe<ShowPopupMessage>(m => confirm = m);
        production.StartProduction(slot, production.GetProductConversionsForBuilding(1).Single(), 1);
        Assert.True(game.RunUntil(() => started));

        production.AccelerateProduction(slot);
        Popup.Click(confirm);
        Assert.True(game.RunUntil(() => paid != null));
        // 100 premium less the 5 paid to finish one bread leaves 95.
        Assert.Equal(95, balance.Balance.GetBalance(Currency.Premium));
        production.CollectProducts(slot, bakery.GetModule<BuildingDataProvider>());
        Assert.True(game.RunUntil(() => collected));
        Assert.Equal(1, game.Service<IProductManager>().GetProductCount(Bread));
      }
    }

    [Fact]
    public void WithTooLittlePremiumAProductionIsNotFinished() {
      // Premium is cut to 4, below the 5 that finishing costs.
      using (var game = Started(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 4"))) {
        var production = game.Service<IProductionManager>();
        var slot = Building(game, 11).GetModule<ProductionEntityModule>().ProductionSlots.First(each => each.MayProduce);
        var started = false;
        var failed = false;
        ShowPopupMessage popup = null;
        game.Bus.Subscribe<ProductionStartedMessage>(m => started = true);
        game.Bus.Subscribe<PaymentFailMessage<BuyFinishProductionResponse>>(m => failed = true);
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
        production.StartProduction(slot, production.GetProductConversionsForBuilding(1).Single(), 1);
        Assert.True(game.RunUntil(() => started));

        production.AccelerateProduction(slot);
        Popup.Click(popup);
        Assert.True(failed);
        // popup now holds the error popup that followed the confirmation.
        Assert.Equal("purchase_error_balance_premium_title", popup.Data.Title);
        Assert.Equal(4, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        // The production keeps running, with time still remaining until it completes.
        Assert.True(slot.CompletionTime.GetRemainingSeconds() > 0);
      }
    }
    static CustomerModule CustomerWithTask(GameRun game) {
      CustomerModule customer = null;
      // Scans all own entities for a customer whose slot has a task, allowing up to 20 seconds of
      // game time for one to appear.
      Assert.True(game.RunUntil(() => (customer = game.Service<IInstanceManager>().Own.EntityManager.GetEntities()
        .Select(each => each.GetModule<CustomerModule>()).FirstOrDefault(each => each != null && each.Slot != null && each.Slot.HasTask())) != null, 20));
      return customer;
    }

    [Fact]
    public void ACustomerBuysTheProductsOfItsTask() {
      using (var game = Started()) {
        var customer = CustomerWithTask(game);
        var slot = customer.Slot;
        var popup = (ShowPopupMessage)null;
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
        // The task asks for product 1, which is wheat, with a target of 3.
        Assert.Equal(new[] { 1, 3 }, new[] { slot.Product.Id, slot.Target.Value });

        customer.CommitPinAction("customer_task");
        // Button 0 of the task popup sells; the next test uses button 1 to decline.
        Popup.Click(popup, 0);
        Assert.True(game.RunUntil(() => !slot.HasTask()));
        Assert.Equal(7, game.Service<IProductManager>().GetProductCount(Wheat));
        // Selling 3 wheat takes wheat from 10 to 7 and adds 15 to the 5000, which is 5 each.
        Assert.Equal(5015, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }

    [Fact]
    public void ACustomersTaskIsDeclinedWithoutSelling() {
      using (var game = Started()) {
        var customer = CustomerWithTask(game);
        var slot = customer.Slot;
        var popup = (ShowPopupMessage)null;
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);

        customer.CommitPinAction("customer_task");
        Popup.Click(popup, 1);
        Assert.True(game.RunUntil(() => !slot.HasTask()));
        // Declining keeps all 10 wheat and the 5000 balance.
        Assert.Equal(10, game.Service<IProductManager>().GetProductCount(Wheat));
        Assert.Equal(5000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }
    static VOMerchantTaskSlot MerchantWithTask(GameRun game) {
      var merchants = game.Service<IMerchantTaskManager>();
      // Waits until exactly one merchant task is active and returns it; Single throws otherwise.
      Assert.True(game.RunUntil(() => merchants.GetActiveTaskCount() == 1));
      return merchants.GetActiveTasks().Single();
    }

    [Fact]
    public void AMerchantsTaskIsAcceptedForTwiceTheProductsPrice() {
      using (var game = Started()) {
        var merchants = game.Service<IMerchantTaskManager>();
        var products = game.Service<IProductManager>();
        var slot = MerchantWithTask(game);
        Assert.Equal(new[] { Wheat, Milk }, slot.Tasks.Select(each => each.ProductId));

        merchants.AcceptMerchantTask(slot);
        Assert.True(game.RunUntil(() => merchants.GetActiveTaskCount() == 0));
        // Accepting takes 2 wheat and 1 milk and adds 44 to the balance, and the slot moves to the
        // inactive tasks.
        Assert.Equal(new[] { 8, 3 }, new[] { Wheat, Milk }.Select(products.GetProductCount));
        Assert.Equal(5044, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Single(merchants.GetInactiveTasks());
      }
    }

    [Fact]
    public void AMerchantsTaskIsDeclinedAndTheMerchantCoolsDown() {
      using (var game = Started()) {
        var merchants = game.Service<IMerchantTaskManager>();
        var slot = MerchantWithTask(game);

        merchants.DeclineMerchantTask(slot);
        // Declining moves the slot to the inactive tasks and sells nothing.
        Assert.True(game.RunUntil(() => merchants.GetInactiveTasks().Count == 1));
        Assert.Equal(0, merchants.GetActiveTaskCount());
        Assert.Equal(new[] { 10, 4 }, new[] { Wheat, Milk }.Select(game.Service<IProductManager>().GetProductCount));
        Assert.Equal(5000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }

    [Fact]
    public void AMerchantsTaskWithoutTheProductsSellsNothing() {
      // Sets the count of the product with id 2 (milk) from 4 to 0. The text between id and count
      // is captured and written back as ${1}; the braces keep the 0 that follows from being read
      // as part of the group number.
      using (var game = Started(data => Regex.Replace(data, "(\"id\": 2,\\s*\"count\": )4", "${1}0"))) {
        var merchants = game.Service<IMerchantTaskManager>();
        var slot = MerchantWithTask(game);

        merchants.AcceptMerchantTask(slot);
        // The accept gets 2 seconds; afterwards the task must still be active, with nothing taken
        // and nothing paid.
        game.RunUntil(() => merchants.GetActiveTaskCount() == 0, 2);
        Assert.Equal(1, merchants.GetActiveTaskCount());
        Assert.Equal(10, game.Service<IProductManager>().GetProductCount(Wheat));
        Assert.Equal(5000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }
  }
}
