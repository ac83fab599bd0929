/*
 * Covers what only the start sets going: timed work finished by the park's clock, a second login
 * through the switch account popup, and a restart served from the local cache. The timed tests put
 * a completion time eight seconds ahead, click the pin and expect the work done both in the client
 * and on the server, read through ParkJobTests.ServerPark. HarvestField waits until both plants
 * show their harvest pin, presses the harvest-all button and clicks the popup it raises. The cache
 * test disposes a started run, starts the same GameRun again and reads the console log for the
 * server calls made.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.Assets.Quatatia.Park.Debris;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park.Plants;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>
  /// What only the start sets going: the park's clock, a restart, the local cache.
  /// </summary>
  public class StartJoinJobTests {
    [Fact]
    public void ABuildingUnderConstructionFinishesAfterItsTime() {
      // Unix seconds, eight seconds from now, so the wait for completion stays short.
      var ready = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 8;
      using (var game = ParkJobTests.StartPark(data => {
        var json = JObject.Parse(data);
        var bakery = json["park"]["building"][0];
        bakery["completed"] = false;
        bakery["completion_time_delta_at"] = ready;
        bakery["acceleration_time_delta_at"] = ready - 60;
        return json.ToString();
      })) {
        var bakery = ParkJobTests.Entity<BuildingDataProvider>(game, 11).GetModule<BuildingDataProvider>();
        Assert.True(bakery.Data.UnderConstruction);

        // ClickPin returns only once the pin shows, so the check below proves it waited until
        // about a second before the completion time.
        ParkJobTests.ClickPin(game, bakery.Owner, "finish");

        // Less than a second is left once the pin shows.
        Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= ready - 1);
        Assert.True(game.RunUntil(() => bakery.Data.Completed));
        Assert.True(ParkJobTests.ServerPark(game).building.Single(each => each.id == 11).Completed);
      }
    }

    [Fact]
    public void AStonesTimedCleaningEndsAfterItsTime() {
      var ready = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 8;
      // The completion time is inserted right after the stone's debris_id in the start data.
      using (var game = ParkJobTests.StartPark(data => data.Replace("\"debris_id\": 1,", "\"debris_id\": 1, \"completion_delta_time_at\": " + ready + ","))) {
        var stone = ParkJobTests.Entity<DebrisDataProvider>(game, 71).GetModule<DebrisDataProvider>();
        Assert.False(stone.Finished);

        ParkJobTests.ClickPin(game, stone.Owner, "remove_debris");

        Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= ready - 1);
        // Cleaning ends with the entity gone from the park, and the server then lists no debris.
        Assert.True(game.RunUntil(() => !ParkJobTests.Park(game).GetEntities().Contains(stone.Owner)));
        Assert.Empty(ParkJobTests.ServerPark(game).debris);
      }
    }

    /// <summary>
    /// Harvests the field of plants 61 and 62 through the plant's context menu and its popup.
    /// </summary>
    private static void HarvestField(GameRun game) {
      // A plant counts as ripe when its PinModule shows the harvest pin.
      Func<int, bool> ripe = id => ParkJobTests.Entity<PlantDataProvider>(game, id).GetModule<PinModule>().VisiblePins.Any(p => p.PinType == PlantDataProvider.PinHarvest);
      Assert.True(game.RunUntil(() => ripe(61) && ripe(62)));
      var plant = ParkJobTests.Entity<PlantDataProvider>(game, 61).GetModule<PlantDataProvider>();
      ShowPopupMessage popup = null;
      // Only the last popup published is kept, so the click goes to the one the harvest-all button
      // raised.
      game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
      plant.GetButtons().Single(b => b.Icon == "icon_harvest_all").ClickDelegate(null);
      Popup.Click(popup);
    }

    [Fact]
    public void AfterSwitchingAccountTheParkArrivesAndAFieldIsHarvested() {
      // Both plants are ripe, and ripe again 2 seconds after a harvest.
      using (var game = ParkJobTests.StartPark(data => data.Replace("\"completion_delta_time_at\": 2000000000", "\"completion_delta_time_at\": 1700000000").Replace("\"product_duration\": 60", "\"product_duration\": 2"))) {
        // The first start's harvest looks the constants up (Const keeps them).
        HarvestField(game);
        // Each harvest through the popup takes 2 premium: 98 after the first, 96 after the second.
        Assert.True(game.RunUntil(() => game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium) == 98));
        var parkHandled = false;
        // Subscribed before the login, so the park's handling after the account switch is caught.
        game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);

        // The settings' switch account popup, as its prefab holds it, with the right login.
        var view = new GameObject("SwitchAccountPopup");
        view.AddComponent<Animator>();
        var popup = view.AddComponent<SwitchAccountPopup>();
        popup.UsernameInput = popup.gameObject.AddComponent<InputField>();
        popup.PasswordInput = popup.gameObject.AddComponent<InputField>();
        popup.OriginalAccountLabel = new GameObject("original").AddComponent<Text>();
        popup.UsernameLabel = new GameObject("name").AddComponent<Text>();
        popup.PasswordLabel = new GameObject("password").AddComponent<Text>();
        // SetData runs before the inputs are filled, as when the popup opens.
        popup.SetData(new StandardNotificationData());
        popup.UsernameInput.text = "farmer";
        popup.PasswordInput.text = "secret";
        popup.OnLogin();
        // The password field is emptied as soon as the login is sent.
        Assert.Equal(string.Empty, popup.PasswordInput.text);

        Assert.True(game.RunUntil(() => parkHandled));
        HarvestField(game);
        Assert.True(game.RunUntil(() => game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium) == 96));
        // After two harvests plant 62 has one production left on the server.
        Assert.Equal(1, ParkJobTests.ServerPark(game).plant.Single(each => each.id == 62).productions_left);
      }
    }

    [Fact]
    public void ASecondStartTakesTheCardsAndPrototypesFromTheCache() {
      using (var game = GameRun.Started(new GameRun())) {
        // The cache's version is kept once all its entries are written.
        Assert.True(game.RunUntil(() => PlayerPrefs.HasKey(DBCache.VersionPlayerprefsKey)));
        // The run is ended so the same GameRun can start again and find the cache the first start
        // wrote.
        game.Dispose();

        var console = Console.Out;
        var log = new StringWriter();
        // Output goes to a StringWriter so the server calls of the second start can be read;
        // finally restores the console.
        Console.SetOut(log);
        try {
          GameRun.Started(game);
        } finally {
          Console.SetOut(console);
        }

        Assert.Contains("user.getStartData", log.ToString());
        // The start data is still fetched, but cards and prototypes are not asked for, yet card
        // 101 and both buildings are there, taken from the cache.
        Assert.DoesNotContain("Shop.getAllCards", log.ToString());
        Assert.DoesNotContain("park.getGamePrototypes", log.ToString());
        Assert.Equal("bakery", game.Service<ICardManager>().GetCard(101).name);
        Assert.Equal(2, game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).Count());
      }
    }
  }
}
