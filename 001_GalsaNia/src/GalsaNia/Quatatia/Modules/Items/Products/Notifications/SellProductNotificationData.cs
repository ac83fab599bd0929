/*
 * Carries the product to sell, along with title, content, priority and display flags, into
 * SellProductNotification, whose ProcessData reads only Product.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Items.Products.Notifications
{
	public class SellProductNotificationData : INotificationData
	{
		public string Title { get; set; }

		public string Content { get; set; }

		public IUserProduct Product { get; set; }

		public PopupPriority Priority { get; set; }

		public bool ShowInForeignPark { get; set; }
		
		public bool Minimizeable { get; set; }
		
	}
}
