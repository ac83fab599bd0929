/*
 * Bus signal that shows or hides a waiting indicator. ElementType names the flow it belongs to
 * (REDEEM or COMPLETE) and is left null when hiding.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.CardParts.Messages
{
    public class ToggleWaitingForResponseMessage : MessageBase
    {
        public const string REDEEM = "redeem";
        public const string COMPLETE = "complete";

        public ToggleWaitingForResponseMessage(object sender, bool showElements, string elementType = null)
            : base(sender)
        {
            ShowElements = showElements;
            ElementType = elementType;
        }

        public bool ShowElements { get; set; }
        public string ElementType { get; set; }
    }
}
