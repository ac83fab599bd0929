/*
 * Notification payloads for trades, each holding the offered and requested tradables plus a
 * subtitle for each side. The backend variant builds on BackendNotificationData. The other
 * implements INotificationData directly and adds title, content, priority, foreign-park
 * visibility, minimizing and a price.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Trade
{
	public class TradeBackendNotificationData<TTradable> : BackendNotificationData where TTradable : ITradable
	{
		public TTradable Offer { get; set; }

		public TTradable Request { get; set; }

		public string LeftSubTitle { get; set; }

		public string RightSubTitle { get; set; }
	}

	public class TradeNotificationData<TTradable> : INotificationData where TTradable : ITradable
	{
		public string Title { get; set; }
		public string Content { get; set; }
		public PopupPriority Priority { get; set; }
		public bool ShowInForeignPark { get; set; }

		public TTradable Offer { get; set; }

		public TTradable Request { get; set; }

		public string LeftSubTitle { get; set; }

		public string RightSubTitle { get; set; }

		public bool Minimizeable { get; set; }

		public GalsaNia.Quatatia.Payment.IPrice Price { get; set; }
	}
}
