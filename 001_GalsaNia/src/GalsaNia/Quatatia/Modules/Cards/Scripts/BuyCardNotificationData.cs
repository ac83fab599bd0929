/*
 * Carries the popup's texts, priority and flags, the card to buy, and the user's balance used for
 * affordability checks.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class BuyCardNotificationData : INotificationData
	{
		public string Title { get; set; }
		public string Content { get; set; }
		public PopupPriority Priority { get; set; }
		public ICard Card { get; set; }
		public IBalance UserMoney;
		public bool ShowInForeignPark { get; set; }
		public bool Minimizeable { get; set; }
	}
}
