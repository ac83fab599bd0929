/*
 * Sequence of JSON tokens whose key indexer returns a further token sequence, so lookups can be
 * chained.
 */
using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq {
  public interface IJEnumerable<T> : IEnumerable<T>, IEnumerable where T : JToken
  {
    IJEnumerable<JToken> this[object key] { get; }
  }
}
