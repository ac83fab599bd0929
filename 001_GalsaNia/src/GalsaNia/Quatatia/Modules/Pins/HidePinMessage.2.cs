using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Pins {

    public class HidePinMessage : MessageBase {
		
		public readonly string	    PinType;
		public readonly GameEntity	Owner;
		/// <summary>
		/// Never set by this constructor, so it stays null.
		/// </summary>
		public readonly EffectConfig EffectConfig;
		
		public HidePinMessage(object sender, string pinType, GameEntity owner) : base(sender) {

			PinType = pinType;
			Owner = owner;
		}
		
	}
}
