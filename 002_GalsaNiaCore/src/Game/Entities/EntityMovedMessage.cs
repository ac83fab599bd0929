using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// Base of the messages that tell of a change on one entity.
  /// </summary>
  public abstract class EntityChangedMessage : MessageBase {
    public GameEntity Entity { get; private set; }

    protected EntityChangedMessage(object sender, GameEntity entity) : base(sender) {
      Entity = entity;
    }
  }

  /// <summary>
  /// Published after an entity moved to another cell.
  /// </summary>
  public class EntityMovedMessage : EntityChangedMessage {
    public EntityMovedMessage(object sender, GameEntity entity) : base(sender, entity) {
    }
  }

  /// <summary>
  /// Published after an entity was flipped.
  /// </summary>
  public class EntityFlippedMessage : EntityChangedMessage {
    public EntityFlippedMessage(object sender, GameEntity entity) : base(sender, entity) {
    }
  }

  /// <summary>
  /// Published after an entity's footprint changed.
  /// </summary>
  public class EntityDeformedMessage : EntityChangedMessage {
    public EntityDeformedMessage(object sender, GameEntity entity) : base(sender, entity) {
    }
  }

  /// <summary>
  /// Published after an entity's CurrentState was set.
  /// </summary>
  public class EntityStateChangedMessage : EntityChangedMessage {
    public EntityStateChangedMessage(object sender, GameEntity entity) : base(sender, entity) {
    }
  }
}
