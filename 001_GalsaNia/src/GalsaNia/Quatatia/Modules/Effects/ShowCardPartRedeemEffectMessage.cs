using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Effects
{
		//Showing redeem effects in a screen param. This is for card parts given when a comic is finished, so card does not dissapear instantly when the window is closed
		public class ShowCardPartRedeemEffectMessage:MessageBase
		{
				/// <summary>
				/// A delay of 0 or less starts the flight in the same frame. A null callback means
				/// nothing is notified on arrival.
				/// </summary>
				public ShowCardPartRedeemEffectMessage(object sender, UnityEngine.Vector3 screenPosition, ICard card, OnMoveTargetReached targetReachedCallback = null ,float delay = 0.0f):base(sender)
				{
						this.ScreenPosition = screenPosition;
						this.Card = card;
						this.OnTargetReached = targetReachedCallback;
						this.Delay = delay;
				}

				/// <summary>
				/// This is applied as a world position under EffectManager, with no random drop
				/// offset.
				/// </summary>
				public UnityEngine.Vector3 ScreenPosition
				{
						get; private set;
				}

				public ICard Card
				{
						get; private set;
				}

				public OnMoveTargetReached OnTargetReached
				{
						get; private set;
				}

				public float Delay
				{
						get; private set;
				}
		}
}
