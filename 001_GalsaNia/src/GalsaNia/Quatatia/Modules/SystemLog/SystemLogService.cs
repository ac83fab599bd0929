/*
 * Wraps the getSystemNotifications remote call on the "user" service. GetSystemNotifications
 * builds a message with the paging arguments and queues it. Results arrive later through the call
 * object's OnComplete event.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    using DataTransfer;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Quatatia.WebServices;
    public class SystemLogService : BaseService
    {
        /// <summary>
        /// Public so listeners such as LogManager can attach to its OnComplete event.
        /// </summary>
        public UpJsonCall<GetSystemNotificationsResponse> getSystemNotifications;
        public SystemLogService(IRemoteServices remoting) : base(remoting, "user")
        {
            getSystemNotifications = new UpJsonCall<GetSystemNotificationsResponse>(this, "getSystemNotifications");
        }

        /// <summary>
        /// Initiate the webservice call
        /// </summary>
        public void GetSystemNotifications(int count, int offset, string[] filter)
        {
            WebMessage message = RemoteServices.CreateMessage();
            getSystemNotifications.PrepareMessage(message, count, offset, filter);
            RemoteServices.QueueMessage(getSystemNotifications, message);
        }
    }
}
