namespace GalsaNia.Core.Application {
  /// <summary>
  /// Initializes the application's services; a DeInitializeApplicationMessage tears them down.
  /// </summary>
  public interface IInitializer {
    void Initialize();
  }
}
