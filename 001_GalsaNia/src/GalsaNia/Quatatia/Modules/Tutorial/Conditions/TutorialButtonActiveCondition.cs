/*
 * Counts TutorialButtonActiveMessage events for one configured button and fulfils once the count
 * reaches the target. InitParam fills the button id, an optional sub id and the amount from
 * parameter nodes. Init subscribes through the base class, so the subscription is disposed when
 * the condition completes or is deactivated. Each matching message bumps Progress, and the base
 * setter decides between a progress event and fulfilment.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class TutorialButtonActiveCondition : TutorialCondition
    {
        private string _id;
        private string _subId;

        public TutorialButtonActiveCondition(int id, IMessageBus bus) : base(id, bus)
        {
            _target = 1;
        }

        public override void InitParam(IGraphSerializer param)
        {
            // Each call handles one parameter node, chosen by its name attribute; nodes with other
            // names are ignored.
            if( param.GetAttribute("name", string.Empty).Equals("id"))
            {
                _id = param.GetAttribute("value", string.Empty);
            }

            if( param.GetAttribute("name", string.Empty).Equals("subId"))
            {
                _subId = param.GetAttribute("value", string.Empty);
            }

            if (param.GetAttribute("name", string.Empty).Equals("amount"))
            {
                // int.Parse throws on a non-numeric value. With amount 3, three matching messages
                // are needed.
                _target = int.Parse(param.GetAttribute("value", string.Empty));
            }
        }

        protected virtual bool Matches(TutorialButton button)
        {
            // When _subId is the empty string, the SubId check is skipped, so any button with the
            // same Id matches; otherwise both must be equal.
            if (_id == button.Id && (_subId == string.Empty || _subId == (string)button.SubId.Get()))
                return true;

            return false;
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<TutorialButtonActiveMessage>(OnTutButtonActivated));
        }

        protected override void Deinit()
        {
            // intentionally left blank
        }

        private void OnTutButtonActivated(TutorialButtonActiveMessage msg)
        {
            if(Matches(msg.Button))
            {
                Progress++;
            }
        }
    }
}
