/*
 * Adapts the generic trade manager to card parts: it turns backend trade notifications into
 * popups, fills slot and offer data with card objects found by id, and writes changed cards back
 * after trades. InitializeSelf registers one handler per notification code, and each handler reads
 * the notification's Params JSON into a TradeBackendNotification config. Some configs have close
 * callbacks that reload slots, parts, balance or statistics. A missing requested card becomes a
 * VORandomCard of the offered card's rarity. Ending a slot cooldown takes two calls:
 * FinishTradeslotCooldown stores slot and price and shows a popup, and its OK button runs
 * FinishTradeslotCooldownConfirmed to send the payment request.
 */
using System;
using GalsaNia.Core;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Core.Service;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Trade.Scripts;


using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.Statistics;


namespace GalsaNia.Quatatia.Modules.Trade
{
	


	/// <summary>
	/// The overrides below fill in the card-specific parts of the trade flow that BaseTradeManager
	/// declares, with ICard as the tradable type.
	/// </summary>
	public class CardPartTradeManager :  BaseTradeManager<ICard>
	{		
		// Notification types
		private const int EN_NOTIFICATION_TYPE_TRADE_CARDS_TRADED = 110;
		/// <summary>
		/// Each code in this list keys exactly one handler registered in InitializeSelf.
		/// </summary>
		private const int EN_NOTIFICATION_TYPE_TRADE_CARD_RETURNED = 111;
		private const int EN_NOTIFICATION_TYPE_TRADE_FRIEND_TRADE = 112;
		private const int EN_NOTIFICATION_TYPE_TRADE_OFFER_DECLINED = 113;
		private const int EN_NOTIFICATION_TYPE_TRADE_OFFER_CANCELED = 114;

		

		/// <summary>
		/// Card parts are looked up here for notifications and slot data, while offer data and
		/// trade results go through the card manager instead.
		/// </summary>
		private ICardPartManager _cardPartManager;
		private ICardManager _cardManager;
		private IBackendNotificationManager _notifications;
		private ILocalization _loca;
		private IStatistics _statistics;

		/// <summary>
		/// Initializes a new instance of the <see cref="GalsaNia.Upgame.Modules.Trade.CardPartTradeManager"/> class.
		/// </summary>
		public CardPartTradeManager(TradeService service, IMessageBus bus, TradePaymentService paymentService, IPaymentManager payment, ICardPartManager partManager, ICardManager cardManager, IBackendNotificationManager notifications, ILocalization loca, IStatistics statistics) : base(service, bus, paymentService, payment)
		{	
			_cardPartManager = partManager;
			_cardManager = cardManager;
			_notifications = notifications;
			_loca = loca;
			_statistics = statistics;
		}

		/// <summary>
		/// Runs the base setup first and then registers the handlers. A handler only builds its
		/// popup config when the notification manager invokes it for a notification of its code.
		/// </summary>
		protected override void InitializeSelf ()
		{
			base.InitializeSelf ();

			// Cards-traded popup: lost_card fills Offer and gained_card fills Request, and closing
			// it runs OnCardsTraded. Params must hold a friend object with a username, since its
			// value is read without a check.
			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_CARDS_TRADED, (notification) => {
				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[]{
						new NotificationButton(_loca.GetString("alert_button_ok"), null, true)
					}, new TradeBackendNotificationData<ICard>
					{
						Content = _loca.GetString("trade_cards_friend_traded_content", new string[]{ "friend", notification.Params["friend"].Value<string>("username") }),
						Title = _loca.GetString("trade_cards_friend_traded_headline"),
						Id = notification.Id,
						Offer = _cardPartManager.GetCard(notification.Params.Value<int>("lost_card")),
						Request = _cardPartManager.GetCard(notification.Params.Value<int>("gained_card")),
						OnClose = OnCardsTraded,
						LeftSubTitle = _loca.GetString("trade_traded_card"),
						RightSubTitle = _loca.GetString("trade_gained_card")
					});
			});

