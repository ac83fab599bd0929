/*
 * Payment request for accepting a trade offer. Once price validation succeeds,
 * OnValidatePriceSuccess shows a confirmation popup of the given notification type, and its OK
 * button calls OnPopupConfirmation. PerformPurchase then sends the offer id, both card ids and the
 * slot type to the trade payment service. Result and fault are routed back to the base callbacks.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System;

using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Trade.Scripts;




namespace GalsaNia.Quatatia.Modules.Trade.Payment
{


	public class AcceptTradeOfferRequest<TTradable> : BasePaymentRequest<TradePaymentService, AcceptTradeOfferResponse> where TTradable : ITradable

	{
		VOTradeOffer<TTradable> _offer;
		string _slotType;

		System.Type _type;

		public AcceptTradeOfferRequest(VOTradeOffer<TTradable> offer, IPrice price, string slotType, TradePaymentService paymentService, System.Type notificationType) : base(price, 1, paymentService)
		{
			_offer = offer;
			_slotType = slotType;
			_type = notificationType;
		}		

		/// <summary>
		/// A personal offer selects the texts that name the friend. A price above zero switches to
		/// the price variants, which add the amount and a currency name looked up under currency_
		/// plus the lowercased currency, so a currency printing as Gold gives currency_gold.
		/// </summary>
		protected override void OnValidatePriceSuccess ()
		{
			string headline = _offer.IsPersonalOffer ? Loca.Get("trade_accept_friend_offer_confirm_headline") : Loca.Get("trade_accept_offer_confirm_headline");
			string content = _offer.IsPersonalOffer ? Loca.Get("trade_accept_friend_offer_confirm", new string[]{ "friend", _offer.Username }) : Loca.Get("trade_accept_offer_confirm");

			if (_selectedPrice.Price > 0)
			{
				string amount = _selectedPrice.Price.ToString();
				string currency = Loca.Get("currency_" + _selectedPrice.Currency.ToString().ToLower());
				
				content = _offer.IsPersonalOffer ? Loca.Get("trade_accept_friend_offer_confirm_price", new string[]{ "friend", _offer.Username, "amount", amount, "currency", currency }) : Loca.Get("trade_accept_offer_confirm_price", new string[]{ "amount", amount, "currency", currency });
			}


			// The sides are swapped for display: the offer's Request is shown on the Offer side
			// and its Offer on the Request side.
			NotificationConfig notificationConfig = new NotificationConfig(_type, new NotificationButton[]{
				new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", OnPopupConfirmation, true)
			}, new TradeNotificationData<TTradable>()
			{
				Price = _selectedPrice,
				Title = headline,
				Content = content,
				Offer = _offer.Request,
				Request = _offer.Offer
			});

			Bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}

		void onBuy (INotification notification)
		{
			PerformPurchase();
		}

		protected override void PerformPurchase ()
		{
			Service.AcceptTradeOffer(_offer.Id, _offer.Offer.Id, _offer.Request.Id, _slotType, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess (AcceptTradeOfferResponse response)
		{
			base.OnPerformPurchaseSuccess (response);

		}

	}
}
