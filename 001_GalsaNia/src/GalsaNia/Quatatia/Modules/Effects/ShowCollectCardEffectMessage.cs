/*
 * Asks EffectManager to show a card dropped at a grid cell flying to the HUD target for its card
 * type. Values are fixed at construction.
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


namespace GalsaNia.Quatatia.Modules.Effects
{
    public class ShowCollectCardEffectMessage : MessageBase
    {
        public ShowCollectCardEffectMessage(object sender, Cell position, ICard card, OnMoveTargetReached targetReachedCallback)
            : base(sender)
        {
            Position = position;
            Card = card;
            OnTargetReached = targetReachedCallback;
        }

        /// <summary>
        /// A grid cell, converted to canvas coordinates and shifted sideways by 0.1–0.2.
        /// </summary>
        public Cell Position
        {
            get; private set;
        }

        public ICard Card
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
