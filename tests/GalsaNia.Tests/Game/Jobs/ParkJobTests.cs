/*
 * End-to-end tests of park interactions: placing, moving, storing and bulldozing objects, watering
 * and harvesting plants, clearing debris and collecting a landmark's reward. StartPark builds a
 * started run plus the scene objects that park input needs. Place, ClickPin and StartCleaning
 * repeat what the card bar, the pins and the context menus do. After each action a test waits on
 * the client's state, such as confirmation flags, entity lists or balances. It then calls
 * ServerPark to fetch the park back through the game's park service, so both the client state and
 * the stored state are checked.
 */
using System.Linq;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using Galsania.Quatatia.Modules.Bulldozer;
using GalsaNia.Assets.Quatatia.Park.Debris;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class ParkJobTests {
    /// <summary>
    /// Starts the game until the park is handled, with the park view the scene holds (its event
    /// system, main camera looking down on the park, and input component).
    /// </summary>
    internal static GameRun StartPark(System.Func<string, string> changeData = null) {
      // changeData goes to the run. As these tests use it, it replaces text in the JSON start
      // data, which sets up cases such as a small warehouse or a low balance.
      var game = GameRun.Started(new GameRun(changeData));
      // Assigned as EventSystem.current so that code reading the current event system finds this
      // one.
      EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
      var view = new GameObject("Park");
      // The MainCamera tag lets Camera.main find this camera.
      var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
      // Placed at (60, 10, -60) and turned 90 degrees about x, so the camera looks straight down.
      camera.transform.position = new Vector3(60, 10, -60);
      camera.transform.rotation = Quaternion.Euler(90, 0, 0);
      view.AddComponent<ParkInputComponent>().MainCamera = camera;
      return game;
    }

    internal static IEntityManager Park(GameRun game) {
      return game.Service<IInstanceManager>().Own.EntityManager;
    }

    /// <summary>
    /// The park as the server now holds it, read through the game's own park service.
    /// </summary>
    internal static GetCompleteParkOfUserResponse ServerPark(GameRun game) {
      GetCompleteParkOfUserResponse park = null;
      // The own park's user id picks the park that the service returns.
      var userId = game.Service<IInstanceManager>().Own.ParkManager.ParkData.user_id;
      // The call answers through its callback, and RunUntil steps the game until park is filled;
      // the assert fails the test if no answer comes.
      game.Service<ParkService>().getCompleteParkOfUser.Call(answer => park = answer, null, userId);
      Assert.True(game.RunUntil(() => park != null));
      return park;
    }

    /// <summary>
    /// Starts the card's placement mode as the card bar does, points at the cell and presses the
    /// placement's confirm button.
    /// </summary>
    internal static CardPlacementInputmode Place(GameRun game, ICard card, Cell cell) {
      var input = game.Service<IInputManager>();
      var factories = game.Service<IFactoryManager>();
      // Plant cards get the plant placement mode and every other card type gets the general one,
      // as the card bar chooses.
      var mode = card.type == CardType.Plant ? new PlantPlacementInputMode(card, factories, false) : new CardPlacementInputmode(card, factories, false);
      input.StartInputMode(mode);
      // The condition is never true, so this only advances the game by 0.1 and the mode is active
      // before a cell is injected.
      game.RunUntil(() => false, 0.1);
      // Sets the pointed-at cell, then Confirm stops the mode as its confirm button does. The mode
      // is returned so callers can wait on its server confirmation and read its entity.
      input.InjectCurrentCell(cell);
      input.StopInputMode(InputModeStop.Confirm);
      return mode;
    }

    [Fact]
    public void ADecorationCardIsPlacedOnAFreeCell() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();

        var mode = Place(game, cards.GetCard(103), Cell.GetCell(64, 56));

        // A cleared WaitingForServerConfirmation does not show success by itself, so the next
        // lines also check IsServerKnown and the park's decoration list.
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        var placed = mode.Entity.GetModule<DecorationDataProvider>();
        Assert.True(placed.IsServerKnown);
        Assert.Same(mode.Entity, Park(game).GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Single(e => e.GetModule<DecorationDataProvider>().Id == placed.Id));
        // The placement used one card. The refused placement in the next test leaves 2, so 1 is
        // left here.
        Assert.Equal(1, cards.GetCard(103).Count);
        // The stored decoration is found by the client's id and must sit on the chosen cell.
        var server = ServerPark(game).decoration.Single(d => d.id == placed.Id);
        Assert.Equal(64, server.cell_x);
        Assert.Equal(56, server.cell_y);
      }
    }

    [Fact]
    public void ABlockedCellRefusesThePlacement() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();

        // The bulldozer test clears decoration 51 from (60, 50), so placing there is refused.
        var mode = Place(game, cards.GetCard(103), Cell.GetCell(60, 50));

        // A refused placement has no confirmation to wait on, so a fixed 0.5 wait lets any request
        // go out before the checks.
        game.RunUntil(() => false, 0.5);
        Assert.False(mode.WaitingForServerConfirmation);
        Assert.DoesNotContain(mode.Entity, Park(game).GetEntities());
        Assert.Equal(2, cards.GetCard(103).Count);
        // The server still holds only its one decoration, and card 103 kept its 2.
        Assert.Single(ServerPark(game).decoration);
      }
    }

    [Fact]
    public void APlantCardIsPlantedOnAFreeCell() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();

        var mode = Place(game, cards.GetCard(107), Cell.GetCell(56, 64));

        // As with the decoration, the wait ends on the server's answer; IsServerKnown and the
        // plant list then show that it was accepted.
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        var placed = mode.Entity.GetModule<PlantDataProvider>();
        Assert.True(placed.IsServerKnown);
        Assert.Contains(mode.Entity, Park(game).GetEntitiesOfType(GameEntityTypeZoo.PLANTS));
        Assert.Equal(4, cards.GetCard(107).Count);
        var server = ServerPark(game).plant.Single(p => p.id == placed.Id);
        Assert.Equal(56, server.cell_x);
        Assert.Equal(64, server.cell_y);
      }
    }

    /// <summary>
    /// Finds the one park entity that carries module T with the given id; Single fails the test if
    /// none or several match. It returns the entity, so callers fetch the module again when they
    /// need it.
    /// </summary>
    internal static GameEntity Entity<T>(GameRun game, int id) where T : ParkObjectDataProvider {
      return Park(game).GetEntities().Single(e => e.HasModule<T>() && e.GetModule<T>().Id == id);
    }

    [Fact]
    public void AMovedObjectStandsAtItsNewCell() {
      using (var game = StartPark()) {
        var input = game.Service<IInputManager>();
        var decoration = Entity<DecorationDataProvider>(game, 51);

        // The context menu's move button.
        var mode = new MoveEntityInputMode(decoration, false, null, false, 1, false);
        // Same start, wait, inject and confirm sequence as Place, but with a move mode for
        // decoration 51.
        input.StartInputMode(mode);
        game.RunUntil(() => false, 0.1);
        input.InjectCurrentCell(Cell.GetCell(64, 52));
        input.StopInputMode(InputModeStop.Confirm);

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        // After confirmation the decoration sits on the new cell and its state is Default again.
        Assert.Equal(Cell.GetCell(64, 52), decoration.Spatial.Cell);
        Assert.Equal(GameEntityState.Default, decoration.CurrentState);
        var server = ServerPark(game).decoration.Single(d => d.id == 51);
        Assert.Equal(64, server.cell_x);
        Assert.Equal(52, server.cell_y);
      }
    }

    [Fact]
    public void ADecorationPutAwayGoesBackToTheInventory() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var decoration = Entity<DecorationDataProvider>(game, 51);

        // The "einlagern" context menu button is clicked with a null argument.
        decoration.GetModule<IContextMenuButtonProvider>().GetButtons().Single(b => b.Icon == "einlagern").ClickDelegate(null);

        Assert.True(game.RunUntil(() => !Park(game).GetEntities().Contains(decoration)));
        // Storing gives the card back, so card 103 goes from 2 to 3.
        Assert.Equal(3, cards.GetCard(103).Count);
        Assert.Empty(ServerPark(game).decoration);
      }
    }

    [Fact]
    public void TheBulldozerClearsTheDecorationsUnderIt() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var input = game.Service<IInputManager>();
        var decoration = Entity<DecorationDataProvider>(game, 51);

        var mode = new BulldozerInputMode(cards.GetCard(110), false);
        input.StartInputMode(mode);
        // The up event at (60, 50) picks the cell to clear, and Confirm finishes the mode.
        input.InjectUp(Cell.GetCell(60, 50));
        input.StopInputMode(InputModeStop.Confirm);

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        Assert.DoesNotContain(decoration, Park(game).GetEntities());
        // The single bulldozer card is used up, and the cleared decoration's card comes back, so
        // card 103 goes from 2 to 3.
        Assert.Equal(0, cards.GetCard(110).Count);
        Assert.Equal(3, cards.GetCard(103).Count);
        Assert.Empty(ServerPark(game).decoration);
      }
    }

    /// <summary>
    /// Waits for the entity's pin and clicks it, as the pin's button does.
    /// </summary>
    internal static void ClickPin(GameRun game, GameEntity entity, string pin) {
      var pins = entity.GetModule<PinModule>();
      // Waits until the pin is among the visible pins, so the click is made only once the entity
      // offers it.
      Assert.True(game.RunUntil(() => pins.VisiblePins.Any(p => p.PinType == pin)));
      pins.PinClicked(pin);
    }

    [Fact]
    public void WateringAGrowingPlantShortensItsGrowth() {
      using (var game = StartPark()) {
        var plant = Entity<PlantDataProvider>(game, 62).GetModule<PlantDataProvider>();
        // Remaining growth seconds, read before watering.
        var before = plant.Data.completion_delta_time.GetRemainingSeconds();

        ClickPin(game, plant.Owner, PlantDataProvider.PinWater);

        // water_speedup is scaled by 60 into seconds; a value of 10, for example, gives 600.
        var speedup = plant.Template.water_speedup * 60;
        // The remaining time must drop by the speedup. The 5-second slack below covers time
        // passing between the two reads.
        Assert.InRange(plant.Data.completion_delta_time.GetRemainingSeconds(), before - speedup - 5, before - speedup);
        Assert.False(plant.Data.next_acc_delta_time.Expired);
        // Waits until the water pin is gone and the server's remaining time has dropped by more
        // than 5 seconds, so the stored value is read only after the server has taken the
        // watering.
        Assert.True(game.RunUntil(() => plant.Owner.GetModule<PinModule>().VisiblePins.All(p => p.PinType != PlantDataProvider.PinWater) && ServerPark(game).plant.Single(p => p.id == 62).completion_delta_time.GetRemainingSeconds() < before - 5));
        var server = ServerPark(game).plant.Single(p => p.id == 62);
        // The server's value gets 5 seconds of slack on either side of the expected time.
        Assert.InRange(server.completion_delta_time.GetRemainingSeconds(), before - speedup - 5, before - speedup + 5);
      }
    }

    [Fact]
    public void AGrownPlantIsHarvestedIntoTheWarehouse() {
      using (var game = StartPark()) {
        var products = game.Service<GalsaNia.Quatatia.Modules.Items.Products.IProductManager>();
        var plant = Entity<PlantDataProvider>(game, 61).GetModule<PlantDataProvider>();
        // Wheat, product 1, counted before the harvest.
        var wheat = products.GetProductCount(1);

        ClickPin(game, plant.Owner, PlantDataProvider.PinHarvest);

        // One harvest takes the plant's productions from 3 to 2 and adds 2 wheat.
        Assert.True(game.RunUntil(() => plant.Data.productions_left == 2));
        Assert.Equal(wheat + 2, products.GetProductCount(1));
        Assert.Equal(2, ServerPark(game).plant.Single(p => p.id == 61).productions_left);
        // RefreshWarehouse reloads the counts. After a 1-unit wait the 2 wheat must still be
        // there, so the harvest was stored and not only counted on the client.
        products.RefreshWarehouse();
        game.RunUntil(() => false, 1);
        Assert.Equal(wheat + 2, products.GetProductCount(1));
      }
    }

    [Fact]
    public void AFullWarehouseTakesNoHarvest() {
      // The start data's warehouse_space is cut from 100 to 14, which this test expects to leave
      // no room for the harvest.
      using (var game = StartPark(data => data.Replace("\"warehouse_space\": 100,", "\"warehouse_space\": 14,"))) {
        var products = game.Service<GalsaNia.Quatatia.Modules.Items.Products.IProductManager>();
        var plant = Entity<PlantDataProvider>(game, 61).GetModule<PlantDataProvider>();

        ClickPin(game, plant.Owner, PlantDataProvider.PinHarvest);

        // A refused harvest has nothing to wait on. After a fixed wait, the productions, the
        // wheat, the harvest pin and the server's value must all be unchanged.
        game.RunUntil(() => false, 1);
        Assert.Equal(3, plant.Data.productions_left);
        Assert.Equal(10, products.GetProductCount(1));
        Assert.Contains(plant.Owner.GetModule<PinModule>().VisiblePins, p => p.PinType == PlantDataProvider.PinHarvest);
        Assert.Equal(3, ServerPark(game).plant.Single(p => p.id == 61).productions_left);
      }
    }

    [Fact]
    public void AButtonsAndAHarvestsSoundsArePlayedOnTheStartObject() {
      // Console.Error is swapped for a StringWriter so that a missing-clip message can be
      // searched; finally puts the old writer back even when an assert fails.
      var errors = System.Console.Error;
      var log = new System.IO.StringWriter();
      System.Console.SetError(log);
      try {
        using (var game = StartPark()) {
          var sounds = game.Service<GalsaNia.Quatatia.Modules.Sound.SoundRepository>();
          // The checks look for the clips on the AudioSources of the Bootstrap object.
          var sources = Bootstrap.Instance.GetComponents<AudioSource>();
          var button = new GameObject("Ok").AddComponent<UnityEngine.UI.Button>();
          button.gameObject.AddComponent<GalsaNia.Quatatia.Modules.Sound.PlayUISound>().Sound = "click01";

          // Invoking onClick and then running one PlayerLoop frame lets PlayUISound play "click01"
          // before the sources are checked.
          button.onClick.Invoke();
          PlayerLoop.Frame();
          Assert.Contains(sources, each => each.clip == sounds.GetEntry("click01"));

          // A harvest pin click must play the "place_plant" clip on the same sources.
          ClickPin(game, Entity<PlantDataProvider>(game, 61), PlantDataProvider.PinHarvest);
          PlayerLoop.Frame();
          Assert.Contains(sources, each => each.clip == sounds.GetEntry("place_plant"));
          Assert.DoesNotContain("Audioclip not found", log.ToString());
        }
      } finally {
        System.Console.SetError(errors);
      }
    }

    [Fact]
    public void FinishedDebrisIsClearedForItsXp() {
      // Adds a completion_delta_time_at value to debris 1 in the start data, so debris 71 loads
      // with its completion time already set and can be cleared.
      using (var game = StartPark(data => data.Replace("\"debris_id\": 1,", "\"debris_id\": 1, \"completion_delta_time_at\": 1700000000,"))) {
        var level = game.Service<IUserLevelProvider>();
        var debris = Entity<DebrisDataProvider>(game, 71);
        var xp = level.Level.Xp;

        ClickPin(game, debris, "remove_debris");

        Assert.True(game.RunUntil(() => !Park(game).GetEntities().Contains(debris)));
        // Clearing finished debris adds 5 xp.
        Assert.Equal(xp + 5, level.Level.Xp);
        Assert.Empty(ServerPark(game).debris);
      }
    }

    /// <summary>
    /// Clicks the debris' context menu button and taps the popup's coin price.
    /// </summary>
    private static void StartCleaning(GameRun game, DebrisDataProvider debris) {
      GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage popup = null;
      // Only popups sent by a StartCleaningDebrisRequest are kept, so other popups during the run
      // cannot satisfy the wait.
      game.Bus.Subscribe<GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage>(m => { if (m.Sender is GalsaNia.Assets.Quatatia.Park.Debris.Payment.StartCleaningDebrisRequest) popup = m; });
      debris.GetButtons().Single(b => b.Icon == "icon_remove_debris").ClickDelegate(null);
      Assert.True(game.RunUntil(() => popup != null));
      // Button 0 is the coin price.
      Popup.Click(popup, 0);
    }

    [Fact]
    public void DebrisCleaningStartsForItsPriceAndRunsItsMinutes() {
      using (var game = StartPark()) {
        var balance = game.Service<IBalanceProvider>();
        var debris = Entity<DebrisDataProvider>(game, 71).GetModule<DebrisDataProvider>();

        StartCleaning(game, debris);

        // The stone cleans for 30 minutes, for 20 coins.
        Assert.True(game.RunUntil(() => debris.CompletionTime != null));
        // The 5000 at start minus the 20-coin price.
        Assert.Equal(4980, balance.Balance.GetBalance(Currency.Default));
        // 1800 seconds are the 30 minutes. The 10-second range allows for the time spent waiting.
        Assert.InRange(debris.CompletionTime.GetRemainingSeconds(), 1790, 1800);
        Assert.False(debris.Finished);
        Assert.InRange(ServerPark(game).debris.Single().completion_delta_time.GetRemainingSeconds(), 1790, 1800);
      }
    }

    [Fact]
    public void DebrisCleaningIsNotStartedWithTooLittleMoney() {
      // The balance is cut from 5000 to 10, below the 20-coin price.
      using (var game = StartPark(data => data.Replace("\"balance\": 5000,", "\"balance\": 10,"))) {
        var debris = Entity<DebrisDataProvider>(game, 71).GetModule<DebrisDataProvider>();

        StartCleaning(game, debris);

        // A refused start gives nothing to wait on. After a fixed wait the completion time, the 10
        // coins and the server's debris must all be unchanged.
        game.RunUntil(() => false, 1);
        Assert.Null(debris.CompletionTime);
        Assert.Equal(10, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Null(ServerPark(game).debris.Single().completion_delta_time);
      }
    }

    [Fact]
    public void ALandmarksRewardIsCollected() {
      using (var game = StartPark()) {
        var balance = game.Service<IBalanceProvider>();
        var landmark = Entity<LandmarkDataProvider>(game, 81);
        // The landmark's collect button, picked by its star icon, has to be enabled before it is
        // clicked.
        var collect = landmark.GetModule<IContextMenuButtonProvider>().GetButtons().Single(b => b.Icon == "pin_icon_star");
        Assert.True(collect.Enabled);

        collect.ClickDelegate(null);

        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Default) != 5000));
        // After the first change, a further 1-unit wait lets any second booking appear before the
        // check: 5000 plus the 50 reward.
        game.RunUntil(() => false, 1);
        Assert.Equal(5050, balance.Balance.GetBalance(Currency.Default));
        // Collecting uses one charge, leaving 2 on both the client and the server.
        Assert.Equal(2, landmark.GetModule<LandmarkDataProvider>().Data.Charges);
        Assert.Equal(2, ServerPark(game).landmark.Single().Charges);
      }
    }
  }
}
