/*
 * OptOut serializes members unless excluded; OptIn serializes only the members marked for it.
 */
namespace Newtonsoft.Json {
  public enum MemberSerialization
  {
    OptOut,
    OptIn,
  }
}
