namespace GalsaNia.Quatatia.Modules.Wonder
{
	using Core;
	using Core.WebServices;
	using Payment;
	using Payment.Requests;
	using Newtonsoft.Json.Linq;
	using Park;
	using Services;
	using User;

	/// <summary>
	/// Paid refill of a Wonder.
	/// </summary>
	public class RefillWonderRequest : BasePaymentRequest<WonderPaymentService, RefillWonderResponse>
	{
		private DecorationDataProvider _decoration;

		/// <summary>
		/// Creates a new <see cref="RefillWonderRequest"/>.
		/// </summary>
		/// <param name="decoration">The Wonder that is refilled.</param>
		/// <param name="price">The price that is checked for with <see cref="IBalanceProvider"/>.</param>
		/// <param name="paymentService">Service handling the server communication.</param>
		public RefillWonderRequest(DecorationDataProvider decoration, IPrice price, WonderPaymentService paymentService)
			: base(price, 1, paymentService)
		{
			_decoration = decoration;
			// The flag is set here, so the inherited validation step is skipped and the flow goes
			// straight to the confirmation popup.
			_skipValidateStep = true;
		}

		/// <summary>
		/// Asks the user to confirm the refill.
		/// </summary>
		protected override void OnValidatePriceSuccess()
		{
			string content = string.Empty;
			string title = string.Empty;
			string genericAssetId = string.Empty;

			// Only the popup texts depend on the template type. Any type not listed here,
			// including a new Wonder, falls through to the fish texts.
			if (_decoration.Template.game_object_type == "ww_truffle_seeker")
			{
				content = Loca.Get("popup_refill_wonder_truffle_seeker_content");
				title = Loca.Get("popup_refill_wonder_truffle_seeker_title");
				genericAssetId = "market";
			}
			else if (_decoration.Template.game_object_type == "ww_hunting_lodge")
			{
				content = Loca.Get("popup_refill_wonder_hunting_lodge_content");
				title = Loca.Get("popup_refill_wonder_hunting_lodge_title");
				genericAssetId = "market";
			}
			else if (_decoration.Template.game_object_type == "ww_beehive")
			{
				content = Loca.Get("popup_refill_wonder_beehive_content");
				title = Loca.Get("popup_refill_wonder_beehive_title");
				genericAssetId = "market";
			}
			else if (_decoration.Template.game_object_type == "ww_lumberjack")
			{
				content = Loca.Get("popup_refill_wonder_lumberjack_content");
				title = Loca.Get("popup_refill_wonder_lumberjack_title");
				genericAssetId = "market";
			}
			else
			{
				content = Loca.Get("popup_refill_wonder_fish_content");
				title = Loca.Get("popup_refill_wonder_fish_title");
				genericAssetId = "market";
			}

			ShowConfirmationPopup(title, content, genericAssetId);
		}

		protected override void PerformPurchase()
		{
			// A missing provider is reported as invalid and then thrown, so the caller sees the
			// failure even if nothing listens for it.
			if (UserLevel == null || Balance == null)
			{
				OnFail(PaymentFailure.Invalid);
				throw new System.Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			// The balance is checked again here, because it may have changed since the price was
			// first shown.
			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				// The failure kind depends on the currency: the default currency maps to
				// Balance and any other currency maps to BalancePremium.
				OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
				return;
			}

			// Only the Wonder id is sent. The price is not sent, so the server decides what is
			// charged.
			Service.RefillWonder(_decoration.Data.id, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess(RefillWonderResponse response)
		{
			base.OnPerformPurchaseSuccess(response);

			// This runs after the base success handling, and the server's updated record replaces
			// the local Wonder data.
			_decoration.UpdateData(response.Data);
		}
	}
}
