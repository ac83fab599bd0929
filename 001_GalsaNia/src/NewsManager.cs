/*
 * Turns backend news and advert notifications into popup configs and carries out the actions those
 * popups request. The constructor registers HandleNews for the two news types and HandleAdvert for
 * adverts with the backend notification manager. That manager must already be registered in the
 * ServiceLocator. Popups call MessageFetched to report their id and OpenAdvertPopup to follow an
 * advert's link target.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Utils;
using System;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment;

public class NewsManager : InitializableService
{
    private readonly IBackendNotificationManager notificationManager;

    public NewsManager(IMessageBus messageBus)
        : base(messageBus)
	{
        notificationManager = ServiceLocator.Instance.GetService<IBackendNotificationManager>();
        notificationManager.AddNotificationHandler((int)NotificationType.News, HandleNews);
        notificationManager.AddNotificationHandler((int)NotificationType.NewsFr, HandleNews);
		notificationManager.AddNotificationHandler((int)NotificationType.Advert, HandleAdvert);
	}
      
	public override InitPriority Priority
	{	
		get
		{
			return InitPriority.Services;
		}
	}

	public override int PriorityNum
	{
		get
		{
			return 4;
		}
	}
	
	/// <summary>
	/// Forwards to the backend manager without a callback.
	/// </summary>
	public void MessageFetched(int id){
		notificationManager.SetNotificationFetched(id);
	}
	
	#region InitializableService
	
	protected override void DeInitializeSelf()
	{
	
	}
	
	public void OpenAdvertPopup(string targetString){
		// The target is slash-separated, and its first piece picks the action. For ShopWindow/3/5,
		// the shop opens with a filter built from card type 3 and the value 5.
		string[] splitArray = targetString.Split('/');

		string windowType = splitArray[0];
		
		switch (windowType)
		{
				case "ShopWindow":
				// A ShopWindow target needs two numeric pieces after the first one. A missing or
				// non-numeric piece throws.
				CardType type = (CardType)int.Parse(splitArray[1]);
				ShopWindowAction action = new ShopWindowAction() {
					Filter = new CardFilter (type, int.Parse (splitArray [2]))
				} ;
					_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, true ));
				break;

				case "Payment":
					PaymentController.Instance.Open();
				break;

				// A web link splits so that its first piece is the scheme with its colon, and the
				// whole target string is then opened. Any other first piece does nothing.
				case "http:":
				case "https:":
					Application.OpenURL(targetString);
				break;
		}
	}

	protected override void InitializeSelf()
	{

	}

	#endregion

    private NotificationConfig HandleNews(VOBackendNotification notification)
	{
		// card_id is optional. cardId stays 0 when the key is absent or not a number, and
		// NewsPopup treats 0 as no card.
		int cardId = 0;
		if (notification.Params["card_id"] != null)
			int.TryParse(notification.Params["card_id"].ToString(), out cardId);
		
		// Params must hold title, body and background, since only card_id and payment_url are
		// null-checked. Only the News type gets a close button; NewsFr does not. OpenPayment is
		// set when payment_url is present and non-empty. HTML line breaks in the body become
		// newlines.
		NotificationConfig config = new NotificationConfig(
			typeof(NewsPopup),
			 new NotificationButton[] { new NotificationButton(Loca.Get("popup_friend_cardselect_button_close")) },
			 new NewsNotificationData()
			{
				Title = notification.Params["title"].ToString(),
				Content = notification.Params["body"].ToString().Replace("<br />", "\n"),
				BackgroundUrl = notification.Params["background"].ToString(),
				ShowInForeignPark = true,
				Priority = PopupPriority.PRIORITY_EXTERNAL,
				ShowCloseButton = notification.Type == (int)NotificationType.News,
				NotificationId = notification.Id,
				OpenPayment = notification.Params["payment_url"] != null && !string.IsNullOrEmpty(notification.Params["payment_url"].ToString()),
				CardId =  cardId
			});

		return config;
	}

	private NotificationConfig HandleAdvert(VOBackendNotification notification)
	{
		// Maps the advert_ keys onto the popup data; all of them, plus title and body, must be
		// present. HandleAdvert is registered only for the Advert type, so ShowCloseButton is true
		// for every notification it receives.
		NotificationConfig config = new NotificationConfig(
			typeof(AdvertPopup),
			 new NotificationButton[] { new NotificationButton(Loca.Get("popup_friend_cardselect_button_close")) },
			 new NewsNotificationData()
			{
				Title = notification.Params["title"].ToString(),
				Content = notification.Params["body"].ToString(),
				BackgroundUrl = notification.Params["advert_background"].ToString(),
				ButtonUrl = notification.Params["advert_button"].ToString(),
				TargetWindow = notification.Params["advert_linktarget"].ToString(),
				ColorValue = notification.Params["advert_bgcolor"].ToString(),
				ShowInForeignPark = true,
				Priority = PopupPriority.PRIORITY_EMAIL_REMINDER,
				ShowCloseButton = notification.Type == (int)NotificationType.Advert,
				NotificationId = notification.Id
			});
		
		return config;
	}

}
