/*
 * Chooses how a DateTime's kind is treated when converting: local, UTC, unspecified or kept as is.
 */
namespace Newtonsoft.Json.Converters {
  public enum JsonDateTimeSerializationMode
  {
    Local,
    Utc,
    Unspecified,
    RoundtripKind,
  }
}
