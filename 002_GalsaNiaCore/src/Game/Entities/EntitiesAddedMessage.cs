using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities {
  /// <summary>
  /// Published by the entity manager after entities were added to a layer.
  /// </summary>
  public class EntitiesAddedMessage : MessageBase {
    public IEnumerable<GameEntity> Entities { get; private set; }
    public string Layer { get; private set; }

    public EntitiesAddedMessage(object sender, IEnumerable<GameEntity> entities, string layer) : base(sender) {
      Entities = entities;
      Layer = layer;
    }
  }

  /// <summary>
  /// Published by the entity manager before entities are removed.
  /// </summary>
  public class EntitiesRemovedMessage : MessageBase {
    public IEnumerable<GameEntity> Entities { get; private set; }

    public EntitiesRemovedMessage(object sender, IEnumerable<GameEntity> entities) : base(sender) {
      Entities = entities;
    }
  }
}
