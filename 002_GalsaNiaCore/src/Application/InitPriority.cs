namespace GalsaNia.Core.Application {
  /// <summary>
  /// The phase in which the initializer starts a service, earliest first. NORMAL is Normal under
  /// its other spelling. Application services start after the game's services, which subscribe
  /// to their InitializedMessage (the park simulator waits for the backend notifications).
  /// </summary>
  public enum InitPriority {
    Framework,
    Services,
    VeryHigh,
    High,
    Middle,
    Normal,
    Low,
    Application,
    UI,
    UserDependent,
    NORMAL = Normal
  }
}
