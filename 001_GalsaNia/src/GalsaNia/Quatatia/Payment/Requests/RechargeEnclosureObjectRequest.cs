/*
 * Recharges an enclosure object through a three-option picker. Because it uses the list
 * constructor with several prices, client validation is skipped and OnValidatePriceSuccess goes
 * straight to publishing a MultipleBuyAlternativesNotification with three described alternatives
 * and three priced buttons. Each button handler sets _selectedPrice, checks the balance and calls
 * RechargeEnclosureObject with its own option index. The base class routes the answer, and on
 * success this class refreshes the object's data, shows an effect and counts a statistic.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment.Requests{
    public class RechargeEnclosureObjectRequest : BasePaymentRequest<PaymentService, RechargeEnclosureObjectResponse>{
		private EnclosureObjectDataProvider _data;

		/// <summary>
		/// prices needs at least two entries: the first is the default option and the base of the
		/// discounted one, and the second is the alternative. ElementAt(1) throws with fewer.
		/// </summary>
		public RechargeEnclosureObjectRequest(EnclosureObjectDataProvider data, IEnumerable<IPrice> prices, PaymentService paymentService) : base(prices, paymentService){
            _data = data;
        }

        protected override void OnValidatePriceSuccess()
        {
            string purpose = Loca.Get("enclosure_object_purpose_" + _data.Template.enclosure_object_type);

            // Alternatives are listed in the same order as the buttons below: small, normal,
            // special.
            List<BuyAlternative> popupButtons = new List<BuyAlternative>();

            // Small XP is bonus times the optional constant enclosure_refill_xp_multiplier_2, or
            // just bonus when the constant is absent; for example, bonus 40 with multiplier 2
            // gives 80.
            popupButtons.Add(new BuyAlternative(){
                Title = Loca.Get("purchase_recharge_enclosure_object_small"),
                Description = Loca.Get("purchase_recharge_enclosure_object_xp", "value", (_data.Template.bonus * (Const.Has("enclosure_refill_xp_multiplier_2") ? Const.Get("enclosure_refill_xp_multiplier_2") : 1)).ToString()),
                IconName = "EnclosureObjects/icon_small_fill"
            });

            popupButtons.Add(new BuyAlternative(){
                Title = Loca.Get("purchase_recharge_enclosure_object_normal"),
                Description = Loca.Get("purchase_recharge_enclosure_object_xp", "value", _data.Template.bonus.ToString()),
                IconName = "EnclosureObjects/icon_normal_fill"
            });

            // Special XP is always twice the bonus.
            popupButtons.Add(new BuyAlternative(){
                Title = Loca.Get("purchase_recharge_enclosure_object_special"),
                Description = Loca.Get("purchase_recharge_enclosure_object_xp", "value", (_data.Template.bonus * 2).ToString()),
                IconName = "EnclosureObjects/icon_special_fill"
            });

			// The discounted button price is CeilToInt of the first price times the same
			// multiplier, so fractions round up, and without the constant it equals the first
			// price. OndiscountPriceSelected repeats this formula, so both must change together.
			NotificationConfig config = new NotificationConfig(
                notificationPrefabType: typeof(MultipleBuyAlternativesNotification),
				buttons: 
				new[]{
					new NotificationButton(string.Empty, 
		                OndiscountPriceSelected,
						price: new SimplePrice(Mathf.CeilToInt(_priceOptions.ElementAt(0).Price * ((Const.Has("enclosure_refill_xp_multiplier_2")) ? Const.Get("enclosure_refill_xp_multiplier_2") : 1)), _priceOptions.ElementAt(0).Currency)),
					new NotificationButton(string.Empty, 
		                OnDefaultPriceSelected,
						price: _priceOptions.ElementAt(0)),
					new NotificationButton(string.Empty, 
		                OnAlternativePriceSelected,
						price: _priceOptions.ElementAt(1))
				},
                notificationData: new MultipleBuyAlternativesNotificationData(){
                    ShowInForeignPark = true,
					Title = Loca.Get("purchase_recharge_enclosure_object_title"),
					Content = string.Empty,
					Priority = PopupPriority.PRIORITY_USER_INTERACTION,
					Alternatives = popupButtons
				}
            );

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        /// <summary>
        /// Left empty because the option handlers below call the service directly and this class
        /// never reaches the base confirmation path.
        /// </summary>
        protected override void PerformPurchase()
        {            
        }

		/// <summary>
		/// Default option: sends index 0 and charges the first price. The balance is checked here
		/// because the multi-price flow skipped client validation.
		/// </summary>
		private void OnDefaultPriceSelected(INotification notification)
        {
            _selectedPrice = _priceOptions.ElementAt(0);
            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                OnFail((_selectedPrice.Currency == Currency.Default) ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
            else
            {
                Service.RechargeEnclosureObject(_data.Id, 0, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }

		/// <summary>
		/// Alternative option: sends index 1 and charges the second price.
		/// </summary>
		private void OnAlternativePriceSelected(INotification notification)
        {
           	_selectedPrice = _priceOptions.ElementAt(1);
            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                OnFail((_selectedPrice.Currency == Currency.Default) ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
            else
            {
                Service.RechargeEnclosureObject(_data.Id, 1, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }


		/// <summary>
		/// Discounted option: sends index 2 and charges the recomputed discount price instead of a
		/// list entry.
		/// </summary>
		private void OndiscountPriceSelected(INotification notification)
        {
           	_selectedPrice = new SimplePrice(Mathf.CeilToInt(_priceOptions.ElementAt(0).Price * ((Const.Has("enclosure_refill_xp_multiplier_2")) ? Const.Get("enclosure_refill_xp_multiplier_2") : 1)), _priceOptions.ElementAt(0).Currency);
            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                OnFail((_selectedPrice.Currency == Currency.Default) ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
            }
            else
            {
                Service.RechargeEnclosureObject(_data.Id, 2, OnPerformPurchaseResult, OnPerformPurchaseFault);
            }
        }

		/// <summary>
		/// The base call logs and runs OnPurchasePerformed before the object is updated.
		/// </summary>
		protected override void OnPerformPurchaseSuccess(RechargeEnclosureObjectResponse response){
			base.OnPerformPurchaseSuccess(response);

            // Applies the server data, then shows a recharge effect on the owner's cell after a
            // 0.5 s delay.
            _data.UpdateData(response.Data);

			//spawn success effect
			ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.RechargeEffect){GameCell = _data.Owner.Spatial.Cell, Delay = 0.5f});

            // Drinking objects count toward charged_care, and every other type toward
            // charged_food.
            ServiceLocator.Instance.GetService<IStatistics>().IncrementStat(_data.EnclosureObjectType == EnclosureObjectType.DRINKING ? "charged_care" : "charged_food", 1);
        }
    }
}
