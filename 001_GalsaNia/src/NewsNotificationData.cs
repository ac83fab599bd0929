/*
 * Popup data shared by NewsPopup and AdvertPopup. ButtonUrl, TargetWindow and ColorValue are
 * filled for adverts, and CardId and OpenPayment for news.
 */
using GalsaNia.Quatatia.Modules.Notifications;

public class NewsNotificationData : INotificationData 
{
	public string BackgroundUrl { get; set; }

	public string ButtonUrl { get; set; }

	public int CardId { get; set; }

	public string Content { get; set; }

	public int NotificationId { get; set; }

	public PopupPriority Priority { get; set; }

	public bool ShowCloseButton { get; set; }

	public bool ShowInForeignPark { get; set; }
	
	public bool Minimizeable { get; set; }

	public string Title { get; set; }

	public string TargetWindow { get; set; }

	public string ColorValue { get; set; }

	public bool OpenPayment { get; set; }

	/// <summary>
	/// Fixed at true, with no setter.
	/// </summary>
	public bool ShowWhenWindowOpen
	{
		get
		{
			return true;
		}
	}
	
	public int Delay { get; set; }
}
