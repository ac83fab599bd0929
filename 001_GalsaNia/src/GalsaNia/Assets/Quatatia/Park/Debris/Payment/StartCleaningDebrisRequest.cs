/*
 * Runs the purchase flow for cleaning one debris. It shows a confirmation popup with a button for
 * each price option, the cleaning time and the XP reward. The chosen price is checked on the
 * client and then sent to the server, with the instant flag set for premium currency. A successful
 * response calls StartCleaning on the data provider with that same flag.
 */
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Assets.Quatatia.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Assets.Quatatia.Park.Debris.Payment
{
	public class StartCleaningDebrisRequest : BasePaymentRequest<DebrisPaymentService, StartCleaningDebrisResponse>
	{
		private DebrisDataProvider _data;

		private bool _instant;

		public StartCleaningDebrisRequest(IEnumerable<IPrice> prices, DebrisPaymentService paymentService, DebrisDataProvider data) : base(prices, paymentService, 1)
		{
			this._data = data;
		}

		protected override void OnValidatePriceSuccess()
		{
			this.ShowConfirmationPopup();
		}

		private void ShowConfirmationPopup()
		{
			List<NotificationButton> list = new List<NotificationButton>();
			foreach (IPrice current in this._priceOptions)
			{
				// A per-iteration copy, so each button's handler keeps its own price.
				IPrice newPrice = current;
				list.Add(new NotificationButton(string.Empty, delegate(INotification not)
				{
					// The price is selected first because the validation and PerformPurchase both
					// read _selectedPrice.
					this.SelectPrice(newPrice);
					if (newPrice.Currency == Currency.Premium)
					{
						// A premium price marks the clean as instant, and the debris as removing,
						// before validation.
						this._instant = true;
						this._data.IsRemoving = true;
					}
					if (this.ValidatePriceOnClient(null))
					{
						this.PerformPurchase();
						return;
					}
					// If client validation fails, the flags set above are reset.
					this._instant = false;
					this._data.IsRemoving = false;
				}, current.Currency != Currency.Default || DebrisDataProvider.CurrentRemoving == null, current, string.Empty));
			}
			PaymentNotificationData paymentNotificationData = new PaymentNotificationData
			{
				Content = Loca.Get("start_clean_debris_content_alternative", new string[]
				{
					"time",
					DateUtils.timeString(this._data.Template.clean_duration * 60)
				})
			};
			paymentNotificationData.Rewards = new List<VOReward>();
			IntReward intReward = new IntReward();
			intReward.Value = this._data.Template.clean_xp;
			intReward.Type = RewardType.Xp;
			paymentNotificationData.Rewards.Add(intReward);
			paymentNotificationData.Icon = "icon_remove_debris";
			paymentNotificationData.Title = Loca.Get("start_clean_debris_title");
			NotificationConfig config = new NotificationConfig(typeof(global::Assets.Quatatia.Payment.PaymentNotification), list, paymentNotificationData);
			this.Bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
		}

		protected override void OnPerformPurchaseSuccess(StartCleaningDebrisResponse response)
		{
			base.OnPerformPurchaseSuccess(response);
			// Runs only after the server succeeds, using the instant choice stored when the button
			// was clicked.
			this._data.StartCleaning(this._instant);
		}

		protected override void PerformPurchase()
		{
			// The instant flag sent to the server is derived from the selected currency, just like
			// _instant.
			this.Service.StartCleaningDebris(new Action<StartCleaningDebrisResponse>(this.OnPerformPurchaseResult), this._data.Data.id, this._selectedPrice.Currency == Currency.Premium, new Action<GalsaNia.Core.WebServices.WebError>(this.OnPerformPurchaseFault));
		}
	}
}
