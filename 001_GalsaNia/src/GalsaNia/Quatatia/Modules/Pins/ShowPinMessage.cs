/*
 * A message asking for a pin of the given type to be shown on an owner entity at a given depth.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Pins {

	public class ShowPinMessage : MessageBase {

		/// <summary>
		/// The readonly fields fix each instance once it is constructed.
		/// </summary>
		public readonly string           PinType;
		public readonly GameEntity       Owner;
		public readonly int              Depth;

		public ShowPinMessage(object sender, string pinType, GameEntity owner, int depth) : base(sender) {

			PinType = pinType;
			Owner = owner;
			Depth = depth;
		}
	}
}
