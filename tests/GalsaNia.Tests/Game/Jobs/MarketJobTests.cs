/*
 * Drives a started game run through the kiosk's market. A shelf is stocked from the warehouse, the
 * simulation sells from it into the building's cash box, and clicking the money pin moves that
 * cash into the player's balance. A second test asks for more than the warehouse holds and checks
 * that the refusal popup leaves the shelf and the warehouse as they were. Each step waits through
 * GameRun.RunUntil on a bus message or a changed value, not on a fixed delay.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Market;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class MarketJobTests {
    // The kiosk (building 12) has two shelves; the simulation sells 2 products a shelf each step;
    // wheat (1) sells for 5, the warehouse holds 10.
    const int Wheat = 1;

    /// <summary>
    /// Starts the run before the lookup, so the own instance's entity manager already holds the
    /// buildings. Single fails the test at once if no building, or more than one, has data id 12.
    /// </summary>
    static GameEntity Kiosk(GameRun game) {
      GameRun.Started(game);
      return game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
        .Single(each => each.GetModule<BuildingDataProvider>().Id == 12);
    }

    [Fact]
    public void ProductsPutOnAShelfAreSoldIntoTheCashBoxAndCollected() {
      using (var game = new GameRun()) {
        var kiosk = Kiosk(game);
        var shelf = kiosk.GetModule<MarketEntityModule>().Shelves.First();
        var products = game.Service<IProductManager>();
        var balance = game.Service<IBalanceProvider>();
        var changed = false;
        var sold = false;
        game.Bus.Subscribe<MarketShelfChangedMessage>(m => changed = true);
        game.Bus.Subscribe<MarketProductsSoldMessage>(m => sold = true);

        // Asks for 4 wheat on the shelf. Once the shelf change is confirmed, the warehouse's 10
        // wheat drop to 6.
        game.Service<IMarketManager>().ChangeMarketShelf(shelf, products.GetTemplate(Wheat), 4, MarketSellType.Normal);
        Assert.True(game.RunUntil(() => changed));
        Assert.Equal(6, products.GetProductCount(Wheat));
        // The cash box is read after the shelf change, so the later check measures only the sale:
        // 2 wheat at 5 each add 10.
        var cashBox = kiosk.GetModule<BuildingDataProvider>().Data.money;

        // The second argument bounds the wait. One selling step takes 2 of the 4 items, leaving 2
        // on the shelf.
        Assert.True(game.RunUntil(() => sold, 20));
        Assert.Equal(2, shelf.Stock);
        Assert.Equal(cashBox + 10, kiosk.GetModule<BuildingDataProvider>().Data.money);

        var before = balance.Balance.GetBalance(Currency.Default);
        // Clicking the money pin collects the cash box. The balance is polled until it moves,
        // because it does not change within the click.
        kiosk.GetModule<PinModule>().PinClicked(BuildingDataProvider.MONEY_PIN);
        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Default) != before, 20));
        // The kiosk's own income (its 200 cap) and the sale.
        Assert.Equal(5000 + 200 + 10, balance.Balance.GetBalance(Currency.Default));
      }
    }

    [Fact]
    public void MoreProductsThanTheWarehouseHoldsAreNotPutOnAShelf() {
      using (var game = new GameRun()) {
        var kiosk = Kiosk(game);
        var shelf = kiosk.GetModule<MarketEntityModule>().Shelves.First();
        var products = game.Service<IProductManager>();
        ShowPopupMessage refused = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => refused = m);

        // 11 is one more than the 10 the warehouse holds, so the request ends in a popup and never
        // reaches the shelf.
        game.Service<IMarketManager>().ChangeMarketShelf(shelf, products.GetTemplate(Wheat), 11, MarketSellType.Normal);

        Assert.True(game.RunUntil(() => refused != null));
        Assert.Equal("popup_warehouse_space_exceeded_title", refused.Data.Title);
        Assert.Equal(0, shelf.Stock);
        Assert.Null(shelf.Product);
        Assert.Equal(10, products.GetProductCount(Wheat));
      }
    }
  }
}
