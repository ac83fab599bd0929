/*
 * Payload-free bus message signalling that mini tasks have been received.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    using GalsaNia.Core.Messages;

    public class MiniTasksReceivedMessage : MessageBase
    {
        public MiniTasksReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
