/*
 * Reports a token's line and position; HasLineInfo says whether those values are available.
 */
namespace Newtonsoft.Json {
  public interface IJsonLineInfo
  {
    int LineNumber { get; }

    int LinePosition { get; }

    bool HasLineInfo();
  }
}
