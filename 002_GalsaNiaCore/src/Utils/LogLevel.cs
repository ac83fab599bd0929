namespace GalsaNia.Core.Utils {
  /// <summary>
  /// Severity of a log line, lowest first. The upper-case and short names are the same levels
  /// under the other spellings the callers use.
  /// </summary>
  public enum LogLevel {
    Debug,
    Info,
    MajorUpdate,
    Warning,
    Error,
    Exception,
    Fatal,
    DEBUG = Debug,
    INFO = Info,
    Warn = Warning,
    WARN = Warning,
    WARNING = Warning,
    ERROR = Error
  }
}
