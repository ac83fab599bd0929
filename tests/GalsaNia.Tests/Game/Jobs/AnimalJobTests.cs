/*
 * Drives the jobs of enclosure objects in a running park: feeding every animal from the trough,
 * recharging the trough with enough money and with too little, and starting breeding in the barn.
 * Each test starts a fresh GameRun, in some tests with the data file changed first, and clicks the
 * confirmation popup it catches on the bus. It then checks animal data, balances and statistics.
 * The helpers find modules on the own park's entities by entity type.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class AnimalJobTests {
    /// <summary>
    /// Takes every entity of the given type from the own instance's entity manager and projects
    /// each one to its module T.
    /// </summary>
    internal static IEnumerable<T> All<T>(GameRun game, GalsaNia.Core.Game.Entities.GameEntityType type) {
      return game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(type).Select(each => each.GetModule<T>());
    }

    /// <summary>
    /// Single needs exactly one enclosure object of the given type in the park.
    /// </summary>
    internal static EnclosureObjectDataProvider Object(GameRun game, EnclosureObjectType type) {
      return All<EnclosureObjectDataProvider>(game, GameEntityTypeZoo.ENCLOSURE_OBJECTS).Single(each => each.EnclosureObjectType == type);
    }

    /// <summary>
    /// Single needs exactly one animal of each gender, so the park must hold one male and one
    /// female.
    /// </summary>
    internal static AnimalDataProvider Animal(GameRun game, AnimalGender gender) {
      return All<AnimalDataProvider>(game, GameEntityTypeZoo.ANIMALS).Single(each => each.Gender == gender);
    }

    /// <summary>
    /// A stat not yet recorded counts as 0, so a reading taken before the first action compares
    /// correctly.
    /// </summary>
    private static float Stat(GameRun game, string name) {
      var statistics = game.Service<IStatistics>();
      return statistics.HasStat(name) ? statistics.GetStatValue(name) : 0;
    }

    [Fact]
    public void FeedingFromTheTroughFeedsEveryHungryAnimalForXpScaledByTheFoodRestored() {
      // Food is lowered from 50 to 20 so that every animal is hungry.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"current_food\": 50", "\"current_food\": 20")))) {
        var fed = Stat(game, AnimalDataProvider.STAT_FEED);

        Object(game, EnclosureObjectType.FEEDING).CommitPinAction(EnclosureObjectDataProvider.PIN_FEED_ALL);

        // Waits until the feed stat has risen by two, one for each of the two animals.
        Assert.True(game.RunUntil(() => Stat(game, AnimalDataProvider.STAT_FEED) == fed + 2));
        var animals = All<AnimalDataProvider>(game, GameEntityTypeZoo.ANIMALS);
        // Each animal goes from 20 back to 100.
        Assert.All(animals, animal => Assert.Equal(100, animal.Data.current_food));
        // 1050 xp before; each animal gives need_food_xp 2 for each of the 80 points restored.
        Assert.Equal(1050 + 2 * 160, game.Service<IUserLevelProvider>().Level.Xp);
      }
    }

    [Fact]
    public void RechargingTheTroughAtItsNormalPriceChargesItAndTakesTheAnimalsChargePrice() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var trough = Object(game, EnclosureObjectType.FEEDING);
        Assert.False(trough.Charged);

        // The refill raises exactly one popup; its button at index 1 goes on with the recharge.
        trough.CommitPinAction(EnclosureObjectDataProvider.PIN_REFILL);
        Popup.Click(popups.Single(), 1);

        Assert.True(game.RunUntil(() => trough.Charged));
        // The charge price of 50 is taken from the starting 5000.
        Assert.Equal(5000 - 50, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Equal(1, Stat(game, "charged_food"));
      }
    }

    [Fact]
    public void ARechargeThePlayerCantAffordIsRefusedAndLeavesTheTroughEmpty() {
      // A balance of 40 is below the price of 50.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"balance\": 5000", "\"balance\": 40")))) {
        var popups = new List<ShowPopupMessage>();
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<PaymentFailMessage<RechargeEnclosureObjectResponse>>(m => failed = true);
        var trough = Object(game, EnclosureObjectType.FEEDING);

        trough.CommitPinAction(EnclosureObjectDataProvider.PIN_REFILL);
        Popup.Click(popups.Single(), 1);

        // The failure is published while Click runs, before any frame, so it can be asserted at
        // once.
        Assert.True(failed);
        // Three seconds of frames must pass without the trough getting charged, so RunUntil
        // returns false.
        Assert.False(game.RunUntil(() => trough.Charged, 3));
        Assert.Equal(40, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }

    [Fact]
    public void BreedingTheCoupleOfTheBarnTakesThePriceShownAndRunsTheTemplatesBreedingTime() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var breeding = game.Service<IBreedingManager>();
        var barn = Object(game, EnclosureObjectType.BARN);
        AnimalDataProvider male = Animal(game, AnimalGender.MALE), female = Animal(game, AnimalGender.FEMALE);
        // A preview process built only so that the price can be worked out before breeding starts.
        var preview = new VOBreedingProcess { Id = -1, EnclosureInstanceId = barn.Data.EnclosureInstanceId, MaleId = male.Id, FemaleId = female.Id };
        var price = breeding.CalculateBreedingPrice(male, female, preview, barn);

        breeding.StartBreeding(male, female, price);
        // This popup goes on through its button at index 0.
        Popup.Click(popups.Single(), 0);

        Assert.True(game.RunUntil(() => breeding.GetBreedingProcessForEnclosure(barn.Data.EnclosureInstanceId) != null));
        // Cow card 300; levels 2 and 1: a chance of 5 + 0.6 + the barn's stage 1 percent to raise the lower level.
        Assert.Equal(319, price.Price);
        Assert.Equal(5000 - 319, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        var process = breeding.GetBreedingProcessForEnclosure(barn.Data.EnclosureInstanceId);
        Assert.Equal(new[] { male.Id, female.Id }, new[] { process.MaleId, process.FemaleId });
        // The remaining time lies within 10 seconds below 7200 (120 minutes), which leaves room
        // for the frames already run.
        Assert.InRange(process.CompletionDeltaTime.GetRemainingSeconds(), 120 * 60 - 10, 120 * 60);
      }
    }
  }
}
