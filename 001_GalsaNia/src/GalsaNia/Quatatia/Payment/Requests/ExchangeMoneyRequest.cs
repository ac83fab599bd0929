/*
 * Trades premium currency for default currency. After base validation it checks that the balance
 * covers _amount of the selected currency and shows a confirmation with the default amount
 * received. On confirmation it asks PaymentService to exchange _amount.
 */
using System;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Payment.Requests{
	public class ExchangeMoneyRequest : BasePaymentRequest<PaymentService, ExchangeMoneyResponse>{
		private int _benefit;

		public ExchangeMoneyRequest(IPrice price, int amount, PaymentService paymentService, int benefit) : base(price, amount, paymentService){
			_benefit = benefit;
        }

		protected override void OnValidatePriceSuccess()
        {
            // Checks _amount units of the selected currency, the same quantity later sent to
            // ExchangeMoney.
            if (!Balance.Balance.IsSufficient(_selectedPrice.Currency, _amount))
            {
                OnFail((_selectedPrice.Currency == Currency.Default) ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return;
            }

            // The amount received is price times _benefit; for example, price 2 with benefit 100
            // shows 200 default currency.
            IPrice price = new VOPrice(0, _selectedPrice.Price * _benefit, Currency.Default);
            string item  = _benefit + " " + Loca.Get("currency_" + Currency.Default.ToString().ToLower());

            ShowConfirmationPopup(
                Loca.Get("purchase_exchange_money_title"),
                Loca.Get("purchase_exchange_money_content", "item", item, "price", _amount + (string.Empty), "currency", Loca.Get("currency_" + Currency.Premium.ToString().ToLower())),
                "icon_trade", 
                price
            );
        }

        protected override void PerformPurchase(){
            Service.ExchangeMoney(_amount, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
