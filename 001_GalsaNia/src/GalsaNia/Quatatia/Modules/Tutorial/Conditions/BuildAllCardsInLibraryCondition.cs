/*
 * Two tutorial conditions driven by GameEntityBuiltMessage. BuildAllCardsInLibraryCondition is
 * fulfilled once no matching card among the user's cards has a Count above zero; it checks at Init
 * and after each matching build. BuildCardCondition adds one to Progress for each built entity
 * whose card matches.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class BuildAllCardsInLibraryCondition : CardCondition
    {
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            // Also checked at Init, so the condition is met immediately when no matching cards are
            // held.
            CheckCondition();
        }

        
        protected override void Deinit()
        {
        }
        
        void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            if(CardMatches(msg.Card))
            {
                CheckCondition();
            }
        }

        ICardManager _cards;

        public BuildAllCardsInLibraryCondition(int id, Core.Messages.IMessageBus bus, int target = 1) : base(id, bus, target)
        {
            _cards = ServiceLocator.Instance.GetService<ICardManager>();
        }

        private void CheckCondition()
        {
            var cards = _cards.GetUserCards();
            // Any matching card with Count above zero blocks fulfilment. Fulfilled is only set to
            // true here and is never cleared.
            var hasUnbuildCards = cards.Any(c => CardMatches(c) && c.Count > 0);

            if (!hasUnbuildCards)
            {
                Fulfilled = true;
            }
        }
    }

    public class BuildCardCondition : CardCondition
    {
        public BuildCardCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target){ }

        protected override void Init()
        {
            Subscribed(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
        }

        protected override void Deinit()
        {
        }
        
        void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            // CheckProgress ignores a null card and counts only cards that pass CardMatches.
            CheckProgress(msg.Card);
        }
    }
}
