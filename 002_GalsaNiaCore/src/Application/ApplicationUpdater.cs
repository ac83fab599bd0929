using System.Collections.Generic;

namespace GalsaNia.Core.Application {
  /// <summary>
  /// Ticks the updatables in the order they were added; one added during a tick is first ticked
  /// on the next, one returning false is dropped. Adding the same updatable twice is ignored.
  /// </summary>
  public class ApplicationUpdater : IUpdater {
    private readonly List<IUpdatable> _updatables = new List<IUpdatable>();

    public void AddUpdatable(IUpdatable updatable) {
      if (!_updatables.Contains(updatable)) {
        _updatables.Add(updatable);
      }
    }

    public void Update(float dtime) {
      foreach (var updatable in _updatables.ToArray()) {
        if (!updatable.TimedUpdate(dtime)) {
          _updatables.Remove(updatable);
        }
      }
    }
  }
}
