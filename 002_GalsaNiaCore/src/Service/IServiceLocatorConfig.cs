namespace GalsaNia.Core.Service {
  /// <summary>
  /// Registers a game's services with the locator.
  /// </summary>
  public interface IServiceLocatorConfig {
    void ConfigureServiceLocator(ServiceManager locator);
  }
}
