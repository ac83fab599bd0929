using System;
using System.IO;
using System.Linq;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>
  /// What only the start sets going: the park's clock, the local cache.
  /// </summary>
  public class StartJoinJobTests {
    [Fact]
    public void ABuildingUnderConstructionFinishesAfterItsTime() {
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

        ParkJobTests.ClickPin(game, bakery.Owner, "finish");

        // Less than a second is left once the pin shows.
        Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= ready - 1);
        Assert.True(game.RunUntil(() => bakery.Data.Completed));
        Assert.True(ParkJobTests.ServerPark(game).building.Single(each => each.id == 11).Completed);
      }
    }

    [Fact]
    public void ASecondStartTakesTheCardsAndPrototypesFromTheCache() {
      using (var game = GameRun.Started(new GameRun())) {
        // The cache's version is kept once all its entries are written.
        Assert.True(game.RunUntil(() => PlayerPrefs.HasKey(DBCache.VersionPlayerprefsKey)));
        game.Dispose();

        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try {
          GameRun.Started(game);
        } finally {
          Console.SetOut(console);
        }

        Assert.Contains("user.getStartData", log.ToString());
        Assert.DoesNotContain("Shop.getAllCards", log.ToString());
        Assert.DoesNotContain("park.getGamePrototypes", log.ToString());
        Assert.Equal("bakery", game.Service<ICardManager>().GetCard(101).name);
        Assert.Equal(2, game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).Count());
      }
    }
  }
}
