/*
 * Wraps one IEffect for the message bus; EffectManager drops a null effect and queues any other
 * until effects are shown.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
		//Base class for all effect messages
		public class EffectMessage : MessageBase
		{
				/// <summary>
				/// Set only by the constructor and exposed read-only.
				/// </summary>
				private IEffect _effect;

				public EffectMessage (object sender, IEffect effect) : base(sender)
				{
						_effect = effect;
				}
			
				public IEffect Effect {
						get {
								return _effect;
						}
				}
		}
}
