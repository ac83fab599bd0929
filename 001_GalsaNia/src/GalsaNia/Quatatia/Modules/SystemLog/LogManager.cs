/*
 * Fetches system notifications through SystemLogService and caches the last received page.
 * RetrieveNotifications only queues the request. When the call completes, the handler stores the
 * entries and total and publishes SystemNotificationsReceivedMessage, after which callers read the
 * cache through GetEntries. The completion handler is attached in InitializeSelf and removed in
 * DeInitializeSelf, so responses outside that span are not cached.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Settings;
    using Messages;
    using System.Collections.Generic;
    using System.Linq;
    using DataTransfer;

    public class LogManager : InitializableService, ILogManager
    {
        private List<ILogEntry> _notifications;

        private SystemLogService _service;

        public LogManager(SystemLogService service, ISettingsManager settings, IMessageBus bus) : base(bus)
        {
            _service = service;
        }

        public int TotalMessages { get; set; }

        public override int PriorityNum
        {
            get { return 4; }
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Low; }
        }

        protected override void InitializeSelf()
        {
            _service.getSystemNotifications.OnComplete += getSystemNotifications_OnComplete;
        }

        protected override void DeInitializeSelf()
        {
            _service.getSystemNotifications.OnComplete -= getSystemNotifications_OnComplete;
        }

        public void RetrieveNotifications(int count, int offset)
        {
            _service.GetSystemNotifications(count, offset, null);
        }

        /// <summary>
        /// Returns the last cached page whatever the arguments, and null before the first response
        /// arrives.
        /// </summary>
        public IEnumerable<ILogEntry> GetEntries(int rowCount, int offset)
        {
            return _notifications;
        }

        private void getSystemNotifications_OnComplete(GetSystemNotificationsResponse response)
        {
            TotalMessages = response.Total;
            // Replaces the whole cache, casting each item to ILogEntry.
            _notifications = response.Data.Cast<ILogEntry>().ToList();
            _bus.Publish(new SystemNotificationsReceivedMessage(this));
        }
    }
}
