/*
 * Tutorial condition that adds one to Progress for each successful card purchase whose new card
 * matches the configured name or category.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class BuyCardCondition : CardCondition
    {
        public BuyCardCondition(int id, IMessageBus bus, int target = 1) : base(id, bus, target){ }
        
        protected override void Init()
        {
            Subscribed(_bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnCardBought));
        }

        protected override void Deinit()
        {
        }
        
        void OnCardBought(PaymentSuccessMessage<BuyCardResponse> msg)
        {
            // Purchases whose response carries no new card are ignored; CheckProgress does the
            // matching.
            if(msg.Response.NewCard != null)
            {
                CheckProgress(msg.Response.NewCard);
            }
        }
    }
}
