namespace GalsaNia.Core.Application {
  /// <summary>
  /// The phase in which the initializer starts a service, earliest first. NORMAL is Normal under
  /// its other spelling.
  /// </summary>
  public enum InitPriority {
    Framework,
    Application,
    Services,
    VeryHigh,
    High,
    Middle,
    Normal,
    Low,
    UI,
    UserDependent,
    NORMAL = Normal
  }
}
