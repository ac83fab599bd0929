/*
 * Tests of the bakery's single upgrade, driven through IUpgradeManager: StartUpgrade opens a
 * confirmation popup, which a bus subscription captures and the test clicks, and then the game
 * loop runs until the expected message or state. Finishing early with FinishUpgrade opens a second
 * popup, and the same variable then holds it. The internal helpers Bakery, ServerUpgrade and
 * OpensOnTheServer are shared with UpgradeClockJobTests: they find building 11, read the upgrade
 * from the server's complete park and prove the upgrade slot can start a production.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.DataTransfer;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class UpgradeJobTests {
    // The bakery (building 11) has one upgrade: a production slot for 300 coins, two minutes.
    static GameRun Started(Func<string, string> changeData = null) {
      var game = GameRun.Started(new GameRun(changeData));
      return game;
    }

    internal static BuildingDataProvider Bakery(GameRun game) {
      // Looks in the player's own park only; Single fails the test unless exactly one building has
      // id 11.
      return game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
        .Select(each => each.GetModule<BuildingDataProvider>()).Single(each => each.Id == 11);
    }

    static int OpenSlots(GameRun game) {
      // Counts unlocked slots, so a finished upgrade shows as one more.
      return Bakery(game).Owner.GetModule<ProductionEntityModule>().ProductionSlots.Count(each => !each.Locked);
    }

    internal static VOUpgrade ServerUpgrade(GameRun game) {
      GetCompleteParkOfUserResponse park = null;
      var userId = game.Service<IInstanceManager>().Own.ParkManager.ParkData.user_id;
      // Asks the server for the player's whole park and waits for the answer; Single then requires
      // exactly one upgrade on it.
      game.Service<ParkService>().getCompleteParkOfUser.Call(answer => park = answer, null, userId);
      Assert.True(game.RunUntil(() => park != null));
      return park.Upgrades.Single();
    }

    /// <summary>
    /// The upgrade's slot produces: the server starts a production in it.
    /// </summary>
    internal static void OpensOnTheServer(GameRun game) {
      var production = game.Service<IProductionManager>();
      // Picks the slot of type Upgrade, which must be the only one, and starts the building's
      // single conversion in it.
      var slot = Bakery(game).Owner.GetModule<ProductionEntityModule>().ProductionSlots.Single(each => each.Type == ProductionSlotType.Upgrade);
      var started = false;
      game.Bus.Subscribe<ProductionStartedMessage>(m => started = true);
      production.StartProduction(slot, production.GetProductConversionsForBuilding(1).Single(), 1);
      // The server's start message, then the conversion on the slot, show the slot works.
      Assert.True(game.RunUntil(() => started));
      Assert.NotNull(slot.ProductConversion);
    }

    [Fact]
    public void AnUpgradeWithoutDurationIsBoughtAndOpensASlot() {
      // A zero duration makes the upgrade finish as soon as it is bought.
      using (var game = Started(data => data.Replace("\"Upgrade_Duration\": \"00:02:00\"", "\"Upgrade_Duration\": \"00:00:00\""))) {
        var upgrades = game.Service<IUpgradeManager>();
        var bakery = Bakery(game);
        var slots = OpenSlots(game);
        var xp = game.Service<IUserLevelProvider>().Level.Xp;
        ShowPopupMessage confirm = null;
        UpgradeFinishedMessage finished = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirm = m);
        game.Bus.Subscribe<UpgradeFinishedMessage>(m => finished = m);

        upgrades.StartUpgrade(bakery, upgrades.GetNextPossibleUpgradeForBuilding(bakery));
        Popup.Click(confirm);

        // 4700 is 5000 coins less the 300 price; the xp rises by 10, one more slot is open and no
        // further upgrade is offered.
        Assert.True(game.RunUntil(() => finished != null));
        Assert.Same(bakery.Owner, finished.Entity);
        Assert.Equal(4700, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Equal(xp + 10, game.Service<IUserLevelProvider>().Level.Xp);
        Assert.Equal(slots + 1, OpenSlots(game));
        Assert.Null(upgrades.GetNextPossibleUpgradeForBuilding(bakery));
        Assert.True(ServerUpgrade(game).Finished);
        OpensOnTheServer(game);
      }
    }

    [Fact]
    public void ARunningUpgradeIsFinishedForPremiumAndCompletedAtItsPin() {
      using (var game = Started()) {
        var upgrades = game.Service<IUpgradeManager>() as UpgradeManager;
        var bakery = Bakery(game);
        ShowPopupMessage confirm = null;
        BuyFinishUpgradeResponse paid = null;
        UpgradeFinishedMessage finished = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirm = m);
        game.Bus.Subscribe<PaymentSuccessMessage<BuyFinishUpgradeResponse>>(m => paid = m.Response);
        game.Bus.Subscribe<UpgradeFinishedMessage>(m => finished = m);
        upgrades.StartUpgrade(bakery, upgrades.GetNextPossibleUpgradeForBuilding(bakery));
        Popup.Click(confirm);
        Assert.True(game.RunUntil(() => upgrades.GetUpgradeForBuilding(bakery) != null));
        var upgrade = upgrades.GetUpgradeForBuilding(bakery);

        // FinishUpgrade opens its own popup, which confirm now holds.
        upgrades.FinishUpgrade(bakery, upgrade);
        Popup.Click(confirm);
        Assert.True(game.RunUntil(() => paid != null));
        // 95 is the data file's 100 premium less 5.
        Assert.Equal(95, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        var pins = bakery.Owner.GetModule<PinModule>();
        // Paying only makes the pin appear; the upgrade is completed when it is clicked.
        Assert.True(game.RunUntil(() => pins.VisiblePins.Any(p => p.PinType == "finish_upgrade")));
        pins.PinClicked("finish_upgrade");

        Assert.True(game.RunUntil(() => finished != null));
        Assert.True(upgrade.Finished);
        // Coins stay at 4700: finishing early costs premium only.
        Assert.Equal(4700, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        OpensOnTheServer(game);
      }
    }

    [Fact]
    public void TheBakerysUpgradeSlotShowsItsTwoMinutes() {
      using (var game = Started()) {
        // Builds the view model and the child objects it uses by hand, then activates it before
        // giving it the bakery.
        var component = Scene.Build<UpgradeComponentViewmodel>();
        component.UpgradeList = Scene.Build<VerticalLayoutGroup>(component.transform);
        var slot = Scene.Build<UpgradeSlotViewModel>(component.UpgradeList.transform);
        slot.Price = Scene.Build<PriceDisplayConfig>(slot.transform);
        slot.Lock = Scene.Build<LockComponent>(slot.transform);
        component.gameObject.SetActive(true);

        component.SetBuildingData(Bakery(game));

        // The two-minute duration of the data file, shown as minutes and zero-padded seconds.
        Assert.Equal("2m 00s", slot.Time.text);
      }
    }

    [Fact]
    public void WithTooLittleMoneyNoUpgradeStarts() {
      // 299 coins is one short of the 300 price.
      using (var game = Started(data => data.Replace("\"balance\": 5000", "\"balance\": 299"))) {
        var upgrades = game.Service<IUpgradeManager>();
        var bakery = Bakery(game);
        ShowPopupMessage popup = null;
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
        game.Bus.Subscribe<PaymentFailMessage<StartUpgradeResponse>>(m => failed = true);

        upgrades.StartUpgrade(bakery, upgrades.GetNextPossibleUpgradeForBuilding(bakery));
        Popup.Click(popup);

        // Checked without waiting: the failure is published while the confirmation is handled; no
        // upgrade exists and no coins were taken.
        Assert.True(failed);
        Assert.Equal("purchase_error_balance_default_title", popup.Data.Title);
        Assert.Null(upgrades.GetUpgradeForBuilding(bakery));
        Assert.Equal(299, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }

    [Fact]
    public void WithTooLittlePremiumARunningUpgradeIsNotFinished() {
      // 4 premium is one short of the 5 the finish costs.
      using (var game = Started(data => data.Replace("\"balance_premium\": 100", "\"balance_premium\": 4"))) {
        var upgrades = game.Service<IUpgradeManager>() as UpgradeManager;
        var bakery = Bakery(game);
        ShowPopupMessage popup = null;
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(m => popup = m);
        game.Bus.Subscribe<PaymentFailMessage<BuyFinishUpgradeResponse>>(m => failed = true);
        upgrades.StartUpgrade(bakery, upgrades.GetNextPossibleUpgradeForBuilding(bakery));
        Popup.Click(popup);
        Assert.True(game.RunUntil(() => upgrades.GetUpgradeForBuilding(bakery) != null));
        var upgrade = upgrades.GetUpgradeForBuilding(bakery);

        upgrades.FinishUpgrade(bakery, upgrade);
        // popup holds the finish confirmation here, the latest popup published.
        Popup.Click(popup);

        Assert.True(failed);
        Assert.Equal("purchase_error_balance_premium_title", popup.Data.Title);
        Assert.Equal(4, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        // The timer still runs on the client, and the server reports the upgrade unfinished.
        Assert.True(upgrade.Completion_Delta_Time.GetRemainingSeconds() > 0);
        Assert.False(ServerUpgrade(game).Finished);
      }
    }
  }
}
