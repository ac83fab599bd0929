using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Park {
/// <summary>
/// A park instance instantiates an EntityManager, ParkManager and PathManager.
/// This class is used mainly to simplify the code and to allow an easy switch when
/// visiting friend's parks.
/// </summary>
public class Instance : IDisposable {

    /// <summary>
    /// Creates a new instance.
    /// </summary>
    public Instance(IEntityManager entityManager, IParkManager parkManager, IPathManager pathManager, PathNetwork pathNetwork, bool isOwn) {
        this.IsOwn = isOwn;
        this.EntityManager = entityManager;
        this.ParkManager = parkManager;
        this.PathManager = pathManager;
        this.PathNetwork = pathNetwork;
    }

    public IEntityManager EntityManager { get; private set; }
    public IParkManager ParkManager { get; private set; }
    public IPathManager PathManager { get; private set; }
    public PathNetwork PathNetwork { get; private set; }
    public bool IsOwn { get; private set; }

    [NonSerialized] bool _disposed;

    /// <summary>
    /// Standard dispose pattern: the finalizer only marks the instance disposed, so managers are
    /// released only on an explicit Dispose.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Repeated calls return at once, so the entity manager and path network are disposed at most
    /// once.
    /// </summary>
    protected virtual void Dispose(bool explicitCall) {
        if (_disposed) {
            return;
        }

        // The park, path managers are not disposed here; only the entity manager and path network
        // are.
        if (explicitCall) {
            EntityManager.Dispose();
            PathNetwork.Dispose();
        }

        _disposed = true;
    }

    ~Instance() {
        Dispose(false);
    }
}
}
