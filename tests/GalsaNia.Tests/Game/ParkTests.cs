/*
 * Checks that SpatialStatePublisherModule turns each spatial or state change of an entity into its
 * own bus message, in order, and that ProgressListConverter reads a progress list while keeping
 * null items as null.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using Newtonsoft.Json;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class ParkTests {
    [Fact]
    public void SpatialChangesOfAnEntityArePublished() {
      var bus = new MessageBus();
      var seen = new List<string>();
      bus.Subscribe<EntityChangedMessage>(m => seen.Add(m.GetType().Name));

      var entity = new GameEntity();
      entity.Spatial = new SpatialModule(entity);
      entity.Spatial.Init(0, 0, new CellSet(0, 0, 2, 1));
      entity.AddModule(new SpatialStatePublisherModule(bus));

      entity.Spatial.MoveTo(Cell.GetCell(3, 4));
      entity.Spatial.Flip();
      // Reset keeps the cell (3,4) but changes the shape, so only a deformed message is expected
      // here, not a second moved one.
      entity.Spatial.Reset(3, 4, new CellSet(0, 0, 3, 3));
      entity.CurrentState = GameEntityState.Moved;

      Assert.Equal(new[] { "EntityMovedMessage", "EntityFlippedMessage", "EntityDeformedMessage", "EntityStateChangedMessage" }, seen);
    }

    [Fact]
    public void CreationConverterFillsTheObjectItCreates() {
      // The JSON keys stepID and fullfilled map onto StepId and Fulfilled; the second element is a
      // JSON null.
      var json = "[{\"type\":\"step\",\"stepID\":\"s1\",\"fullfilled\":true}, null]";
      var entries = JsonConvert.DeserializeObject<List<ProgressEntry>>(json, new ProgressListConverter());

      Assert.Equal("s1", entries[0].StepId);
      Assert.True(entries[0].Fulfilled);
      Assert.Null(entries[1]);
    }
  }
}
