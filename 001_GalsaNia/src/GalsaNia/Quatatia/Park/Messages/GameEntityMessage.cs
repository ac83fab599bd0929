/*
 * Abstract base for entity messages, carrying the sender, the affected GameEntity and an ICard,
 * both stored as given and read-only afterwards.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
    public abstract class GameEntityMessage : MessageBase
    {
        public GameEntityMessage(object sender, GameEntity ge, ICard card) : base(sender)
        {
            GameEntity = ge;
            Card = card;
        }

        public GameEntity GameEntity { get; private set; }
        public ICard Card { get; private set; }
    }
}
