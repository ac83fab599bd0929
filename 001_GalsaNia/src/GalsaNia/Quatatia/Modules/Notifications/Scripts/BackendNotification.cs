/*
 * Notification fed by backend data: it takes its Id from that data and, on Close, tells the
 * backend notification manager that this Id was fetched before the normal close runs.
 */
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class BackendNotification<T> : AbstractNotification<T> where T: BackendNotificationData
    {
        protected T _backendData;
        protected IBackendNotificationManager _manager;

        public BackendNotification() : base() { }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IBackendNotificationManager>();
        }

        protected override void ProcessData(T data)
        {
            _backendData = data;
            Id = _backendData.Id;
        }

        public override void Close()
        {
            // Runs before base.Close, so it repeats even when base.Close returns early because the
            // popup is already closed.
            SetFetched();
            base.Close();
        }

        protected virtual void SetFetched()
        {
            _manager.SetNotificationFetched(Id);
        }
    }
}
