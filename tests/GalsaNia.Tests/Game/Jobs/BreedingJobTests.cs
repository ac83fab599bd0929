/*
 * Exercises breeding and barn upgrades end to end on a started GameRun, checking both the client's
 * services and what the server has stored. Each test starts a game, often after rewriting its seed
 * data string first. It subscribes to the bus for popups or payment messages, triggers an action
 * through a module or manager, clicks the popup that results and pumps the game loop until a
 * condition holds. Breeding splices one breeding record into the data's empty breedings list.
 * ServerBreeding and ParkJobTests.ServerPark then query the server, so the asserts cover what was
 * saved and not only the client copy.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Input;
using GalsaNia.Quatatia.Modules.Breeding.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class BreedingJobTests {
    /// <summary>
    /// The data with a breeding of the barn's couple (Bruno level 2, Berta level 1) that ends at the given time.
    /// </summary>
    static System.Func<string, string> Breeding(int endsAt, bool fodder) {
      // Works only if the data contains the exact text "breedings": []; otherwise Replace changes
      // nothing and no breeding exists. The record ties enclosure 21 to animals 32 and 31, which
      // is why tests look the process up by enclosure 21. fodder is written as a JSON true or
      // false literal and endsAt as a plain number.
      return data => data.Replace("\"breedings\": []", "\"breedings\": [{\"Id\": 91, \"enclosure_instance_id\": 21, \"animal_instance_id1\": 32, \"animal_instance_id2\": 31, \"completion_delta_time_at\": "
        + endsAt + ", \"fodder\": " + (fodder ? "true" : "false") + ", \"breeding_prob\": 5, \"rolled\": false, \"breeded_level\": 0}]");
    }

    /// <summary>
    /// Asks the server for all breedings and pumps the loop until the answer callback has fired.
    /// SingleOrDefault gives null when the server holds none, which lets a test assert that a
    /// breeding is gone, and throws if it holds several.
    /// </summary>
    static VOBreedingProcess ServerBreeding(GameRun game) {
      List<VOBreedingProcess> breedings = null;
      game.Service<BreedingService>().getBreedings.Call(answer => breedings = answer, null);
      Assert.True(game.RunUntil(() => breedings != null));
      return breedings.SingleOrDefault();
    }

    /// <summary>
    /// The barn's context menu upgrade button, confirmed in its popup.
    /// </summary>
    static void Upgrade(GameRun game, EnclosureObjectDataProvider barn, List<ShowPopupMessage> popups) {
      // Cleared so that Single below sees only the confirmation opened by this click; on a second
      // upgrade the first upgrade's popup would still be in the list and Single would throw.
      popups.Clear();
      // The upgrade button is picked by its icon name among the breeding module's context menu
      // buttons; Single throws unless exactly one has it.
      barn.Owner.GetModule<EnclosureObjectBreedingModule>().GetButtons().Single(b => b.Icon == "icon_upgrade").ClickDelegate(null);
      Popup.Click(popups.Single());
    }

    [Fact]
    public void TheBarnIsUpgradedTwiceForThePricesOfItsStages() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var barn = AnimalJobTests.Object(game, EnclosureObjectType.BARN);

        // Each upgrade is awaited until the stage has changed before the next click, so the second
        // click acts on stage 2 and its price.
        Upgrade(game, barn, popups);
        Assert.True(game.RunUntil(() => barn.Data.Stage == 2));
        Upgrade(game, barn, popups);
        Assert.True(game.RunUntil(() => barn.Data.Stage == 3));

        // 5000 less 200 for the first upgrade and 400 for the second leaves 4400, and the price
        // offered next is 600.
        Assert.Equal(5000 - 200 - 400, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Equal(600, barn.EnclosureObjectUpgradePrice.Price);
        // The server's park record must also be at stage 3, so the upgrade was saved and not just
        // applied on the client.
        Assert.Equal(3, ParkJobTests.ServerPark(game).enclosure_object.Single(each => each.id == barn.Id).Stage);
      }
    }

    [Fact]
    public void AnUpgradeThePlayerCantAffordLeavesTheBarnAtItsStage() {
      // The balance is cut to 199, one short of the 200 that the first upgrade costs.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"balance\": 5000", "\"balance\": 199")))) {
        var popups = new List<ShowPopupMessage>();
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<PaymentFailMessage<UpgradeEnclosureObjectResponse>>(m => failed = true);
        var barn = AnimalJobTests.Object(game, EnclosureObjectType.BARN);

        Upgrade(game, barn, popups);

        // Asserted right after the click without running the loop, so the fail message must
        // already have been published during Popup.Click.
        Assert.True(failed);
        Assert.Equal(1, barn.Data.Stage);
        Assert.Equal(199, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Equal(1, ParkJobTests.ServerPark(game).enclosure_object.Single(each => each.id == barn.Id).Stage);
      }
    }

    [Fact]
    public void FodderIsBoughtForThePriceShown() {
      // The breeding starts without fodder, so buying it turns BonusFodder from false to true.
      using (var game = GameRun.Started(new GameRun(Breeding(2000000000, false)))) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var breeding = game.Service<IBreedingManager>();
        var process = breeding.GetBreedingProcessForEnclosure(21);
        AnimalDataProvider male = AnimalJobTests.Animal(game, AnimalGender.MALE), female = AnimalJobTests.Animal(game, AnimalGender.FEMALE);
        // Read before buying, so the price checked below is the one the player was shown.
        var shown = breeding.CalculateFertilityPrice(male, female);

        breeding.BuyBonusFodder(process, male, female);
        Popup.Click(popups.Single());

        Assert.True(game.RunUntil(() => process.BonusFodder));
        // The cow sells for 150: half of what a level adds, in premium.
        Assert.Equal(75, shown.Price);
        // Premium starts at 100, so 25 remain after the 75 is paid.
        Assert.Equal(100 - 75, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        Assert.True(ServerBreeding(game).BonusFodder);
      }
    }

    [Fact]
    public void TheBabyOfAFinishedBreedingIsPlacedAndNamedAtTheLevelTheServerRolled() {
      // Fodder is already set here, and this game is started through ParkJobTests.StartPark.
      using (var game = ParkJobTests.StartPark(Breeding(1700000000, true))) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var barn = AnimalJobTests.Object(game, EnclosureObjectType.BARN).Owner.GetModule<EnclosureObjectBreedingModule>();
        // Waits for the server's roll before finishing, so the level the baby gets is the one the
        // server chose.
        Assert.True(game.RunUntil(() => barn.CurrentBreeding.RolledByServer));

        // The breeding window's finish button, then the popup's button starts the placement.
        barn.FinishBreeding();
        Popup.Click(popups.Single());
        var input = game.Service<IInputManager>();
        // The popup click switches input to the placement mode; the cast throws if any other mode
        // is active.
        var mode = (BreedingPlacementInputmode)input.GetCurrentInputMode();
        // Lets 0.1 seconds of game time pass before a cell is injected; the condition never holds,
        // so the call only advances time.
        game.RunUntil(() => false, 0.1);
        input.InjectCurrentCell(Cell.GetCell(59, 52));
        input.StopInputMode(InputModeStop.Confirm);
        // The naming notification and its input field are built in code and given the name;
        // passing it to the last popup's OnClose is how the name reaches the game.
        var naming = new GameObject("Naming").AddComponent<ChooseBreededAnimalNameNotification>();
        naming.NameInput = new GameObject("Name").AddComponent<InputField>();
        naming.NameInput.text = "Lotte";
        ((ChooseBreededAnimalNameNotificationData)popups.Last().Data).OnClose(naming);

        // The placement mode waits for the server to confirm the new animal, and only after that
        // is the entity's data read.
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        var baby = mode.Entity.GetModule<AnimalDataProvider>();
        // Level 3 is the server's roll; it is neither the seeded breeded_level of 0 nor either
        // parent's level.
        Assert.Equal(3, baby.Data.current_level);
        Assert.Null(barn.CurrentBreeding);
        var server = ParkJobTests.ServerPark(game).animal.Single(each => each.id == baby.Id);
        // Level and name are compared as one array, so a mismatch shows both values; the server's
        // record must carry the name typed in.
        Assert.Equal(new object[] { 3, "Lotte" }, new object[] { server.current_level, server.name });
        // Once the baby has been placed, the finished breeding has been removed on the server as
        // well.
        Assert.Null(ServerBreeding(game));
      }
    }
  }
}
