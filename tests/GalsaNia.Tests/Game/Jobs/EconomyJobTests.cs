using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>
  /// The popup view's part when the player taps a button: the button's own click.
  /// </summary>
  class TappedPopup : INotification {
    public PopupManager Manager { get; set; }
    public void SetData(INotificationData data) { }
    public INotificationData GetData() { return null; }
    public void Close() { }
    public void Open() { }
    public void Minimize() { }
    public void AddButtons(IEnumerable<NotificationButton> buttons) { }

    public static void Tap(ShowPopupMessage popup, int button = 0) {
      var tapped = popup.Buttons.ElementAt(button);
      tapped.Notification = new TappedPopup();
      tapped.OnUIButtonClicked(null);
    }
  }

  public class EconomyJobTests {
    // Wheat (1) and milk (2) make bread (3) in the bakery (building 11); data: 10 wheat, 4 milk.
    const int Wheat = 1, Milk = 2, Bread = 3;

    static GameRun Started(Func<string, string> changeData = null) {
      var game = new GameRun(changeData);
      game.Start();
      var parkHandled = false;
      game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);
      Assert.True(game.RunUntil(() => parkHandled));
      return game;
    }

    static GameEntity Building(GameRun game, int id) {
      return game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
        .Single(each => each.GetModule<BuildingDataProvider>().Id == id);
    }

    static string Instant(string data) {
      return data.Replace("\"Duration\": 60,", "\"Duration\": 0,");
    }

    [Fact]
    public void ProductionStartsFromTheWarehouseAndItsProductsAreCollected() {
      using (var game = Started(Instant)) {
        var production = game.Service<IProductionManager>();
        var products = game.Service<IProductManager>();
        var bakery = Building(game, 11);
        var slot = bakery.GetModule<ProductionEntityModule>().ProductionSlots.First(each => each.MayProduce);
        var started = false;
        var collected = false;
        game.Bus.Subscribe<ProductionStartedMessage>(m => started = true);
        game.Bus.Subscribe<ProductionCollectedMessage>(m => collected = true);

        production.StartProduction(slot, production.GetProductConversionsForBuilding(1).Single(), 2);
        Assert.True(game.RunUntil(() => started));
        Assert.Equal(6, products.GetProductCount(Wheat));
        Assert.Equal(2, products.GetProductCount(Milk));

        production.CollectProducts(slot, bakery.GetModule<BuildingDataProvider>());
        Assert.True(game.RunUntil(() => collected));
        Assert.Equal(2, products.GetProductCount(Bread));
        Assert.Null(slot.ProductConversion);

        products.RefreshWarehouse();
        var refreshed = false;
        game.Bus.Subscribe<ProductsChangedMessage>(m => refreshed = true);
        Assert.True(game.RunUntil(() => refreshed));
        Assert.Equal(new[] { 6, 2, 2 }, new[] { Wheat, Milk, Bread }.Select(products.GetProductCount));
      }
    }
  }
}
