/*
 * Payload-free bus message whose only content is the sender.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Messages
{
    using GalsaNia.Core.Messages;

    public class RegisterTaskHandlerMessage : MessageBase
    {
        public RegisterTaskHandlerMessage(object sender) : base(sender)
        {
        }
    }
}
