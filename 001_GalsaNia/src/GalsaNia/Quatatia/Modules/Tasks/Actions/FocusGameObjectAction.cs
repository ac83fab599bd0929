/*
 * Task action that publishes its stored SmoothFocusMessage on the bus whenever Do is called; the
 * same instance is republished each time.
 */
namespace GalsaNia.Quatatia.Modules.Tasks.Actions
{
    using GalsaNia.Core.Messages;

    public class FocusGameObjectAction : ITaskAction
    {
        private IMessageBus _bus;
        private SmoothFocusMessage _message;

        public FocusGameObjectAction(SmoothFocusMessage message, IMessageBus bus)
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
