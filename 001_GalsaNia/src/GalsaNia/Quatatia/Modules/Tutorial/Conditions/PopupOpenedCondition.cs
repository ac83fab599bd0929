/*
 * Counts openings of one popup kind. Each opened-popup message whose PopupType.Name equals the
 * "popup" parameter adds 1 to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PopupOpenedCondition : TutorialCondition
    {
        string _popupType;
        
        public PopupOpenedCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "popup")
                _popupType = param.GetAttribute("value", string.Empty);
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PopupOpenedMessage>(OnPopupOpened));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnPopupOpened(PopupOpenedMessage msg)
        {
            // Compares by exact, case-sensitive name. An unset _popupType only matches a null
            // name.
            if (msg.PopupType.Name == _popupType)
                Progress++;
        }
    }
}
