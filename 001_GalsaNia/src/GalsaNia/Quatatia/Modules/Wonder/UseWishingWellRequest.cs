/*
 * Runs a paid donation to the wishing well in the default or another currency, with the donation
 * type and a precomputed bonus. Once the price step succeeds, OnValidatePriceSuccess shows a
 * confirmation popup whose text depends on the donation type. PerformPurchase checks that the user
 * level and balance providers are set and that the balance covers the selected price, then calls
 * WonderPaymentService.UseWishingWell. On success, the response updates the well, the production
 * slots, the park objects and the user's XP, and a summary popup is published.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using Core;
	using Core.Service;
	using Core.WebServices;
	using Helper;
	using Items.Production;
	using Park.Simulation;
	using Payment;
	using Payment.Requests;
	using Modules.Notifications;
	using Modules.Notifications.Messages;
	using Newtonsoft.Json.Linq;
	using Modules.Effects;
	using Modules.Effects.Messages;
	using Park;
	using Services;
	using User;

	/// <summary>
	/// Immediate use of the Wishing Well.
	/// </summary>
	public class UseWishingWellRequest : BasePaymentRequest<WonderPaymentService, UseWishingWellResponse>
	{
		/// <summary>
		/// The well whose data is refreshed from the response and whose cell places the XP effect.
		/// </summary>
		private DecorationDataProvider _decoration;
		private WishingDonationType _donationType;
		/// <summary>
		/// Only used for popup text: XP for the Xp type, seconds for the other types. It is not
		/// sent to the server.
		/// </summary>
		private int _bonus;

		/// <summary>
		/// Creates a new <see cref="UseWishingWellRequest"/>.
		/// </summary>
		/// <param name="wishingWell">The Wishing Well that is used.</param>
		/// <param name="price">The price that is checked for with <see cref="IBalanceProvider"/>.</param>
		/// <param name="bonus">The granted bonus (XP or seconds).</param>
		/// <param name="donationType">The chosen donation type.</param>
		/// <param name="paymentService">Service handling the server communication.</param>
		public UseWishingWellRequest(DecorationDataProvider wishingWell, IPrice price, int bonus, WishingDonationType donationType, WonderPaymentService paymentService)
			: base(price, 1, paymentService)
		{
			_decoration = wishingWell;
			_bonus = bonus;
			_donationType = donationType;
			_skipValidateStep = true;
		}

		/// <summary>
		/// Asks the user to confirm the donation.
		/// </summary>
		protected override void OnValidatePriceSuccess()
		{
			string content = string.Empty;
			string title = Loca.Get("popup_use_wishing_well_title");

			if (_donationType == WishingDonationType.Xp)
			{
				content = Loca.Get("popup_use_wishing_well_xp_content", new string[] { "xp", _bonus + string.Empty });
			}
			else
			{
				// Placeholders are key/value pairs: type gets the localized name built from
				// wishing_well_type_ plus the lowercased enum name, and bonus gets _bonus
				// formatted as a duration.
				content = Loca.Get("popup_use_wishing_well_acceleration_content", new string[] { "type", Loca.Get("wishing_well_type_" + _donationType.ToString().ToLower()), "bonus", DateUtils.timeString(_bonus) });
			}

			ShowConfirmationPopup(title, content, "icon_wishingwell");
		}

		protected override void PerformPurchase()
		{
			// OnFail with PaymentFailure.Invalid runs before the exception is thrown.
			if (UserLevel == null || Balance == null)
			{
				OnFail(PaymentFailure.Invalid);
				throw new System.Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			// Insufficient funds end the request here, before any server call is made.
			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				OnFail(_selectedPrice.Currency == Currency.Default ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
				return;
			}

			// Only the price amount and the donation type go to the server. The well's id and
			// _bonus are not sent.
			Service.UseWishingWell(_selectedPrice.Price, _donationType, OnPerformPurchaseResult, OnPerformPurchaseFault);
		}

		protected override void OnPerformPurchaseSuccess(UseWishingWellResponse response)
		{
			// The base handling runs first, then the local game state is updated from the
			// response.
			base.OnPerformPurchaseSuccess(response);

			// Each part of the response is optional and is applied only when the server sent it.
			if (response.Data.WishingWellData != null)
			{
				_decoration.UpdateData(response.Data.WishingWellData);
			}

			// Update the production slots
			if (response.Data.ProductionSlots != null)
			{
				ServiceLocator.Instance.GetService<IProductionManager>().UpdateProductionSlots(response.Data.ProductionSlots);
			}

			if (response.Data.UpdatedParkObjects != null)
			{
				ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager.UpdateEntitiesWithData(response.Data.UpdatedParkObjects);
			}

			// XP is granted, and the floating effect is shown at the well's cell, only for a
			// positive amount.
			if (response.Data.GrantedXp != null && response.Data.GrantedXp.XpGranted > 0)
			{
				ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantedXp(response.Data.GrantedXp);
				Bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = response.Data.GrantedXp.XpGranted, GameCell = _decoration.Owner.Spatial.Cell });
			}

			string title = Loca.Get("popup_wishing_well_used_title");
			string content;

			if (_donationType == WishingDonationType.Xp)
			{
				content = Loca.Get("popup_wishing_well_used_xp_text", new string[] { "xp", _bonus + string.Empty });
			}
			else
			{
				content = Loca.Get("popup_wishing_well_used_acceleration_text", new string[] { "type", Loca.Get("wishing_well_type_" + _donationType.ToString().ToLower()), "bonus", DateUtils.timeString(_bonus) });
			}

			// Published after all updates, using the same bonus text as the confirmation popup.
			Bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, content, title, "icon_wishingwell"));
		}
	}
}
