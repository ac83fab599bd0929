/*
 * Message bus request for a visual effect of a given EffectType. The constructor sets only the
 * effect. The sender fills in whichever position, cell, target, delay, amount, employee, zoom
 * target or text properties the effect needs, through setters or an object initializer.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using UnityEngine;
namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ShowEffectMessage : MessageBase
    {
        #region Constructor
        public ShowEffectMessage(object sender, EffectType effect) : base(sender) 
        { 
            Effect = effect;
        }
        #endregion

        #region Public Properties
            
            public EffectType Effect { get; set; }

            public Vector3 ScreenWorldPosition { get; set; }

            public Cell GameCell { get; set; }

            public CellSet GameCells { get; set; }

            public float Delay { get; set; }

            public GameEntity EffectTarget { get; set; }

            public int Amount { get; set; }

		    public GameEntity Employee { get; set; }

            public GameEntity ZoomTarget { get; set; }

        	public string TargetText { get; set; }

        #endregion
    }
}
