using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.ViewModels;
using GalsaNia.Assets.Quatatia.Modules.Expansion;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using Galsania.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Input.Scripts;
using Galsania.Quatatia.Modules.Bulldozer;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GalsaNia.Tests.Game.Jobs.ParkJobTests;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>
  /// Prices are checked as differences from the data file's starting balance of 5000 coins.
  /// AnExpansionIsRefusedWithTooLittleMoney lowers that balance to 500 by replacing text in the
  /// data.
  /// </summary>
  public class BuildingJobTests {
    [Fact]
    public void TwoAnimalsPlacedIntoTheEnclosureTakeTheGenderItLacks() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        // Read before either placement, so the equality check later shows that every confirmation
        // these placements opened has been closed again.
        var open = MoveEntityInputMode.OpenServerConfirmations;

        // Berta and Bruno live there: the first cow is a cow (the tie), the second a bull.
        var first = Place(game, cards.GetCard(105), Cell.GetCell(57, 53));
        // The second placement starts only after the first is confirmed, so the gender the
        // enclosure lacks is judged with the first cow already counted.
        Assert.True(game.RunUntil(() => !first.WaitingForServerConfirmation));
        var second = Place(game, cards.GetCard(105), Cell.GetCell(59, 53));
        Assert.True(game.RunUntil(() => !second.WaitingForServerConfirmation));

        // The same order as the placements, so the first expected gender belongs to the first
        // animal placed.
        var animals = new[] { first, second }.Select(each => each.Entity.GetModule<AnimalDataProvider>()).ToArray();
        Assert.Equal(new[] { AnimalGender.FEMALE, AnimalGender.MALE }, animals.Select(each => each.Gender));
        // 21 is the enclosure instance that both cells lie in;
        // AnEnclosureIsExtendedByItsAttachmentCard looks up the same id as the meadow.
        Assert.All(animals, each => Assert.Equal(21, each.Data.enclosure_instance_id));
        Assert.Equal(0, cards.GetCard(105).Count);
        // Nothing is left waiting: the card bar may start the next placement.
        Assert.Equal(open, MoveEntityInputMode.OpenServerConfirmations);
        // Both animals together take 300 coins off the 5000.
        Assert.Equal(5000 - 300, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        // The server's records are ordered by id so the comparison does not depend on the order
        // the server lists them in.
        var server = ServerPark(game).animal.Where(each => animals.Any(animal => animal.Id == each.id)).OrderBy(each => each.id).ToArray();
        Assert.Equal(new[] { "female", "male" }, server.Select(each => each.Gender.TypeString));
        Assert.All(server, each => Assert.Equal(21, each.enclosure_instance_id));
      }
    }

    [Fact]
    public void ALandmarkIsPlacedForItsPrice() {
      using (var game = StartPark()) {
        // Read before placing, as in the animal test, to show afterwards that no confirmation was
        // left open.
        var open = MoveEntityInputMode.OpenServerConfirmations;
        var mode = Place(game, game.Service<ICardManager>().GetCard(111), Cell.GetCell(64, 52));

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        Assert.Equal(open, MoveEntityInputMode.OpenServerConfirmations);
        var placed = mode.Entity.GetModule<LandmarkDataProvider>();
        Assert.True(placed.IsServerKnown);
        Assert.Equal(3, placed.Data.Charges);
        // The landmark's price of 800 coins is taken from the 5000.
        Assert.Equal(5000 - 800, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        var server = ServerPark(game).landmark.Single(each => each.id == placed.Id);
        // The server keeps the cell the landmark was placed on: 64, 52.
        Assert.Equal(new[] { 64, 52 }, new[] { server.cell_x, server.cell_y });
      }
    }

    [Fact]
    public void ALandmarkPastItsCardsBuildLimitIsRefused() {
      // Lowers the card's build limit from 2 to 1 in the data's text. The match needs the exact
      // spacing and comma; if they differ, the data is left unchanged.
      using (var game = StartPark(data => data.Replace("\"max_build_amount\": 2,", "\"max_build_amount\": 1,"))) {
        var mode = Place(game, game.Service<ICardManager>().GetCard(111), Cell.GetCell(64, 52));

        // The server's refusal also ends the wait for confirmation, so this wait does not by
        // itself show whether the placement was accepted.
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        // The condition never holds, so this just runs frames for half a second of real time,
        // giving the client time to remove the refused entity; the false result is ignored.
        game.RunUntil(() => false, 0.5);
        Assert.DoesNotContain(mode.Entity, Park(game).GetEntities());
        // The balance stays at 5000: nothing was charged for the refused landmark.
        Assert.Equal(5000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        // The server's park still holds only the one landmark it already had, which is why a limit
        // of 1 refuses this one.
        Assert.Single(ServerPark(game).landmark);
      }
    }

    /// <summary>
    /// Taps the entity's view as the park's input component takes it (the scene's sprite
    /// raycaster finds no sprite here, so the tapped view is handed in).
    /// </summary>
    private static void Tap(GameEntity entity) {
      var park = ParkInputComponent.Instance;
      // A raycaster is added only when the park has none, so later taps reuse the one the first
      // tap created.
      park.SpriteRaycaster = park.SpriteRaycaster ?? new GameObject("Raycaster").AddComponent<SpriteRaycaster>();
      // Each tap makes a new view object that is bound to the tapped entity.
      var view = new GameObject(entity.ToString()).AddComponent<VisualGameEntityBinding>();
      view.Entity = entity;
      // The tapped object is handed in as pointerEnter, where the park's input component looks for
      // the view.
      park.OnPointerClick(new PointerEventData(EventSystem.current) { pointerEnter = view.gameObject });
    }

    [Fact]
    public void TappingABuildingADecorationAnEnclosureOrItsBarnOpensItsMenu() {
      using (var game = StartPark()) {
        var shown = new List<ShowContextMenuMessage>();
        game.Bus.Subscribe<ShowContextMenuMessage>(shown.Add);
        // Ids 11, 51, 21 and 42 pick a building, a decoration, an enclosure and its barn. This
        // order is compared with the order the menus were shown in.
        var tapped = new[] { Entity<BuildingDataProvider>(game, 11), Entity<DecorationDataProvider>(game, 51), Entity<EnclosureDataProvider>(game, 21), Entity<EnclosureObjectDataProvider>(game, 42) };

        foreach (var entity in tapped) {
          // Each tap waits until the park input is not Locked, so the taps are taken one after
          // another in the order listed.
          Assert.True(game.RunUntil(() => !ParkInputComponent.Instance.Locked));
          Tap(entity);
        }

        // There is one menu per tap, in tap order; a missing or extra message breaks the equality.
        Assert.Equal(tapped, shown.Select(each => each.Entity));
        // Each provider names ContextMenuBase as the type of menu to show.
        Assert.All(shown, each => Assert.Equal(typeof(ContextMenuBase), each.ContextMenuProvider.GetContextMenu()));
        // The menu's buttons, gathered as the context menu manager does.
        Assert.All(shown, each => Assert.NotEmpty(each.Entity.GetModules<IContextMenuButtonProvider>().SelectMany(provider => provider.GetButtons()).ToList()));
      }
    }

    [Fact]
    public void TheBulldozerClearsOnlyItsCardsAreaOnClientAndServer() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var input = game.Service<IInputManager>();
        // A decoration from card 103 one cell diagonally away from 60, 50. It must survive the
        // one-cell bulldozer.
        var neighbour = Place(game, cards.GetCard(103), Cell.GetCell(61, 51));
        Assert.True(game.RunUntil(() => !neighbour.WaitingForServerConfirmation));

        // dimension_bulldozer 1: the one cell pointed at.
        var mode = new BulldozerInputMode(cards.GetCard(110), false);
        input.StartInputMode(mode);
        // An up on a cell is what points the bulldozer at it; Confirm then sends the clearing to
        // the server.
        input.InjectUp(Cell.GetCell(60, 50));
        input.StopInputMode(InputModeStop.Confirm);

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        // Only the neighbour's id is left among the client's decorations: whatever stood on 60, 50
        // is gone, and the cell next to it is untouched.
        var left = Park(game).GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Select(each => each.GetModule<DecorationDataProvider>().Id);
        Assert.Equal(new[] { neighbour.Entity.GetModule<DecorationDataProvider>().Id }, left);
        Assert.Equal(2, cards.GetCard(103).Count);
        // The server's decorations match the client's, both in ids and in order.
        Assert.Equal(left, ServerPark(game).decoration.Select(each => each.id));
      }
    }

    [Fact]
    public void AnNpcIsPlacedUsedForItsRewardAndStoredBackAsItsCard() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var balance = game.Service<IBalanceProvider>();
        // Starting the mode places the NPC entity at once; the entity is read from the mode
        // straight after.
        var mode = new NPCPlacementInputMode(cards.GetCard(112), game.Service<IFactoryManager>(), false, game.Service<IInstanceManager>());
        game.Service<IInputManager>().StartInputMode(mode);
        var npc = mode.Entity.GetModule<NPCDataProvider>();
        // An id of 0 means the server has not yet given the NPC its record; the wait ends once it
        // has.
        Assert.True(game.RunUntil(() => npc.Data.id != 0));
        Assert.Equal(0, cards.GetCard(112).Count);
        Assert.Equal(npc.Data.id, ServerPark(game).npcs.Single().id);

        ClickPin(game, npc.Owner, "star");

        // farmer_joe gives 25 coins, then rests for 600 s.
        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Default) == 5025));
        // The range 590 to 600 allows up to ten seconds between the reward and this check; the
        // server's copy must show the same cooldown.
        Assert.InRange(npc.Data.cooldown_expires_delta.GetRemainingSeconds(), 590, 600);
        Assert.InRange(ServerPark(game).npcs.Single().cooldown_expires_delta.GetRemainingSeconds(), 590, 600);

        // The store button, found by its icon, is clicked as the menu would click it; no button
        // object is passed.
        npc.GetButtons().Single(b => b.Icon == "einlagern").ClickDelegate(null);

        // Once stored, the NPC is off the park and its card is back at 1, with no NPC left on the
        // server.
        Assert.True(game.RunUntil(() => !Park(game).GetEntities().Contains(npc.Owner)));
        Assert.Equal(1, cards.GetCard(112).Count);
        Assert.Empty(ServerPark(game).npcs);
      }
    }

    [Fact]
    public void ANewBuildingUnderConstructionIsAcceleratedFromItsPin() {
      using (var game = StartPark()) {
        // Card 101 places the bakery at 64, 56.
        var mode = Place(game, game.Service<ICardManager>().GetCard(101), Cell.GetCell(64, 56));
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        var bakery = mode.Entity.GetModule<BuildingDataProvider>();

        // The bakery builds for 60 s; one acceleration takes its 60 s bonus off, shown at once,
        // before the server answers.
        ClickPin(game, mode.Entity, "accelerate");
        // 60 seconds of building minus the 60-second bonus leaves about 0. Up to five seconds
        // below 0 allows for frames that have already run.
        Assert.InRange(bakery.Data.CompletionTime.GetRemainingSeconds(), -5, 0);

        // The bakery may no longer be accelerated once the server has answered, and the server's
        // completion time must also have run out.
        Assert.True(game.RunUntil(() => !bakery.Data.MayAccelerate));
        Assert.True(game.RunUntil(() => ServerPark(game).building.Single(each => each.id == bakery.Id).CompletionTime.GetRemainingSeconds() <= 0));
        Assert.InRange(bakery.Data.CompletionTime.GetRemainingSeconds(), -5, 0);
      }
    }

    /// <summary>
    /// The park's expansion buttons as the scene holds them, with their button prefabs (art the
    /// stand-in's Resources doesn't load).
    /// </summary>
    private static ExpansionButtonRenderComponent ExpansionButtons() {
      var view = new GameObject("ExpansionButtons");
      // The object stays inactive while Directions is set, so the component starts up on
      // activation with both directions already in place.
      view.SetActive(false);
      var buttons = view.AddComponent<ExpansionButtonRenderComponent>();
      buttons.Directions = new List<string> { "SW", "SE" };
      view.SetActive(true);
      // Reads the component's private map from direction to button prefab and fills in one prefab,
      // holding a Button, for each direction.
      var prefabs = (Dictionary<string, GameObject>)typeof(ExpansionButtonRenderComponent).GetField("_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(buttons);
      foreach (var direction in buttons.Directions) {
        prefabs[direction] = new GameObject("ButtonExpand" + direction);
        prefabs[direction].AddComponent<Button>();
      }
      return buttons;
    }

    /// <summary>
    /// Starts the player (level 5, the level expanding needs) with the expansion buttons in the
    /// scene, who taps the south-east one and the price in its popup.
    /// </summary>
    private static GameRun Expand(System.Func<string, string> changeData = null) {
      var game = new GameRun(changeData);
      var parkHandled = false;
      var popups = new List<ShowPopupMessage>();
      game.Start();
      // The buttons exist before the park arrives, as they would in the scene.
      var buttons = ExpansionButtons();
      game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);
      game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
      Assert.True(game.RunUntil(() => parkHandled));
      buttons.OnExpand("SE", 70, -54);
      // The last popup shown is the one OnExpand opened; clicking it accepts the price.
      Popup.Click(popups.Last());
      return game;
    }

    [Fact]
    public void ThePlayerExpandsTheParkForTheFeeShown() {
      var expanded = false;
      using (var game = Expand()) {
        game.Bus.Subscribe<PaymentSuccessMessage<ExpandBuildingZoneResponse>>(m => expanded = true);
        Assert.True(game.RunUntil(() => expanded));
        var park = game.Service<IInstanceManager>().Own.ParkManager.ParkData;
        // The width grows from 20, which AnExpansionIsRefusedWithTooLittleMoney shows is kept on
        // refusal, by 8 to 28. The height is 20, and there is now one expansion.
        Assert.Equal(new[] { 28, 20, 1 }, new[] { park.cell_width, park.cell_height, park.Expansions });
        // Paid at its option's price, expand_park_fee0's 1000.
        Assert.Equal(5000 - 1000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        var server = ServerPark(game).park;
        Assert.Equal(new[] { 28, 20, 1 }, new[] { server.cell_width, server.cell_height, server.Expansions });
        // The option already used is not for the next expansion: refused.
        ExpandBuildingZoneResponse again = null;
        // Asks the server directly for a second expansion with the same fee option and direction.
        game.Service<IPaymentManager>().PaymentService.ExpandBuildingZone("expand_park_fee0", "se", answer => again = answer);
        Assert.True(game.RunUntil(() => again != null));
        Assert.Equal(PaymentResultIdent.Fault, again.Result);
        // The server's park is unchanged: still 28 wide with one expansion.
        Assert.Equal(new[] { 28, 1 }, new[] { ServerPark(game).park.cell_width, ServerPark(game).park.Expansions });
      }
    }

    [Fact]
    public void AnExpansionIsRefusedWithTooLittleMoney() {
      // With 500 coins, the 1000-coin fee cannot be paid.
      using (var game = Expand(data => data.Replace("\"balance\": 5000,", "\"balance\": 500,"))) {
        // Runs one second of frames, then checks that neither side changed.
        game.RunUntil(() => false, 1);
        Assert.Equal(20, game.Service<IInstanceManager>().Own.ParkManager.ParkData.cell_width);
        Assert.Equal(500, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Equal(new[] { 20, 0 }, new[] { ServerPark(game).park.cell_width, ServerPark(game).park.Expansions });
      }
    }

    [Fact]
    public void AnEnclosureIsExtendedByItsAttachmentCard() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var input = game.Service<IInputManager>();
        var meadow = Entity<EnclosureDataProvider>(game, 21);

        // The card bar's mode for an "enc_..._attachment" card, pointed at the 4 by 4 block east of
        // the 8 by 8 meadow.
        var buttons = new List<SetPlacementButtonActiveMessage>();
        // Collects the placement buttons the mode offers; the last message holds what is currently
        // offered.
        game.Bus.Subscribe<SetPlacementButtonActiveMessage>(buttons.Add);
        var mode = new EnclosureExtensionPlacementInputMode(cards.GetCard(117), true);
        input.StartInputMode(mode);
        // A tenth of a second of frames lets the mode start before a cell is pointed at.
        game.RunUntil(() => false, 0.1);
        input.InjectCurrentCell(Cell.GetCell(64, 52));
        Assert.True(buttons.Last().Types.HasFlag(PlacementButtonTypes.Confirm));
        input.StopInputMode(InputModeStop.Confirm);

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        // The 8 by 8 meadow's 64 cells plus the 4 by 4 block's 16.
        Assert.Equal(64 + 16, meadow.Spatial.OccupiedCells.Count());
        // 67, 55 is the block's far corner: from 64, 52, the block spans 64 to 67 and 52 to 55.
        Assert.Contains(Cell.GetCell(67, 55), meadow.Spatial.OccupiedCells);
        Assert.Equal(0, cards.GetCard(117).Count);
        var server = ServerPark(game).enclosure.Single();
        // The server counts one attachment and keeps the enclosure's object data.
        Assert.Equal(1, server.attachement_count);
        Assert.NotNull(server.game_object_data);
      }
    }

    [Fact]
    public void ATerrainTileTakesOneCardOnTheServer() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var input = game.Service<IInputManager>();
        var mode = new TerrainPlacementInputMode(cards.GetCard(116));
        input.StartInputMode(mode);
        // Lets the mode start before the current cell is injected.
        game.RunUntil(() => false, 0.1);
        input.InjectCurrentCell(Cell.GetCell(64, 64));
        input.StopInputMode(InputModeStop.Confirm);

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        // The tile covers two cells each way: pointing at 64, 64 lays terrain 2 on 65, 65 as well.
        Assert.Equal(2, game.Service<IInstanceManager>().Own.PathManager.GetTerrainId(Cell.GetCell(65, 65)));
        // The card count the server answers.
        Assert.Equal(1, cards.GetCard(116).Count);
        // The server keys terrain by block, halving each cell coordinate: cell 64, 64 is block 32,
        // 32.
        Assert.Equal(2, ServerPark(game).terrain[32][32].prototype_id);
      }
    }

    [Fact]
    public void ADragLaysTerrainOnEachBlockItCrossesAndADragFromAPendingBlockTakesOneOff() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();
        var input = game.Service<IInputManager>();
        var paths = game.Service<IInstanceManager>().Own.PathManager;
        var mode = new TerrainPlacementInputMode(cards.GetCard(116));
        input.StartInputMode(mode);
        game.RunUntil(() => false, 0.1);
        // The first drag crosses the blocks at 64 and 66: both are pending.
        input.InjectDown(Cell.GetCell(64, 64));
        input.InjectCurrentCell(Cell.GetCell(64, 64));
        input.InjectCurrentCell(Cell.GetCell(66, 64));
        input.InjectUp(Cell.GetCell(66, 64));
        Assert.Equal(2, paths.GetTerrainId(Cell.GetCell(65, 65)));
        Assert.Equal(2, paths.GetTerrainId(Cell.GetCell(67, 65)));
        // A drag that starts on a pending block takes off the block it moves onto.
        input.InjectDown(Cell.GetCell(66, 64));
        input.InjectCurrentCell(Cell.GetCell(66, 64));
        input.InjectCurrentCell(Cell.GetCell(64, 64));
        input.InjectUp(Cell.GetCell(64, 64));
        Assert.NotEqual(2, paths.GetTerrainId(Cell.GetCell(65, 65)));
        input.StopInputMode(InputModeStop.Confirm);

        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        // Only the block at 66 is kept after confirming.
        Assert.Equal(2, paths.GetTerrainId(Cell.GetCell(67, 65)));
        Assert.NotEqual(2, paths.GetTerrainId(Cell.GetCell(65, 65)));
        // The same count as after the single tile in ATerrainTileTakesOneCardOnTheServer, with one
        // block kept.
        Assert.Equal(1, cards.GetCard(116).Count);
        // 66 halves to key 33, so the kept block is at 33, 32. No key 32 remains, because the
        // block at 64 was dropped before confirming.
        Assert.Equal(2, ServerPark(game).terrain[33][32].prototype_id);
        Assert.False(ServerPark(game).terrain.ContainsKey(32));
      }
    }
  }
}
