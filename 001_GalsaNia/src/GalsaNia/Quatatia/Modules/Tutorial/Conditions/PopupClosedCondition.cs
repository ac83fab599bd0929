/*
 * Counts closings of one kind of popup. InitParam stores the "popup" value, and each closed-popup
 * message whose PopupType.Name equals it adds 1 to Progress.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class PopupClosedCondition : TutorialCondition
    {
        string _popupType;
        
        public PopupClosedCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "popup")
                _popupType = param.GetAttribute("value", string.Empty);
        }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PopupClosedMessage>(OnPopupClosed));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnPopupClosed(PopupClosedMessage msg)
        {
            // The == comparison is ordinal and case-sensitive, so the parameter must match
            // PopupType.Name exactly.
            if (msg.PopupType.Name == _popupType)
                Progress++;
        }
    }
}
