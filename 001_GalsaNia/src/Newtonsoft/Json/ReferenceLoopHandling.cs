/*
 * Decides what happens when serialization meets a reference loop: error, skip, or serialize.
 */
namespace Newtonsoft.Json
{
  public enum ReferenceLoopHandling
  {
    Error,
    Ignore,
    Serialize
  }
}
