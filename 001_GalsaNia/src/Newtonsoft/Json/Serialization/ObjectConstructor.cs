/*
 * Delegate that builds an object from a variable-length argument list.
 */
namespace Newtonsoft.Json.Serialization {
  public delegate object ObjectConstructor<T>(params object[] args);
}
