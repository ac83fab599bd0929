using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Data;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Buildings;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Main.Messages;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Pins
{
	/// <summary>
	/// Has no payload. EffectManager subscribes to it, but its handler does nothing.
	/// </summary>
	public class HidePinMessage:MessageBase
	{
		public HidePinMessage(object sender):base(sender)
		{

		}
	}
}
