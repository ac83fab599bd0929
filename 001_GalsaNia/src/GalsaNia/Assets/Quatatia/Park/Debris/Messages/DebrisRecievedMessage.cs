/*
 * A bus message that carries a list of received debris together with its sender.
 */
using GalsaNia.Assets.Park.Debris;
using GalsaNia.Core.Messages;
using System.Collections.Generic;

namespace GalsaNia.Assets.Quatatia.Park.Debris.Messages
{
	public class DebrisRecievedMessage : MessageBase
	{
		public List<VODebris> Debris;

		public DebrisRecievedMessage(object sender, List<VODebris> debris) : base(sender)
		{
			this.Debris = debris;
		}
	}
}
