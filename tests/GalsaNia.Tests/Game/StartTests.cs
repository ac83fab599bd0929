/*
 * Runs the game start in process: one test expects a login and the player's park with two
 * buildings, two animals and two plants, the other expects no park after a refused login. The
 * assembly attribute turns off parallel runs across the whole test assembly, so tests that replace
 * the static locator never overlap.
 */
using System.Linq;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalsaNia.Tests.Game {
  public class StartTests {
    [Fact]
    public void TheGameStartsLogsInAndThePlayersParkArrives() {
      using (var game = new GameRun()) {
        game.Start();
        var parkHandled = false;
        var ticks = 0;
        game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);
        game.Bus.Subscribe<GameTickMessage>(m => ticks++);

        // The park alone is not enough; at least one game tick must also have been published
        // before the entities are counted.
        Assert.True(game.RunUntil(() => parkHandled && ticks > 0));
        var park = game.Service<IInstanceManager>().Own.EntityManager;
        Assert.Equal(2, park.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).Count());
        Assert.Equal(2, park.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS).Count());
        Assert.Equal(2, park.GetEntitiesOfType(GameEntityTypeZoo.PLANTS).Count());
      }
    }

    [Fact]
    public void ARefusedLoginBringsNoPark() {
      // The transform replaces every quoted "banned-device" with "device-1" in the data the run is
      // given.
      using (var game = new GameRun(data => data.Replace("\"banned-device\"", "\"device-1\""))) {
        game.Start();
        var parkHandled = false;
        game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);

        Assert.False(game.RunUntil(() => parkHandled, 3));
        // No cached start response is left after the refused login.
        Assert.Null(game.Service<StartDataManager>().CachedResponse);
      }
    }
  }
}
