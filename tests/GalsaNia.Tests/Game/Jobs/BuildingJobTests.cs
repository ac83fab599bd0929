using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using Xunit;
using static GalsaNia.Tests.Game.Jobs.ParkJobTests;

namespace GalsaNia.Tests.Game.Jobs {
  public class BuildingJobTests {
    [Fact]
    public void TwoAnimalsPlacedIntoTheEnclosureTakeTheGenderItLacks() {
      using (var game = StartPark()) {
        var cards = game.Service<ICardManager>();

        // Berta and Bruno live there: the first cow is a cow (the tie), the second a bull.
        var first = Place(game, cards.GetCard(105), Cell.GetCell(57, 53));
        Assert.True(game.RunUntil(() => !first.WaitingForServerConfirmation));
        var second = Place(game, cards.GetCard(105), Cell.GetCell(59, 53));
        Assert.True(game.RunUntil(() => !second.WaitingForServerConfirmation));

        var animals = new[] { first, second }.Select(each => each.Entity.GetModule<AnimalDataProvider>()).ToArray();
        Assert.Equal(new[] { AnimalGender.FEMALE, AnimalGender.MALE }, animals.Select(each => each.Gender));
        Assert.All(animals, each => Assert.Equal(21, each.Data.enclosure_instance_id));
        Assert.Equal(0, cards.GetCard(105).Count);
        Assert.Equal(5000 - 300, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        var server = ServerPark(game).animal.Where(each => animals.Any(animal => animal.Id == each.id)).OrderBy(each => each.id).ToArray();
        Assert.Equal(new[] { "female", "male" }, server.Select(each => each.Gender.TypeString));
        Assert.All(server, each => Assert.Equal(21, each.enclosure_instance_id));
      }
    }
  }
}
