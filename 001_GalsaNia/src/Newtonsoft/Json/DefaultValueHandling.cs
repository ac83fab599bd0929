/*
 * Flags for default-valued members; IgnoreAndPopulate combines both bits, so its value is three.
 */
using System;

namespace Newtonsoft.Json {
  [Flags]
  public enum DefaultValueHandling
  {
    Include = 0,
    Ignore = 1,
    Populate = 2,
    IgnoreAndPopulate = Populate | Ignore
  }
}
