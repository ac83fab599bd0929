/*
 * One page of system notifications from the server. Total is the count the log window uses for its
 * page math.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog.DataTransfer
{
    using System.Collections.Generic;

    public class GetSystemNotificationsResponse
    {
        public List<VOSystemNotification> Data { get; set; }
        public int Total { get; set; }
        public int Offset { get; set; }
    }
}
