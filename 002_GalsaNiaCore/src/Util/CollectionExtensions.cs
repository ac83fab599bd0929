using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Util {
  public static class CollectionExtensions {
    private static readonly Random Random = new Random();

    /// <summary>
    /// count elements drawn at random from different places of the list (all of them, in random
    /// order, when count is the list's length or more).
    /// </summary>
    public static IEnumerable<T> GetRandomDistinctElements<T>(this IList<T> list, int count) {
      var rest = list.ToList();
      for (int i = 0; i < count && rest.Count > 0; i++) {
        int index = Random.Next(rest.Count);
        yield return rest[index];
        rest.RemoveAt(index);
      }
    }

    /// <summary>
    /// Exchanges the elements at the two indices.
    /// </summary>
    public static void Swap<T>(this IList<T> list, int indexA, int indexB) {
      T element = list[indexA];
      list[indexA] = list[indexB];
      list[indexB] = element;
    }
  }
}
