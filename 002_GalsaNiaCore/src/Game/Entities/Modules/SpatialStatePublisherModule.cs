using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities.Modules {
  /// <summary>
  /// Publishes each move, flip, footprint change and state change of its entity on the message
  /// bus, so views can follow the entity without holding it.
  /// </summary>
  public class SpatialStatePublisherModule : IGameEntityModule, ISpatialStateListener, IGameEntityStateListener {
    private readonly IMessageBus _messageBus;

    public SpatialStatePublisherModule(IMessageBus messageBus) {
      _messageBus = messageBus;
    }

    public GameEntity Owner { get; set; }

    public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells) {
      _messageBus.Publish(new EntityMovedMessage(this, Owner));
    }

    public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells) {
      _messageBus.Publish(new EntityFlippedMessage(this, Owner));
    }

    public void OnDeformed(IEnumerable<Cell> oldOccupiedCells) {
      _messageBus.Publish(new EntityDeformedMessage(this, Owner));
    }

    public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState) {
      _messageBus.Publish(new EntityStateChangedMessage(this, Owner));
    }
  }
}
