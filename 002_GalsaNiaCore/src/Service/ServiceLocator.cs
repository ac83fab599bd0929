namespace GalsaNia.Core.Service {
  /// <summary>
  /// The application's one locator, reached from code that is not itself created by it.
  /// </summary>
  public static class ServiceLocator {
    private static ServiceManager _instance;

    /// <summary>
    /// Created on first use; the start may set its own.
    /// </summary>
    public static ServiceManager Instance {
      get { return _instance ?? (_instance = new ServiceManager()); }
      set { _instance = value; }
    }
  }
}
