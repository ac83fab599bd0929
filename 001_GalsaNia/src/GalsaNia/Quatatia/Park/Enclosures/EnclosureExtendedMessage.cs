/*
 * Message-bus payload carrying an enclosure's data provider; the enclosure path unblocker
 * subscribes to it and reruns path unblocking when one arrives.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Enclosures
{
    public class EnclosureExtendedMessage : MessageBase
    {
        public EnclosureExtendedMessage(object sender, EnclosureDataProvider enclosure)
            : base(sender)
        {
            Enclosure = enclosure;
        }

        public EnclosureDataProvider Enclosure { get; private set; }
    }
}
