/*
 * Tracks park instances: own, friend, current and all of them, an IsOwn flag, lookup of the
 * instance that owns a GameEntity, and a Switching flag.
 */
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park {
public interface IInstanceManager {
    Instance Own { get; }

    Instance Friend { get; }

    Instance Current { get; }

    IEnumerable<Instance> Instances { get; }

    bool IsOwn { get; }

    Instance GetInstanceByGameEntity(GameEntity Owner);

    bool Switching { get; }
}
}
