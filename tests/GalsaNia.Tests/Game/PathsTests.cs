/*
 * Checks how strolling and job-seeking behaviours move a character over a path network. Network
 * builds a network whose accessible cells in the Paths group are exactly the given ones, Character
 * places an entity on a cell, and Walk runs one queued job and reports where the entity stands.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class PathsTests {
    static PathNetwork Network(params Cell[] cells) {
      var bus = new MessageBus();
      var network = new PathNetwork(bus, new EntityManager(bus));
      network.SetAccessibleCells(cells, PathNetwork.PathGroups.Paths);
      return network;
    }

    static GameEntity Character(int x, int y) {
      var entity = new GameEntity();
      entity.Spatial = new SimpleSpatialModule(entity);
      entity.Spatial.MoveTo(Cell.GetCell(x, y));
      return entity;
    }

    /// <summary>
    /// Runs the one job the behaviour queues and tells where the character ends.
    /// </summary>
    static Cell Walk(IAgentBehaviour behaviour, GameEntity entity) {
      var jobs = new Queue<IBehaviourJob>();
      behaviour.FillQueue(jobs, entity, 0.1f);
      var job = jobs.Single();
      job.Start(entity, null);
      // At most 100 updates of 0.25 each, 25 time units in all, so a job that never ends still
      // stops the loop; the cell is returned either way and the assertions catch a wrong result.
      for (var i = 0; i < 100 && !job.IsDone(entity, null); i++) job.Update(entity, null, 0.25f);
      return entity.Spatial.Cell;
    }

    [Fact]
    public void AStrollerPrefersThePathCellNotVisitedYet() {
      var network = Network(Cell.GetCell(0, 0), Cell.GetCell(1, 0), Cell.GetCell(2, 0));
      var visitor = Character(0, 0);
      var stroll = new StrollBehaviour(network, PathNetwork.PathGroups.Paths, 2f);
      // On the line (0,0)-(1,0)-(2,0) the only neighbour at first is (1,0); from there the second
      // stroll goes on to (2,0) rather than back to the visited (0,0).
      Assert.Equal(Cell.GetCell(1, 0), Walk(stroll, visitor));
      Assert.Equal(Cell.GetCell(2, 0), Walk(stroll, visitor));
    }

    [Fact]
    public void AWorkerWalksTheFoundPathToItsJobCellByCell() {
      var network = Network(Cell.GetCell(0, 0), Cell.GetCell(0, 1), Cell.GetCell(1, 1), Cell.GetCell(1, 0));
      var registry = new Registry();
      registry.RegisterJobProviderAt(new Provider(), Cell.GetCell(1, 1));
      var worker = Character(0, 0);
      var behaviour = new MoveToJobBehaviour(registry, network, JobType.Gardening, PathNetwork.PathGroups.Paths);
      var first = Walk(behaviour, worker);
      // The four cells form a square with the job at the far corner, so both routes take two steps
      // and either neighbour is a valid first step.
      Assert.True(first == Cell.GetCell(0, 1) || first == Cell.GetCell(1, 0));
      Assert.Equal(Cell.GetCell(1, 1), Walk(behaviour, worker));
      var jobs = new Queue<IBehaviourJob>();
      // Standing on the job cell, the behaviour has nowhere left to walk and queues nothing.
      behaviour.FillQueue(jobs, worker, 0.1f);
      Assert.Empty(jobs);
    }
  }
}
