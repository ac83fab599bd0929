/*
 * Payload-free signal; EffectManager then clears its loading flag and turns effects back on,
 * releasing queued effects on the next Update.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class HideCloudLoadingScreenMessage:MessageBase
	{
		public HideCloudLoadingScreenMessage(object sender):base(sender)
		{

		}
	}
}
