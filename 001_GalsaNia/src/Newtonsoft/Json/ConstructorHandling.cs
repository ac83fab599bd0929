/*
 * Chooses whether deserialization may use a non-public default constructor when no public one
 * exists.
 */
namespace Newtonsoft.Json {
  public enum ConstructorHandling
  {
    Default = 0,
    AllowNonPublicDefaultConstructor = 1,
  }
}
