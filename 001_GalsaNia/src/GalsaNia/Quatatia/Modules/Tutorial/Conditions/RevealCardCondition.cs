/*
 * Counts revealed cards toward an amount target, fed by two messages. Each CardRevealedMessage
 * that carries a card adds 1. Each BoosterOpenedMessage adds the booster manager's revealed-card
 * count.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class RevealCardCondition : TutorialCondition
    {
        IBoosterManager _boosterManager;
        public RevealCardCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
        {
            // The booster manager is resolved in the constructor, so the service must be
            // registered before this condition is built.
            _boosterManager = ServiceLocator.Instance.GetService<IBoosterManager>();
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "amount")
                _target = int.Parse(param.GetAttribute("value", string.Empty));
        }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<CardRevealedMessage>(OnCardRevealed));
            Subscribed(_bus.Subscribe<BoosterOpenedMessage>(OnBoosterOpened));
        }

        protected override void Deinit()
        {
        }

        private void OnBoosterOpened(BoosterOpenedMessage msg)
        {
            // Adds the count one step at a time. A count of 3 raises Progress by 3, and 0 or less
            // leaves it unchanged.
            for (int i = 0; i < _boosterManager.GetRevealedCardsCount(); i++)
            {
                Progress++;
            }
        }

        private void OnCardRevealed(CardRevealedMessage msg)
        {
            if (msg.Card != null)
                Progress++;
        }
    }
}
