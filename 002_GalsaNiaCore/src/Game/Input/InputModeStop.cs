namespace GalsaNia.Core.Game.Input {
  /// <summary>
  /// Why an input mode is stopped: Confirm and OnConfirm commit it, the others cancel it.
  /// </summary>
  public enum InputModeStop {
    None,
    Unspecified,
    Cancel,
    Confirm,
    OnConfirm,
    Deliberate
  }
}
