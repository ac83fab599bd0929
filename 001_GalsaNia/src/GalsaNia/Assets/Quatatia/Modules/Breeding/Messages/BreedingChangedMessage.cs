/*
 * Message published on the bus to carry a breeding process whose state has changed, together with
 * its sender.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Breeding;

namespace GalsaNia.Assets.Quatatia.Modules.Breeding.Messages
{
	public class BreedingChangedMessage : MessageBase
	{
		public VOBreedingProcess Breeding;

		public BreedingChangedMessage(object sender, VOBreedingProcess breeding)
			: base(sender)
		{
			Breeding = breeding;
		}
	}
}
