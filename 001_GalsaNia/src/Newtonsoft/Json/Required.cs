/*
 * Member requirement: Default, AllowNull requires presence but allows null, and Always requires a
 * non-null value.
 */
namespace Newtonsoft.Json {
  public enum Required
  {
    Default = 0,
    AllowNull = 1,
    Always = 2,
  }
}
