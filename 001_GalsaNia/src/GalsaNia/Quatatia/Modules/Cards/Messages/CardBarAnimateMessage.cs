/*
 * Message carrying a flag that says whether a card bar animation starts. The flag is fixed at
 * construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Cards.Messages
{
    public class CardBarAnimateMessage : MessageBase
    {
		public CardBarAnimateMessage(object sender, bool animStart) : base(sender)
		{
			this.animationStarts = animStart;
		}

        public bool animationStarts { get; private set; }
    }
}
