/*
 * Starts the full game against the local server, waits until the park has been handled, and then
 * moves one animal across cells of the meadow. After each move it asks the animal's placement
 * module for invalid cells and the reasons for them. The cells stand for four cases: free inner
 * ground, the trough's cell, the fence line and ground outside any enclosure.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class EnclosureTests {
    /// <summary>
    /// The meadow of the server's park stands at 56,52 (8 by 8): its inner cells are 57..62 by
    /// 53..58; the trough stands at 57,54, the bull Bruno at 58,53.
    /// </summary>
    [Fact]
    public void AnAnimalStandsOnlyOnFreeInnerCellsOfAnEnclosure() {
      using (var game = new GameRun()) {
        game.Start();
        var parkHandled = false;
        game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);
        Assert.True(game.RunUntil(() => parkHandled));
        // Single throws unless exactly one animal in the own park has data id 32.
        var bruno = game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS)
          .Single(each => each.GetModule<AnimalDataProvider>().Data.id == 32);
        var placement = bruno.GetModule<IPlacableModule>();

        IEnumerable<NotPlacableReason> reasons;
        bruno.Spatial.MoveTo(Cell.GetCell(59, 55));
        // 59,55 lies inside 57..62 by 53..58 and holds nothing, so no cell is invalid.
        Assert.Empty(placement.GetInvalidCells(out reasons));

        bruno.Spatial.MoveTo(Cell.GetCell(57, 54));
        Assert.Equal(new[] { Cell.GetCell(57, 54) }, placement.GetInvalidCells(out reasons));
        Assert.Contains(NotPlacableReason.PlaceOccupied, reasons);

        // Column 56 is the meadow's edge, just left of the inner cells that start at 57, so the
        // fence is given as the reason.
        bruno.Spatial.MoveTo(Cell.GetCell(56, 54));
        placement.GetInvalidCells(out reasons);
        Assert.Contains(NotPlacableReason.PlacedOnFence, reasons);

        // The meadow spans 56..63 on both axes, so 70,70 lies in no enclosure.
        bruno.Spatial.MoveTo(Cell.GetCell(70, 70));
        placement.GetInvalidCells(out reasons);
        Assert.Contains(NotPlacableReason.NoEnclosure, reasons);
      }
    }
  }
}
