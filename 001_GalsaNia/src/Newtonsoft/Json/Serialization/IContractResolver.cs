/*
 * Maps a .NET type to the contract describing how that type is serialized.
 */
using System;

namespace Newtonsoft.Json.Serialization {
  public interface IContractResolver
  {
    JsonContract ResolveContract(Type type);
  }
}
