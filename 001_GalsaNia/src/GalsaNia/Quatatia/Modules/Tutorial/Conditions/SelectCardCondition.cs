/*
 * Passes every selected card to CardCondition's CheckProgress, which decides whether it counts.
 * InitParam is not overridden here, so parameter handling is inherited.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Modules.Cards.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class SelectCardCondition : CardCondition
    {
        public SelectCardCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
        {
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<CardSelectedMessage>(OnCardSelected));
        }

        protected override void Deinit()
        {
        }

        private void OnCardSelected(CardSelectedMessage msg)
        {
            CheckProgress(msg.Card);
        }
    }
}
