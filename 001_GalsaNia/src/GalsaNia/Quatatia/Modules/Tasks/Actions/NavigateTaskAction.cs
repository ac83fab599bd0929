/*
 * Task action that republishes the same stored Navigate message on the bus each time Do runs,
 * triggering navigation.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    using GalsaNia.Core.Messages;

    public class NavigateTaskAction : ITaskAction
    {
        private IMessageBus _bus;
        private Navigate _message;

        public NavigateTaskAction(Navigate message, IMessageBus bus)
        {
            _message = message;
            _bus = bus;
        }

        public void Do()
        {
            _bus.Publish(_message);
        }
    }
}