			// Expired-offer popup. When request_card is missing, null or not above zero (0, for
			// example), Request becomes a VORandomCard built from the given card's rarity, so a
			// rarity that prints as Epic yields the key random_part_epic.
			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_CARD_RETURNED, (notification) => {
				ICard cardGiven = _cardPartManager.GetCard(notification.Params.Value<int>("offer_card"));

				ICard cardGained = notification.Params.Value<int?>("request_card") != null && notification.Params.Value<int>("request_card") > 0 ?
					_cardPartManager.GetCard(notification.Params.Value<int>("request_card")) as ICard :
						new VORandomCard("random_part_" + cardGiven.rarity.ToString().ToLower(), cardGiven.rarity);

				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[]{
						new NotificationButton(_loca.GetString("alert_button_ok"), null, true)
					}, new TradeBackendNotificationData<ICard>
					{
						Content = _loca.GetString("trade_offer_expired_advisor_content"),
						Title = _loca.GetString("trade_offer_expired_advisor_headline"),
						Id = notification.Id,
						Offer = cardGiven,
						Request = cardGained,
						OnClose = OnTradeCardReturned,
						LeftSubTitle = _loca.GetString("trade_declined_offer_offered_card_headline"),
						RightSubTitle = _loca.GetString("trade_declined_offer_requested_card_headline")
					});
			});

			// Friend-trade popup: offer_card is read into cardRequest and request_card into
			// cardOffer, and cardRequest fills Offer. A random request selects the _any text,
			// which omits the requested card's name. The first button opens the trade window; the
			// second only closes.
			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_FRIEND_TRADE, (notification) => {
				ICard cardRequest = _cardPartManager.GetCard(notification.Params.Value<int>("offer_card"));
				ICard cardOffer = notification.Params.Value<int?>("request_card") != null && notification.Params.Value<int>("request_card") > 0 ?
					_cardPartManager.GetCard(notification.Params.Value<int>("request_card")) as ICard :
						new VORandomCard("random_part_" + cardRequest.rarity.ToString().ToLower(), cardRequest.rarity);

				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[]{		
						new NotificationButton(_loca.GetString("alert_button_trade_overview"), OnGotoTradeClicked, true),
						new NotificationButton(_loca.GetString("alert_button_not_now"), null, true)
					}, new TradeBackendNotificationData<ICard>
					{
						Content = cardOffer is VORandomCard ? _loca.GetString("trade_friend_trade_notification_content_any", new string[] { "friend", notification.Params["friend"].Value<string>("username"), "offer", cardRequest.Translation}) : 
							_loca.GetString("trade_friend_trade_notification_content", new string[] { "friend", notification.Params["friend"].Value<string>("username"), "offer", cardRequest.Translation, "request", cardOffer.Translation}),
						Title = _loca.GetString("trade_friend_trade_notification_headline", new string[] { "friend", notification.Params["friend"].Value<string>("username")}),
						Id = notification.Id,
						Offer = cardRequest,
						Request = cardOffer,
						LeftSubTitle = _loca.GetString("trade_friend_offered_card"),
						RightSubTitle = _loca.GetString("trade_friend_requested_card")
					});
			});

			// Declined popup: here only a missing or null requested_card gives the random card, so
			// 0 is looked up as an id. friendTrade is true only when username is present and not
			// empty, and that picks the text naming the user.
			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_OFFER_DECLINED, (notification) => {
				ICard cardOffered = _cardPartManager.GetCard(notification.Params.Value<int>("offered_card"));
				ICard cardRequested = notification.Params.Value<int?>("requested_card") != null ?
					_cardPartManager.GetCard(notification.Params.Value<int>("requested_card")) as ICard :
						new VORandomCard("random_part_" + cardOffered.rarity.ToString().ToLower(), cardOffered.rarity);

				bool friendTrade = notification.Params["username"] != null && notification.Params.Value<string>("username") != string.Empty;

				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[]{
						new NotificationButton(_loca.GetString("alert_button_ok"), null, true)
					}, new TradeBackendNotificationData<ICard>
					{
						Content = friendTrade ? _loca.GetString("trade_declined_friend_offer", new string[] { "user", notification.Params.Value<string>("username") }) : _loca.GetString("trade_declined_offer"),
						Title = _loca.GetString("trade_declined_offer_headline"),
						Id = notification.Id,
						Offer = cardOffered,
						Request = cardRequested,
						OnClose = OnTradeDeclined,
						RightSubTitle = _loca.GetString("trade_declined_offer_requested_card_headline"),
						LeftSubTitle = _loca.GetString("trade_declined_offer_offered_card_headline")
					});
			});

			// Canceled popup: the card lookup matches the declined case, but the text always names
			// the username and there is no close callback.
			_notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_TRADE_OFFER_CANCELED, (notification) => {
				ICard cardOffered = _cardPartManager.GetCard(notification.Params.Value<int>("offered_card"));
				ICard cardRequested = notification.Params.Value<int?>("requested_card") != null ?
					_cardPartManager.GetCard(notification.Params.Value<int>("requested_card")) as ICard :
						new VORandomCard("random_part_" + cardOffered.rarity.ToString().ToLower(), cardOffered.rarity);

				return new NotificationConfig(typeof(TradeBackendNotification), new NotificationButton[]{
						new NotificationButton(_loca.GetString("alert_button_ok"), null, true)
					}, new TradeBackendNotificationData<ICard>
					{
						Content = _loca.GetString("trade_canceled_friend_offer", new string[] { "user", notification.Params.Value<string>("username") }),
						Title = _loca.GetString("trade_canceled_offer_headline"),
						Id = notification.Id,
						Offer = cardOffered,
						Request = cardRequested,
						LeftSubTitle = _loca.GetString("trade_declined_offer_offered_card_headline"),
						RightSubTitle = _loca.GetString("trade_declined_offer_requested_card_headline")
					});
			});
			
			IsInitializedSelf = true;
		}

		/// <summary>
		/// Button callback of the friend-trade popup; it publishes a Navigate message that shows
		/// the trade window.
		/// </summary>
		private void OnGotoTradeClicked(INotification notification)
		{
			// Show and switch to the trade window.
			_bus.Publish(new Navigate(this, typeof(GalsaNia.Quatatia.Modules.Trade.Scripts.TradeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true));
		}
		
		/// <summary>
		/// Close callback of the cards-traded popup. A completed trade changes slots, parts and the
		/// trade count, so all three are reloaded.
		/// </summary>
		private void OnCardsTraded(GalsaNia.Quatatia.Modules.Notifications.INotification notification)
		{
			RefreshTradeSlots();
			_cardPartManager.RetrieveCardParts();
			_statistics.RefreshStat("trades");
		}

		private void OnTradeCardReturned(INotification notification)
		{
			_cardPartManager.RetrieveCardParts();
		}

		/// <summary>
		/// Close callback of the declined popup; the balance is refreshed as well as parts and
		/// slots.
		/// </summary>
		private void OnTradeDeclined(INotification notification)
		{
			_payment.RefreshBalance();
			_cardPartManager.RetrieveCardParts();
			RefreshTradeSlots();
		}

		/// <summary>
		/// Only slots whose data has offer_card get an offer; other slots are left unchanged. The
		/// whole JSON is deserialized first, and then Offer and Request are replaced by card parts
		/// looked up by card_id. When request_card is absent, Request becomes a random card of the
		/// offer's rarity.
		/// </summary>
		protected override void AppendTradeSlotInfos (JToken data, VOTradeSlot<ICard> slot)
		{
			if(data["offer_card"] != null)
			{
				VOTradeOffer<ICard> offer = RemoteServices.Converter.DeserializeObject<VOTradeOffer<ICard>>(data.ToString());
				JToken offerCard = data["offer_card"];
				offer.Offer = _cardPartManager.GetCard(offerCard.Value<int>("card_id"));

				if(data["request_card"] != null)
				{
					JToken requestCard = data["request_card"];
					offer.Request = _cardPartManager.GetCard(requestCard.Value<int>("card_id"));
				}
				else
				{
					offer.Request = new VORandomCard("random_part_" + offer.Offer.rarity.ToString().ToLower(), offer.Offer.rarity);
				}

				slot.Offer = offer;
			}
		}

		/// <summary>
		/// Writes the card held in data back into the user's cards through the card manager.
		/// </summary>
		protected override void RestoreTradeOffer (JToken data)
		{
			_cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data.ToString()));
		}

		/// <summary>
		/// Unlike AppendTradeSlotInfos, this reads the flat values offer_id and request_id and
		/// looks them up in the card manager. A missing key or a JSON null request_id gives a
		/// random card of the offered card's rarity.
		/// </summary>
		protected override void AppendTradeOfferInfos (JToken data, VOTradeOffer<ICard> offer)
		{	
			offer.Offer = _cardManager.GetCard(data.Value<int>("offer_id"));

			if(data["request_id"] != null && data.Value<int?>("request_id") != null)
			{
				offer.Request = _cardManager.GetCard(data.Value<int>("request_id"));					
			}
			else
			{
				offer.Request = new VORandomCard("random_part_" + offer.Offer.rarity.ToString().ToLower(), offer.Offer.rarity);
			}
		}

		/// <summary>
		/// When traded is true the gained card is stored too. lost_card is stored unconditionally,
		/// and the base handler runs last, after the local cards are updated.
		/// </summary>
		protected override void OnTradeOfferAccepted (PaymentSuccessMessage<AcceptTradeOfferResponse> message)
		{
			JToken data = message.Response.Data;

			if(data.Value<bool>("traded"))
			{
				_cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["gained_card"].ToString()));
			}

			_cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["lost_card"].ToString()));

			base.OnTradeOfferAccepted (message);
		}

		/// <summary>
		/// Makes the same card updates as OnTradeOfferAccepted, here for the insert response,
		/// before the base handler runs.
		/// </summary>
		protected override void OnOfferInserted (PaymentSuccessMessage<InsertTradeOfferResponse> message)
		{
			JToken data = message.Response.Data;
			if(data.Value<bool>("traded"))
			{
				_cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["gained_card"].ToString()));
			}
			
			_cardManager.UpdateUserCard(RemoteServices.Converter.DeserializeObject<VOCard>(data["lost_card"].ToString()));

			base.OnOfferInserted (message);
		}

		protected override Type GetTradeNotificationType ()
		{
			return typeof(TradeNotification);
		}


		/// <summary>
		/// These hold the slot and price between showing the popup and its OK callback. A second
		/// FinishTradeslotCooldown call before confirming overwrites them.
		/// </summary>
		int finishTradeslotId;
		IPrice finishTradeslotPrice;

		/// <summary>
		/// Only shows the confirmation popup with the price; nothing is charged until its OK button
		/// runs FinishTradeslotCooldownConfirmed.
		/// </summary>
		public void FinishTradeslotCooldown (int slotId, IPrice price)
		{
			finishTradeslotId = slotId;
			finishTradeslotPrice = price;

			ServiceLocator.Instance.GetService<IMessageBus>().Publish<ShowPopupMessage>(new ShowPopupMessage(this,
				new NotificationConfig(typeof(StandardNotification),
					new NotificationButton[]
					{
						new NotificationButton(Loca.Get("alert_button_ok"), FinishTradeslotCooldownConfirmed, true)
					},
					new StandardNotificationData{
					Title = Loca.Get("title_accelerate_trade_slot"),
					Content = Loca.Get("text_accelerate_trade_slot"),
					Icon = string.Empty,
					Price = price
				})));
		}

		/// <summary>
		/// Builds the request from the stored slot id and price and hands it to the payment manager
		/// to execute.
		/// </summary>
		public void FinishTradeslotCooldownConfirmed (INotification notification)
		{
			FinishTradeslotCooldownRequest request = new FinishTradeslotCooldownRequest (finishTradeslotPrice, finishTradeslotId, _paymentService);
			_payment.ExecuteRequest(request);
		}
	}
}
