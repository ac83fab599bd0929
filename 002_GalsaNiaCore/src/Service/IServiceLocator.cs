namespace GalsaNia.Core.Service {
  /// <summary>
  /// Hands out the services registered with it.
  /// </summary>
  public interface IServiceLocator {
    /// <summary>
    /// The service registered under T, or null when none is.
    /// </summary>
    T GetService<T>();
  }
}
