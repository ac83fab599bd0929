/*
 * Entity message that adds nothing to its base's sender, entity and card.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameEntityMovedMessage : GameEntityMessage
    {
        public GameEntityMovedMessage(object sender, GameEntity ge, ICard card) : base(sender, ge, card)
        {
        }
    }
}
