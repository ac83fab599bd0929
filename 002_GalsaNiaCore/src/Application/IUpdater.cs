namespace GalsaNia.Core.Application {
  /// <summary>
  /// Ticks its updatables each time Update is called (once a frame).
  /// </summary>
  public interface IUpdater {
    void AddUpdatable(IUpdatable updatable);

    void Update(float dtime);
  }
}
