/*
 * Bus message published by LogManager once a notifications page has been cached and can be read.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog.Messages
{
    using GalsaNia.Core.Messages;

    public class SystemNotificationsReceivedMessage : MessageBase
    {
        public SystemNotificationsReceivedMessage(object sender) : base(sender)
        {
        }
    }
}
