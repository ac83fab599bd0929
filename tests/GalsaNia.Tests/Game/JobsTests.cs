/*
 * Checks that a park worker behaviour queues a job only while its entity stands on a cell holding
 * a job provider, and that running that job passes the behaviour's power to the provider once.
 * Provider and Registry are in-memory doubles that PathsTests in this namespace also uses.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using Xunit;

namespace GalsaNia.Tests.Game {
  class Provider : IJobProvider {
    public readonly List<float> Done = new List<float>();
    public bool HasJob(JobType jobType) { return jobType == JobType.Gardening; }
    public void DoJob(JobType jobType, float power) { Done.Add(power); }
    public Cell GetJobDirection(Cell directionFrom) { return directionFrom; }
  }

  class Registry : IJobProviderRegistry {
    /// <summary>
    /// Keyed by cell, so each cell holds one provider and registering another at the same cell
    /// replaces it; deregistering removes whatever sits at the cell.
    /// </summary>
    public readonly Dictionary<Cell, IJobProvider> At = new Dictionary<Cell, IJobProvider>();
    public void RegisterJobProviderAt(IJobProvider provider, Cell cell) { At[cell] = provider; }
    public void DeregisterJobProviderFrom(IJobProvider provider, Cell cell) { At.Remove(cell); }
    public IEnumerable<IJobProvider> GetJobProvidersAt(Cell cell) { return At.Where(e => e.Key == cell).Select(e => e.Value); }
    public IEnumerable<Cell> GetCellsWithJobProviders() { return At.Keys; }
    /// <summary>
    /// Ignores both arguments and returns the first entry, which is enough with one registered
    /// provider; First throws on an empty registry.
    /// </summary>
    public KeyValuePair<Cell, IJobProvider> GetNearestJobProvider(Cell cell, JobType jobType) { return At.First(); }
  }

  public class JobsTests {
    [Fact]
    public void AWorkerDoesTheJobOfferedAtItsCellWithItsPower() {
      var registry = new Registry();
      var provider = new Provider();
      registry.RegisterJobProviderAt(provider, Cell.GetCell(2, 3));
      var worker = new GameEntity();
      worker.Spatial = new SimpleSpatialModule(worker);
      worker.Spatial.MoveTo(Cell.GetCell(1, 3));
      var behaviour = new ParkWorkerBehaviour(registry, JobType.Gardening, "water", 25f);
      var jobs = new Queue<IBehaviourJob>();

      // At (1,3) the worker is beside the provider at (2,3), not on it, so nothing is queued.
      behaviour.FillQueue(jobs, worker, 0.1f);
      Assert.Empty(jobs);

      worker.Spatial.MoveTo(Cell.GetCell(2, 3));
      behaviour.FillQueue(jobs, worker, 0.1f);
      var job = jobs.Single();
      job.Start(worker, null);
      // Calling IsDone again must not repeat the work; Done holding a single 25 shows DoJob ran
      // once with the behaviour's power.
      Assert.True(job.IsDone(worker, null));
      Assert.True(job.IsDone(worker, null));
      Assert.Equal(new[] { 25f }, provider.Done);
    }
  }
}
