/*
 * Entity message that also records whether building the entity gained XP.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Park.Messages
{
    public class GameEntityBuiltMessage : GameEntityMessage
    {
        public GameEntityBuiltMessage(object sender, GameEntity ge, ICard card, bool xpGained) : base(sender, ge, card)
        {
            XpGained = xpGained;
        }

        public bool XpGained { get; private set; }
    }
}
