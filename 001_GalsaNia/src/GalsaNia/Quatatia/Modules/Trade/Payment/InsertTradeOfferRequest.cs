/*
 * Payment request for placing a trade offer, optionally aimed at one friend. Once price validation
 * succeeds, it shows a confirmation popup of the given notification type, and its OK button calls
 * OnPopupConfirmation. PerformPurchase then sends the card ids, slot type, random flag and friend
 * id to the trade payment service. Result and fault are routed back to the base callbacks.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System;


namespace GalsaNia.Quatatia.Modules.Trade.Payment
{
	public class InsertTradeOfferRequest<TTradable> : BasePaymentRequest<TradePaymentService, InsertTradeOfferResponse> where TTradable : ITradable
	{
		TTradable _offer;
		TTradable _request;
		IFriend _friend;
		/// <summary>
		/// When true, the requested card's id is not sent.
		/// </summary>
		bool _randomTrade;
		string _slotType;

		Type _type;

		public InsertTradeOfferRequest (IPrice price, TTradable offer, TTradable request, string slotType, bool randomTrade, IFriend friend, TradePaymentService paymentService, Type notificationType) : base (price, 1, paymentService)
		{
			_offer = offer;
			_request = request;
			_friend = friend;
			_randomTrade = randomTrade;
			_slotType = slotType;

			_type = notificationType;
		}
		protected override void OnValidatePriceSuccess ()
		{
			// A non-null friend selects the friend texts. A price above zero swaps in the price
			// texts with the amount and the currency name.
			string headline = _friend != null ? Loca.Get("trade_insert_friend_offer_confirm_headline") : Loca.Get("trade_insert_offer_confirm_headline");
			string content = _friend != null ? Loca.Get("trade_insert_friend_offer_confirm", new string[] { "friend", _friend.Name }) : Loca.Get("trade_insert_offer_confirm");
			
			if (_selectedPrice.Price > 0)
			{
				string amount = _selectedPrice.Price.ToString();
				string currency = Loca.Get("currency_" + _selectedPrice.Currency.ToString().ToLower());

				content = _friend != null ? Loca.Get("trade_insert_friend_offer_confirm_price", new string[] { "friend", _friend.Name, "amount", amount, "currency", currency }) : Loca.Get("trade_insert_offer_confirm_price", new string[] { "amount", amount, "currency", currency });
			}
			
			NotificationConfig notificationConfig = new NotificationConfig(_type, new NotificationButton[]{
				new NotificationButton(Loca.Get("alert_button_ok"), OnPopupConfirmation, true)
			}, new TradeNotificationData<TTradable>()
			{
				Price = _selectedPrice,
				Title = headline,
				Content = content,
				Offer = _offer,
				Request = _request,
				LeftSubTitle = Loca.Get("trade_declined_offer_offered_card_headline"),
				RightSubTitle = Loca.Get("trade_declined_offer_requested_card_headline")
			});
			
			Bus.Publish(new ShowPopupMessage(this, notificationConfig));
		}

		protected override void PerformPurchase ()
		{
			// A random trade sends 0 as the request id, and a missing friend sends -1, so a random
			// offer with no friend sends the offer id, 0, the slot type, true and -1. _request.Id
			// is only read when the trade is not random.
			Service.InsertTradeOffer(_offer.Id, _randomTrade ? 0 : _request.Id, _slotType, _randomTrade, _friend != null ? _friend.Id : -1, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}	
		
		protected override void OnPerformPurchaseSuccess (InsertTradeOfferResponse response)
		{
			base.OnPerformPurchaseSuccess (response);
		}
	}
}
