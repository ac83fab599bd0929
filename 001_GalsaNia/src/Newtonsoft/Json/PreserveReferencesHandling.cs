/*
 * Flags for reference tracking; All sets both bits, so its value is three.
 */
using System;

namespace Newtonsoft.Json {
  [Flags]
  public enum PreserveReferencesHandling
  {
    None = 0,
    Objects = 1,
    Arrays = 2,
    All = Arrays | Objects,
  }
}
