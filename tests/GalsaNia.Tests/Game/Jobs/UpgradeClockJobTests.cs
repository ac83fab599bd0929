/*
 * Starts the bakery's upgrade with its duration cut to three seconds, confirms it, and lets the
 * game loop run until the finish_upgrade pin shows. Clicking it finishes the upgrade, which the
 * shared UpgradeJobTests helpers then check on the server and by starting a production in the new
 * slot.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park.EntityModules;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class UpgradeClockJobTests {
    [Fact]
    public void AnUpgradeLeftToRunItsTimeFinishesAtItsPin() {
      // Replaces the two-minute duration with three seconds so the wait stays short.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"Upgrade_Duration\": \"00:02:00\"", "\"Upgrade_Duration\": \"00:00:03\"")))) {
        var upgrades = game.Service<IUpgradeManager>();
        var bakery = UpgradeJobTests.Bakery(game);
        ShowPopupMessage confirm = null;
        UpgradeFinishedMessage finished = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirm = m);
        game.Bus.Subscribe<UpgradeFinishedMessage>(m => finished = m);
        upgrades.StartUpgrade(bakery, upgrades.GetNextPossibleUpgradeForBuilding(bakery));
        Popup.Click(confirm);
        Assert.True(game.RunUntil(() => upgrades.GetUpgradeForBuilding(bakery) != null));
        var pins = bakery.Owner.GetModule<PinModule>();
        // Right after the start the pin is hidden, so the pin awaited below comes from the clock.
        Assert.False(pins.VisiblePins.Any(p => p.PinType == "finish_upgrade"));

        // The pin shows once the park's clock has run the three seconds.
        Assert.True(game.RunUntil(() => pins.VisiblePins.Any(p => p.PinType == "finish_upgrade")));
        pins.PinClicked("finish_upgrade");

        Assert.True(game.RunUntil(() => finished != null));
        Assert.True(UpgradeJobTests.ServerUpgrade(game).Finished);
        UpgradeJobTests.OpensOnTheServer(game);
      }
    }
  }
}
