/*
 * Drives a started park through its tending actions the way a player does: a context menu button
 * or a pin is clicked, the popup it opens is confirmed, and the game loop runs until the client's
 * data changes. Started rewrites the data file so timers count from the test's start, and it
 * subscribes the shared _popup field, which ClickAndConfirm clears before each click and then
 * waits on. Each test checks the premium or coin balance and, through ServerPark, the server's
 * copy of the park, so a change seen only on the client fails.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Wonder;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.User;
using Xunit;
using static GalsaNia.Tests.Game.Jobs.ParkJobTests;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>Tending the park: finishing for premium, selling, harvesting crops, a landmark's recharge, the wonder.</summary>
  public class TendingJobTests {
    /// <summary>
    /// Latest popup published on the bus after Started subscribed. It is null until one arrives,
    /// and when a payment fails, the error popup replaces the confirmation popup here.
    /// </summary>
    ShowPopupMessage _popup;

    /// <summary>The park started on the data file, changed as given, with "{now+N}" a unix time N seconds from now.</summary>
    GameRun Started(Func<string, string> changeData = null) {
      // Read once, so every placeholder in one data file counts from the same second: with now at
      // 1000000, "{now+1800}" becomes 1001800.
      var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
      // The caller's change runs before the placeholder replacement, so the texts the tests insert
      // may themselves hold placeholders; with no change the data file is used as it is.
      var game = StartPark(data => System.Text.RegularExpressions.Regex.Replace(changeData == null ? data : changeData(data), @"\{now\+(\d+)\}", m => (now + long.Parse(m.Groups[1].Value)).ToString()));
      // Subscribed only after the park has started, so popups published while starting are not
      // caught.
      game.Bus.Subscribe<ShowPopupMessage>(m => _popup = m);
      return game;
    }

    static int Balance(GameRun game, Currency currency) {
      return game.Service<IBalanceProvider>().Balance.GetBalance(currency);
    }

    /// <summary>Clicks the object's context menu button and confirms the popup it opens.</summary>
    void ClickAndConfirm(GameRun game, IContextMenuButtonProvider menu, string icon) {
      // Cleared first so the wait below ends only on the popup this click opens, not on one left
      // from an earlier step.
      _popup = null;
      // Single fails the test when no button, or more than one, carries the icon.
      menu.GetButtons().Single(b => b.Icon == icon).ClickDelegate(null);
      // RunUntil returns false when the popup never comes, so a missing confirmation fails here
      // instead of at a later assertion.
      Assert.True(game.RunUntil(() => _popup != null));
      Popup.Click(_popup);
    }

    // Plant 62 grows for half an hour more: 4 premium (finish_plant_fee) and 1 for the hour started.
    const string GrowingPlant = "\"completion_delta_time_at\": 2000000000";

    [Fact]
    public void AGrowingPlantIsFertilizedForPremium() {
      using (var game = Started(data => data.Replace(GrowingPlant, "\"completion_delta_time_at\": {now+1800}"))) {
        var plant = Entity<PlantDataProvider>(game, 62).GetModule<PlantDataProvider>();

        ClickAndConfirm(game, plant, "icon_fertilize");

        // The client's timer expiring shows the payment went through; the server's copy is checked
        // after it.
        Assert.True(game.RunUntil(() => plant.Data.completion_delta_time.Expired));
        Assert.Equal(100 - 5, Balance(game, Currency.Premium));
        Assert.True(ServerPark(game).plant.Single(p => p.id == 62).completion_delta_time.GetRemainingSeconds() <= 0);
        // The harvest pin is clicked right after the finish, and productions_left reaching 2 shows
        // the harvest was taken.
        ClickPin(game, plant.Owner, PlantDataProvider.PinHarvest);
        Assert.True(game.RunUntil(() => plant.Data.productions_left == 2));
      }
    }

    [Fact]
    public void AGrowingFieldIsFertilizedForTheSumOfItsPlantsPrices() {
      // A second timer in the data file is set to the same half hour, so two plants grow and the
      // field's price is 2 × 5 = 10 premium.
      using (var game = Started(data => data.Replace(GrowingPlant, "\"completion_delta_time_at\": {now+1800}").Replace("\"completion_delta_time_at\": 1700000000", "\"completion_delta_time_at\": {now+1800}"))) {
        var plant = Entity<PlantDataProvider>(game, 62).GetModule<PlantDataProvider>();

        ClickAndConfirm(game, plant, "icon_fertilize_all");

        Assert.True(game.RunUntil(() => plant.Data.completion_delta_time.Expired));
        Assert.Equal(100 - 2 * 5, Balance(game, Currency.Premium));
        // One confirmation pays for the whole field; afterwards every plant on the server has no
        // time left.
        Assert.All(ServerPark(game).plant, each => Assert.True(each.completion_delta_time.GetRemainingSeconds() <= 0));
      }
    }

    [Fact]
    public void WithTooLittlePremiumNoPlantIsFertilized() {
      // 4 premium is one short of the 5 the plant costs.
      using (var game = Started(data => data.Replace(GrowingPlant, "\"completion_delta_time_at\": {now+1800}").Replace("\"balance_premium\": 100", "\"balance_premium\": 4"))) {
        var plant = Entity<PlantDataProvider>(game, 62).GetModule<PlantDataProvider>();
        var failed = false;
        game.Bus.Subscribe<PaymentFailMessage<FinishPlantResponse>>(m => failed = true);

        ClickAndConfirm(game, plant, "icon_fertilize");

        // Checked without RunUntil: the failure is already published when ClickAndConfirm returns.
        Assert.True(failed);
        // _popup now holds the error popup that followed the confirmation; its title is a
        // localization key.
        Assert.Equal("purchase_error_balance_premium_title", _popup.Data.Title);
        Assert.Equal(4, Balance(game, Currency.Premium));
        Assert.False(plant.Data.completion_delta_time.Expired);
        // More than 1000 of the 1800 seconds left shows the server kept the timer, with room for
        // the test's own run time.
        Assert.True(ServerPark(game).plant.Single(p => p.id == 62).completion_delta_time.GetRemainingSeconds() > 1000);
      }
    }

    [Fact]
    public void ABabyIsFinishedWithSuperfoodAndGrowsUpAtItsPin() {
      // Inserts an adult time half an hour ahead right after the name of animal 31, which makes it
      // a baby.
      using (var game = Started(data => data.Replace("\"name\": \"Berta\",", "\"name\": \"Berta\", \"adult_date_delta_at\": {now+1800},"))) {
        var animal = Entity<AnimalDataProvider>(game, 31).GetModule<AnimalDataProvider>();
        Assert.True(animal.IsBaby);

        ClickAndConfirm(game, animal, "icon_superfood");

        // Superfood only makes the animal ready; it grows up when the "finish" pin is clicked,
        // after which the server clears adult_date_delta.
        Assert.True(game.RunUntil(() => animal.CanGrow));
        Assert.Equal(100 - 5, Balance(game, Currency.Premium));
        ClickPin(game, animal.Owner, "finish");
        Assert.True(game.RunUntil(() => ServerPark(game).animal.Single(a => a.id == 31).adult_date_delta == null));
        Assert.False(animal.IsBaby);
      }
    }

    [Fact]
    public void ABuildingUnderConstructionIsFinishedForPremiumAndCompletedAtItsPin() {
      // Appends construction fields to the building with cur_max_production 3, putting building 11
      // under construction for half an hour.
      using (var game = Started(data => data.Replace("\"cur_max_production\": 3", "\"cur_max_production\": 3, \"completed\": false, \"completion_time_delta_at\": {now+1800}, \"acceleration_time_delta_at\": {now+0}"))) {
        var bakery = Entity<BuildingDataProvider>(game, 11).GetModule<BuildingDataProvider>();
        Assert.True(bakery.Data.UnderConstruction);

        ClickAndConfirm(game, bakery, "icon_building_finish");

        // The premium finish ends construction on the client; completion on the server needs the
        // FINISH_BUILDING pin click after it.
        Assert.True(game.RunUntil(() => !bakery.Data.UnderConstruction));
        Assert.Equal(100 - 5, Balance(game, Currency.Premium));
        ClickPin(game, bakery.Owner, BuildingDataProvider.FINISH_BUILDING);
        Assert.True(game.RunUntil(() => ServerPark(game).building.Single(b => b.id == 11).Completed));
      }
    }

    [Fact]
    public void ATreeIsSoldForThePriceItsPopupShows() {
      using (var game = Started()) {
        // Places card 171 as a new tree at cell (56, 64); the entity is used only once the server
        // has confirmed the placement.
        var mode = Place(game, game.Service<ICardManager>().GetCard(171), Cell.GetCell(56, 64));
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        var tree = mode.Entity.GetModule<PlantDataProvider>();
        // It grows for its grow_duration of an hour.
        Assert.InRange(tree.Data.completion_delta_time.GetRemainingSeconds(), 3590, 3600);
        // Read after the placement, so the expected balance is this value plus the sale price
        // only.
        var coins = Balance(game, Currency.Default);

        ClickAndConfirm(game, tree, "icon_sell_n");

        // The apple tree's card costs 10 coins; plant_sell_factor 1.
        Assert.Equal(10, tree.GetDirectSellPrice().Price);
        Assert.True(game.RunUntil(() => Balance(game, Currency.Default) == coins + 10));
        // The tree is gone both from the client's park and from the server's plant list.
        Assert.DoesNotContain(mode.Entity, Park(game).GetEntities());
        Assert.DoesNotContain(ServerPark(game).plant, p => p.id == tree.Id);
      }
    }

    [Fact]
    public void AnAnimalIsSoldForThePriceItsPopupShows() {
      using (var game = Started()) {
        var entity = Entity<AnimalDataProvider>(game, 32);
        var bruno = entity.GetModule<AnimalDataProvider>();

        ClickAndConfirm(game, bruno, "icon_sell_n");

        // 150, raised by the happiness factor 1 and the level factor 1 of its level 2.
        Assert.Equal(450, bruno.GetDirectSellPrice().Price);
        // 5000 is the coin balance of the data file; the sale adds the 450 shown in the popup.
        Assert.True(game.RunUntil(() => Balance(game, Currency.Default) == 5000 + 450));
        Assert.DoesNotContain(entity, Park(game).GetEntities());
        Assert.DoesNotContain(ServerPark(game).animal, a => a.id == 32);
      }
    }

    [Fact]
    public void ACropIsHarvestedTwiceInARow() {
      using (var game = Started()) {
        var products = game.Service<IProductManager>();
        var crop = Entity<PlantDataProvider>(game, 61).GetModule<PlantDataProvider>();
        // Stock of product 1 before harvesting, so the gain is measured from whatever amount the
        // data file holds.
        var wheat = products.GetProductCount(1);

        ClickPin(game, crop.Owner, PlantDataProvider.PinHarvest);
        Assert.True(game.RunUntil(() => crop.Data.productions_left == 2));
        // The second harvest is clicked only after the first has updated productions_left, so it
        // does not act on the old count.
        ClickPin(game, crop.Owner, PlantDataProvider.PinHarvest);

        Assert.True(game.RunUntil(() => crop.Data.productions_left == 1));
        // Two harvests add 4 units of product 1, and the server keeps the same productions_left of
        // 1.
        Assert.Equal(wheat + 4, products.GetProductCount(1));
        Assert.Equal(1, ServerPark(game).plant.Single(p => p.id == 61).productions_left);
      }
    }

    [Fact]
    public void AnEmptyWindmillIsRechargedForPremiumAndItsRewardCollected() {
      using (var game = Started(data => data.Replace("\"charges_left\": 3,", "\"charges_left\": 0,"))) {
        var windmill = Entity<LandmarkDataProvider>(game, 81);
        var landmark = windmill.GetModule<LandmarkDataProvider>();

        _popup = null;
        // The recharge is reached by a pin here, not a context menu button, so the click and
        // confirmation of ClickAndConfirm are done by hand.
        ClickPin(game, windmill, "shop_half_empty");
        Assert.True(game.RunUntil(() => _popup != null));
        Popup.Click(_popup);

        // One wait for both: the charges are back at 3 and exactly 5 premium was taken.
        Assert.True(game.RunUntil(() => landmark.Data.Charges == 3 && Balance(game, Currency.Premium) == 100 - 5));
        // The star button collects one reward: 50 coins, leaving 2 charges on the server.
        windmill.GetModule<IContextMenuButtonProvider>().GetButtons().Single(b => b.Icon == "pin_icon_star").ClickDelegate(null);
        Assert.True(game.RunUntil(() => Balance(game, Currency.Default) == 5000 + 50));
        Assert.Equal(2, ServerPark(game).landmark.Single().Charges);
      }
    }

    [Fact]
    public void AnEmptyWindmillIsRechargedFromItsContextMenu() {
      using (var game = Started(data => data.Replace("\"charges_left\": 3,", "\"charges_left\": 0,"))) {
        var landmark = Entity<LandmarkDataProvider>(game, 81).GetModule<LandmarkDataProvider>();

        ClickAndConfirm(game, landmark, "icon_currency_normal");

        Assert.True(game.RunUntil(() => landmark.Data.Charges == 3 && Balance(game, Currency.Premium) == 100 - 5));
      }
    }

    [Fact]
    public void AWonderIsRefilledForPremiumChargesAndIsHarvestedForItsProductAndXp() {
      // A zero charge duration lets the wonder be harvested right after it is filled, without
      // waiting for a charge to run.
      using (var game = Started(data => data.Replace("\"charge_duration\": 60,", "\"charge_duration\": 0,"))) {
        var products = game.Service<IProductManager>();
        var level = game.Service<IUserLevelProvider>();
        // Places card 172 as a wonder at cell (64, 56) and waits for the server before using it.
        var mode = Place(game, game.Service<ICardManager>().GetCard(172), Cell.GetCell(64, 56));
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        var wonder = mode.Entity.GetModule<DecorationDataProvider>();
        var wheat = products.GetProductCount(1);
        var xp = level.Level.Xp;

        _popup = null;
        // Filling opens a premium confirmation; once it is clicked, charge_completion_delta is set
        // and 5 premium is taken.
        ClickPin(game, wonder.Owner, WonderModule.PIN_TYPE_FILL);
        Assert.True(game.RunUntil(() => _popup != null));
        Popup.Click(_popup);
        Assert.True(game.RunUntil(() => wonder.Data.charge_completion_delta != null));
        Assert.Equal(100 - 5, Balance(game, Currency.Premium));
        ClickPin(game, wonder.Owner, WonderModule.PIN_TYPE_HARVEST);

        // The harvest gives one unit of product 1 and 15 xp and clears the charge on both the
        // client and the server.
        Assert.True(game.RunUntil(() => products.GetProductCount(1) == wheat + 1));
        Assert.Equal(xp + 15, level.Level.Xp);
        Assert.Null(wonder.Data.charge_completion_delta);
        Assert.Null(ServerPark(game).decoration.Single(d => d.id == wonder.Id).charge_completion_delta);
      }
    }

    [Fact]
    public void ADryPlantDecorationIsWateredAtItsPinForItsXp() {
      // A dry decoration 91 of prototype 5, with water and food at 0, placed first in the
      // decoration list.
      var sunflowers = "\"decoration\": [{\"id\": 91, \"decoration_id\": 5, \"cell_x\": 64, \"cell_y\": 56, \"flipped\": false, \"current_water\": 0, \"current_food\": 0},";
      // The count of 1 changes only the first "decoration": [ in the data file.
      using (var game = Started(data => new System.Text.RegularExpressions.Regex("\"decoration\": \\[").Replace(data, sunflowers, 1))) {
        var level = game.Service<IUserLevelProvider>();
        var decoration = Entity<DecorationDataProvider>(game, 91).GetModule<DecorationDataProvider>();
        var xp = level.Level.Xp;

        ClickPin(game, decoration.Owner, "water_plants");

        // Checked without waiting: the client sets the water to 100 as the pin is clicked, and the
        // server catches up in the loop below, which also yields 2 xp.
        Assert.Equal(100, decoration.Data.current_water);
        Assert.True(game.RunUntil(() => ServerPark(game).decoration.Single(d => d.id == 91).current_water == 100));
        Assert.Equal(xp + 2, level.Level.Xp);
      }
    }
  }
}
