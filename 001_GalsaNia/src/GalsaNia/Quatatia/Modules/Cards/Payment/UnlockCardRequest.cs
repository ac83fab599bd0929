/*
 * Unlocks a card through CardPaymentService as a one-unit payment at a given price, with the base
 * validation step skipped. Once the price is validated, it checks that the user level and balance
 * providers are set. It then either shows a confirmation popup naming the card and the price's
 * minimum level, or fails with a balance failure that matches the currency. PerformPurchase sends
 * the unlock request, and UnlockCardResponse wraps the returned card in UnlockCardData.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
    public class UnlockCardRequest : BasePaymentRequest<CardPaymentService, UnlockCardResponse>
    {
        ICard _card;

        public UnlockCardRequest(ICard card, IPrice price, CardPaymentService paymentService)
            : base(price, 1, paymentService)
        {
            _card = card;
            _skipValidateStep = true;
        }

        protected override void OnValidatePriceSuccess()
        {
            if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }
            else
            {
                if (Balance.Balance.IsSufficient(_selectedPrice))
                {
                    ShowConfirmationPopup(Loca.Get("purchase_unlock_item_title"),
                        Loca.Get("purchase_unlock_item_content", "level", _selectedPrice.MinLevel.ToString(), "item", _card.Translation), _card);
                }
                else
                {
                    // A shortfall in the Default currency is reported as Balance, and a shortfall
                    // in any other currency as BalancePremium.
                    OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                }
            }
        }

        protected override void PerformPurchase()
        {
            Service.UnlockCard(_card, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }

    public class UnlockCardData
    {
        public UnlockCardData()
        {
        }

        public VOCard Card { get; set; }
    }

    public class UnlockCardResponse : PaymentResponse
    {
        public UnlockCardResponse()
        {
        }

        public UnlockCardData Data { get; set; }
    }
}
