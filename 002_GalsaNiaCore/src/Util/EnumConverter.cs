using System;

namespace GalsaNia.Core.Util {
  /// <summary>
  /// Reads an enum value from its name, as the server and the data files write it.
  /// </summary>
  public static class EnumConverter<T> where T : struct, Enum {
    /// <summary>
    /// Throws ArgumentException for a name the enum does not have.
    /// </summary>
    public static T Convert(string value, bool ignoreCase) {
      return (T)Enum.Parse(typeof(T), value, ignoreCase);
    }
  }
}
