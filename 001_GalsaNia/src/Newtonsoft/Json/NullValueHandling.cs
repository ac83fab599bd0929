/*
 * Decides whether members whose value is null are written out or left out.
 */
namespace Newtonsoft.Json {
  public enum NullValueHandling
  {
    Include,
    Ignore,
  }
}
