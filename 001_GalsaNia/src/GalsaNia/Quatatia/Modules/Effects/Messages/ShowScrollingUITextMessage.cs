/*
 * Message bus request for a scrolling UI text. The constructor sets Text and Position, and both
 * can still be changed afterwards.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ShowScrollingUITextMessage : MessageBase
    {
        #region Constructor

            public ShowScrollingUITextMessage(object sender, string text, Vector3 position) : base(sender) 
            {
                Position = position;
                Text = text;
            }

        #endregion

        #region Public Properites
            public string Text { get; set; }

            public Vector3 Position { get; set; }

        #endregion
    }
}
