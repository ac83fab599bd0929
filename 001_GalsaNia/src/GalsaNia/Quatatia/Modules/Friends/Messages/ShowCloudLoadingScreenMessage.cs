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
	/// <summary>
	/// EffectManager hides all effects on receipt, whatever AnimateClosing holds.
	/// </summary>
	public class ShowCloudLoadingScreenMessage:MessageBase
	{
		//Use boolean to indicate if Cloud controller should animate the closing cloud
		public ShowCloudLoadingScreenMessage(object sender, bool animateClosing):base(sender)
		{
			AnimateClosing = animateClosing;
		}

		/// <summary>
		/// This is public set, so receivers may change it after sending.
		/// </summary>
		public bool AnimateClosing {get;set;}
	}
}
