namespace GalsaNia.Core.Application {
  /// <summary>
  /// Ticked by an updater once it has added itself there.
  /// </summary>
  public interface IUpdatable {
    void SetUpdater(IUpdater updater);

    /// <summary>
    /// dtime is the seconds since the last tick; returning false takes the updatable off.
    /// </summary>
    bool TimedUpdate(float dtime);
  }
}
