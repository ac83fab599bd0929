/*
 * Entity message that adds nothing to the sender, entity and card of its base.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameEntityRemovingMessage : GameEntityMessage
    {
        public GameEntityRemovingMessage(object sender, GameEntity ge, ICard card) : base(sender, ge, card)
        {
        }
    }
}
