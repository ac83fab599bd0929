/*
 * Data object for the hire popup. BuyEmployeeNotification's ProcessData ignores it, so its fields
 * are read only by the shared notification code.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class BuyEmployeeNotificationData : INotificationData
    {
        public string Title    { get; set; }
        public string Content  { get; set; }
        public PopupPriority Priority  { get; set; }
        public bool ShowInForeignPark  { get; set; }
        public bool Minimizeable  { get; set; }
    }
}
