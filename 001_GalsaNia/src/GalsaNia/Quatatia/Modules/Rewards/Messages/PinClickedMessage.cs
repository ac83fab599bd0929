/*
 * A message carrying which pin type was clicked and the entity that owns it; unlike
 * ShowPinMessage, its properties stay settable after construction.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Rewards.Messages {
    
    public class PinClickedMessage : MessageBase {

        public PinClickedMessage(object sender, GameEntity owner, string pinType) : base(sender) {
            PinType = pinType;
            Owner = owner;
        }

        public string PinType { get; set; }
        public GameEntity Owner { get; set; }
    }
}
