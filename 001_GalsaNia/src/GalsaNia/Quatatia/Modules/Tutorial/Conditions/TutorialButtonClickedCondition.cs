/*
 * Counts TutorialButtonClickedMessage events for one configured button id and optional sub id, and
 * fulfils after "amount" matching clicks, one by default. Settings arrive one parameter node per
 * InitParam call. The bus subscription is made in Init and registered with the base class, which
 * disposes it on fulfilment or DeActivate.
 */
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class TutorialButtonClickedCondition : TutorialCondition
    {
        private string _id;
        private string _subId;

        public TutorialButtonClickedCondition(int id, IMessageBus bus) : base(id, bus)
        {
            _target = 1;
        }

        public override void InitParam(IGraphSerializer param)
        {
            // Only the node whose name attribute is "id", "subId" or "amount" changes anything; a
            // node can set at most one field.
            if (param.GetAttribute("name", string.Empty).Equals("id"))
            {
                _id = param.GetAttribute("value", string.Empty);
            }

            if (param.GetAttribute("name", string.Empty).Equals("subId"))
            {
                _subId = param.GetAttribute("value", string.Empty);
            }

            if (param.GetAttribute("name", string.Empty).Equals("amount"))
            {
                // A value such as "2" means the second matching click fulfils; a non-numeric value
                // makes int.Parse throw.
                _target = int.Parse(param.GetAttribute("value", string.Empty));
            }
        }

        protected virtual bool Matches(TutorialButton button)
        {
            // An empty-string _subId accepts any sub id without reading button.SubId; any other
            // value must equal the button's SubId.
            if (_id == button.Id && (_subId == string.Empty || _subId == (string)button.SubId.Get()))
                return true;

            return false;
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<TutorialButtonClickedMessage>(OnTutButtonClicked));
        }

        protected override void Deinit()
        {
            // intentionally left blank
        }

        private void OnTutButtonClicked(TutorialButtonClickedMessage msg)
        {
            if (Matches(msg.Button))
            {
                Progress++;
            }
        }
    }
}
