/*
 * Asks EffectManager to fly a resource icon, labelled with an amount, from a grid cell to the
 * resource HUD target. All values are fixed at construction.
 */
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Animals;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ShowCollectResourceEffectMessage : MessageBase
    {
		/// <summary>
		/// The callback defaults to null, so senders may omit it.
		/// </summary>
		public ShowCollectResourceEffectMessage(object sender, Cell position, int amount, Sprite sprite, OnMoveTargetReached targetReachedCallback = null)
			: base(sender)
        {
            Position = position;
            Amount = amount;
            Sprite = sprite;
            OnTargetReached = targetReachedCallback;
        }

        /// <summary>
        /// A grid cell, converted by the receiver to canvas coordinates and jittered sideways.
        /// </summary>
        public Cell Position
        {
            get; private set;
        }

        public int Amount
        {
            get; private set;
        }

        public Sprite Sprite
        {
            get; private set;
        }

        public OnMoveTargetReached OnTargetReached
        {
            get;
            private set;
        }
    }
}
