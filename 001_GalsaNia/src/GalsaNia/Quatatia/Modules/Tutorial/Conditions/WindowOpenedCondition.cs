/*
 * Fulfils when the configured window type is open, either already open at activation or on a
 * WindowOpenedMessage whose type name matches. The type name comes from the "window" parameter.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Navigator.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class WindowOpenedCondition : TutorialCondition
    {
        private string _windowType;
        private ITutorialManager _tutorialManager;

        public WindowOpenedCondition(int id, IMessageBus bus) : base(id, bus)
        {
            _target = 1;
        }

        public override void InitParam(IGraphSerializer param)
        {
            if(param.GetAttribute("name", string.Empty).Equals("window"))
            {
                _windowType = param.GetAttribute("value", string.Empty);
            }
        }

        protected override void Init()
        {
            // The token is registered before the check below, so fulfilling right away disposes it
            // as well.
            Subscribed(_bus.Subscribe<WindowOpenedMessage>(OnWindowOpened));

            _tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();

            // A window already open at activation completes the condition without waiting for a
            // message.
            if(_tutorialManager.Navigator.IsWindowOpen(_windowType))
            {
                Progress++;
            }
        }

        protected override void Deinit()
        {
            // intentionally left blank ;)
        }

        private void OnWindowOpened(WindowOpenedMessage msg)
        {
            // Only an exact match of the message's window type Name with the configured "window"
            // value counts.
            if(msg.WindowType.Name == _windowType)
            {
                Progress++;
            }
        }
    }
}
