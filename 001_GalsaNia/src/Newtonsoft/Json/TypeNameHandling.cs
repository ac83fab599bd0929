/*
 * Flags for writing type names; All is Objects plus Arrays, three, and leaves out Auto, four.
 */
using System;

namespace Newtonsoft.Json {
  [Flags]
  public enum TypeNameHandling
  {
    None = 0,
    Objects = 1,
    Arrays = 2,
    Auto = 4,
    All = Arrays | Objects,
  }
}
