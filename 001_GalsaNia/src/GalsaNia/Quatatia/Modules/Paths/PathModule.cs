/*
 * Counts PathModule instances in a static counter that the constructor raises and the finalizer
 * lowers, so it drops only when the garbage collector finalizes an instance.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Paths {

  public class PathModule : IGameEntityModule {

    public static int InstanceCount = 0;

    public GameEntity Owner { get; set; }

    public PathModule() {
      ++InstanceCount;
    }

    ~PathModule() {
      --InstanceCount;
    }

  }
}
