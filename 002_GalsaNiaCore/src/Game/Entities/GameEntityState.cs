namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// The state of an entity in the park. The files name the same state in several spellings; each
  /// spelling stands here as an alias of one value, so a state set under one name is read under the
  /// others.
  /// </summary>
  public enum GameEntityState {
    Undefined,
    // Standing in the park.
    Default,
    NONE = Default,
    IDLE = Default,
    Active = Default,
    Placed = Default,
    // A preview that is not yet placed.
    Preview,
    PREVIEW = Preview,
    PlacedInEditBuffer,
    // Waiting for the server.
    Pending,
    // Picked up and being moved.
    Moved,
    MOVING = Moved,
    Shopping = Moved,
    Drag = Moved,
    Flying,
    DESTROYED,
    DESTRUCTED = DESTROYED
  }
}
