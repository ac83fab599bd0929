using System;

namespace GalsaNia.Core.Utils {
  /// <summary>
  /// Writes log lines to the console, prefixed with their level; warnings and worse go to the
  /// error stream.
  /// </summary>
  public static class Logger {
    public static void Log(object message, LogLevel level = LogLevel.Debug) {
      var line = "[" + level + "] " + message;
      if (level >= LogLevel.Warning) {
        Console.Error.WriteLine(line);
      } else {
        Console.WriteLine(line);
      }
    }
  }
}
