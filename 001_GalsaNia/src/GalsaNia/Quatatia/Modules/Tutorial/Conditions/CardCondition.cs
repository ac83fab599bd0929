/*
 * Base class and three concrete tutorial conditions that count events about cards matching a
 * configured name or category. InitParam reads the filter and the target from graph parameters.
 * CardMatches applies the filter, and CheckProgress adds one to Progress for each matching card.
 * Subclasses subscribe to a message in Init and feed its card to CheckProgress.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
	public abstract class CardCondition : TutorialCondition
    {
        protected string _cardName;
		private int _cardCategory;


		public CardCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target){ }



		/// <summary>
		/// Each call handles one parameter, picked by its "name" attribute. The "category" and
		/// "amount" values go through int.Parse and throw FormatException when not numeric.
		/// "amount" overrides the target given to the constructor.
		/// </summary>
		public override void InitParam(IGraphSerializer param)
		{
			if(param.GetAttribute("name", string.Empty) == "cardName")
			{
				_cardName = param.GetAttribute("value", string.Empty);
			}
			if(param.GetAttribute("name", string.Empty) == "category")
			{
				_cardCategory = int.Parse(param.GetAttribute("value", string.Empty));
			}
			if(param.GetAttribute("name", string.Empty) == "amount")
			{
				_target = int.Parse(param.GetAttribute("value", string.Empty));
			}
		}

		/// <summary>
		/// Checks the progress on a IEntity than was created in the game world.
		/// </summary>
		/// <param name='card'>
		/// Card.
		/// </param>
		protected virtual void CheckProgress(ICard card)
		{
			if(card != null && CardMatches(card))
			{
				Progress ++;
			}
		}

		protected virtual bool CardMatches(ICard card)
		{
            // Match rules, where && binds before ||. An empty-string name matches every card, and
            // no name with category 0 also matches every card. A name matches only when category
            // is 0. Otherwise the category is a bit mask: 6 matches a card of category 2 (6 & 2 =
            // 2) but not one of category 1.
            if (_cardName == string.Empty || (_cardName == null && _cardCategory == 0) || (_cardName == card.name && _cardCategory == 0 || (_cardCategory & card.category) > 0))
			{
				return true;
			}
			return false;
		}
	}


    public class CardInLibraryCondition : CardCondition
    {
        private ICardManager _cardManager;

		public CardInLibraryCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target)
		{
				
		}
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PaymentSuccessMessage<GalsaNia.Quatatia.Modules.Cards.Payment.BuyCardResponse>>(OnCardBought));
            
            _cardManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ICardManager>();
            
            CheckIfCardInLibrary();
        }

        
        protected override void Deinit()
        {
        }
        
        void CheckIfCardInLibrary()
        {
            // Matches by name only, ignoring the category filter, and seeds Progress with the
            // Count of that held card. When no card matches, Progress is left unchanged.
            var card = _cardManager.GetUserCards().FirstOrDefault(each => each.name == _cardName);
            
            if(card != null)
            {
                Progress = card.Count;
            }
        }
        
        void OnCardBought(PaymentSuccessMessage<GalsaNia.Quatatia.Modules.Cards.Payment.BuyCardResponse> msg)
        {
            if(msg.Response.NewCard != null)
            {
                CheckProgress(msg.Response.NewCard);
            }
        }
    }

	public class CardPlacementStartedCondition : CardCondition
    {
		public CardPlacementStartedCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target) {}

		protected override void Init()
		{
			Subscribed(_bus.Subscribe<PlacementStartedMessage>(OnPlacementStarted));
		}
		protected override void Deinit()
		{

		}
		private void OnPlacementStarted(PlacementStartedMessage msg)
		{
			// Only placements of type CardPlacementInputmode carry a card; other placement modes
			// are ignored.
			if(msg.Placement is global::Assets.Scripts.ViewModels.CardPlacementInputmode)
				CheckProgress((msg.Placement as global::Assets.Scripts.ViewModels.CardPlacementInputmode).Card);
		}
	}
}
