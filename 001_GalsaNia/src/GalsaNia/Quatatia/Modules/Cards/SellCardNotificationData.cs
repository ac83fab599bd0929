/*
 * Carries the card to sell and the usual popup settings into SellCardNotification, which reads
 * Card in ProcessData.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Cards {

	public class SellCardNotificationData : INotificationData {
		public SellCardNotificationData() {
		}

		public string Title { get; set; }

		public string Content { get; set; }

		public ICard Card { get; set; }

		public PopupPriority Priority { get; set; }

		public bool ShowInForeignPark { get; set; }

		public bool Minimizeable { get; set; }
	}
}
