namespace GalsaNia.Core.Service {
  /// <summary>
  /// Configuration values by key.
  /// </summary>
  public interface IConfig {
    string GetValue(string key);
  }
}
