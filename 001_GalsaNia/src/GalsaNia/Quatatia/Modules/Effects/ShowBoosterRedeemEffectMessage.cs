/*
 * Asks EffectManager to fly a booster card from a screen point to its HUD target after an optional
 * delay. Values are fixed at construction.
 */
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
		public class ShowBoosterRedeemEffectMessage:MessageBase
		{
				public ShowBoosterRedeemEffectMessage(object sender, UnityEngine.Vector3 screenPosition, ICard card, OnMoveTargetReached targetReachedCallback = null ,float delay = 0.0f):base(sender)
				{
						this.ScreenPosition = screenPosition;
						this.Card = card;
						this.OnTargetReached = targetReachedCallback;
						this.Delay = delay;
				}

				/// <summary>
				/// Applied by the receiver as a world position, without jitter.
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

				/// <summary>
				/// Seconds to wait before the flight; zero or less skips the wait.
				/// </summary>
				public float Delay
				{
						get; private set;
				}
		}
}
