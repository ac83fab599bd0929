using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Pins
{
	/// <summary>
	/// Sent without a payload, EffectManager subscribes to it, but its handler does nothing; with
	/// a pin type and owner it names the pin to hide.
	/// </summary>
	public class HidePinMessage:MessageBase
	{
		public readonly string	    PinType;
		public readonly GameEntity	Owner;
		/// <summary>
		/// Never set by the constructors, so it stays null.
		/// </summary>
		public readonly EffectConfig EffectConfig;

		public HidePinMessage(object sender):base(sender)
		{

		}

		public HidePinMessage(object sender, string pinType, GameEntity owner) : base(sender) {

			PinType = pinType;
			Owner = owner;
		}
	}
}
