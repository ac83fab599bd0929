/*
 * Buys a card through CardPaymentService using the shared payment request flow, with the card's
 * own price and the requested amount. PerformPurchase plays a sound first: collect_money for most
 * cards, and the sound named after the card for animals. It then sends the purchase, and the base
 * class's result and fault handlers receive the reply.
 */
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
    public class BuyCardRequest : BasePaymentRequest<CardPaymentService, BuyCardResponse>
    {
        private ICard _card;

        public BuyCardRequest(ICard card, int amount, CardPaymentService paymentService)
            : base(card.Price, amount, paymentService)
        {
            _card = card;
        }

        protected override void PerformPurchase()
        {
            if (_card.type != CardType.Animal)
            {
                GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("collect_money");
            }
            else
            {
                GalsaNia.Core.Service.ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(_card.name);
            }
            
            Service.BuyCard(_card, _amount, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
