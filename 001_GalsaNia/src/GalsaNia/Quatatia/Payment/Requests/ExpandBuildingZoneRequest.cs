/*
 * Pays for expanding the park's building zone in a given direction. The price step publishes a
 * popup with one button per price option; clicking a button selects that price and runs
 * PerformPurchase, which checks providers and balance and sends the price identifier and direction
 * to PaymentService. On success it adds a merchant slot if the response brings one, resizes the
 * own park from the returned park data, refreshes the zoo_extensions statistic and adds the
 * returned debris as entities.
 */
using Assets.Quatatia.Payment;
using GalsaNia.Assets.Quatatia.Payment;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Park.Debris;
using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.Modules.Merchant;

namespace GalsaNia.Quatatia.Payment.Requests {
    public class ExpandBuildingZoneRequest : BasePaymentRequest<PaymentService, ExpandBuildingZoneResponse> {
        /// <summary>
        /// Passed unchanged to the server along with the chosen price.
        /// </summary>
        private string _direction;
        private IInstanceManager _instanceManager;
        private IStatistics _statistics;
        private DebrisFactory _debrisFactory;
        IMerchantTaskManager _merchantManager;

        public ExpandBuildingZoneRequest(IInstanceManager instanceManager, IStatistics statistics, IEnumerable<IPrice> prices, string direction, PaymentService paymentService)
            : base(prices, paymentService, 1) {
            _direction = direction;
            _instanceManager = instanceManager;
            _statistics = statistics;
            // The debris factory and merchant manager come from the service locator, so those
            // services must be registered before the request is built.
            _debrisFactory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<DebrisFactory>();
            _merchantManager = ServiceLocator.Instance.GetService<IMerchantTaskManager> ();
            _skipValidateStep = true;
        }

        protected override void OnValidatePriceSuccess() {
            List<NotificationButton> choices = new List<NotificationButton>();
            foreach (IPrice price in _priceOptions) {
                // Each button's delegate captures its own price.
                IPrice newPrice = price;
                choices.Add(new NotificationButton(string.Empty, delegate (INotification not) {
                    SelectPrice(newPrice);
                    // The button runs the purchase directly; nothing is charged until one is
                    // clicked.
                    PerformPurchase();
                },  true, price, string.Empty));

            }

            string content = Loca.Get("purchase_expand_building_zone_content");

            // The choose-price hint is appended only when there is more than one option.
            if (_priceOptions.Count() > 1) {
                content += " " + Loca.Get("purchase_expand_building_zone_choose_price");
            }

            PaymentNotificationData paymentNotificationData = new PaymentNotificationData() { Content = content, Title = Loca.Get("purchase_expand_building_zone_title"), Icon = "icon_zoo_expand" };
            NotificationConfig config = new NotificationConfig(typeof(PaymentNotification), choices, paymentNotificationData);
            Bus.Publish(new ShowPopupMessage(this, config));
        }

        protected override void OnPerformPurchaseSuccess(ExpandBuildingZoneResponse response) {
            base.OnPerformPurchaseSuccess(response);
            // A merchant slot is added only when the response contains one.
            if (response.data.NewMerchant != null) {
                _merchantManager.AddNewSlot (response.data.NewMerchant);
            }
            _instanceManager.Own.ParkManager.ResizePark(response.data.park);
            _statistics.RefreshStat("zoo_extensions");

			// Debris listed in the response's new objects becomes entities in the own park.
			AddDebris (response.data.newObjects.debris);
        }

		/// <summary>
		/// Creates one entity per debris record and adds each to the own entity manager separately.
		/// </summary>
		private void AddDebris (List<GalsaNia.Assets.Park.Debris.VODebris> debris)
		{
			foreach (var each in debris) {
				GameEntity entity = _debrisFactory.CreateEntity (each);
				_instanceManager.Own.EntityManager.AddEntity (entity);
			}
		}

        protected override void PerformPurchase() {
            // Missing providers report Invalid and then throw.
            if (UserLevel == null || Balance == null) {
                OnFail(PaymentFailure.Invalid);
                throw new System.Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            if (!Balance.Balance.IsSufficient(_selectedPrice)) {
                // A shortfall in soft currency is reported as Balance, and any other currency as
                // BalancePremium.
                if (_selectedPrice.Currency == Currency.Default) {
                    OnFail(PaymentFailure.Balance);
                }
                else {
                    OnFail(PaymentFailure.BalancePremium);
                }
                return;
            }

            // Sends the selected price's identifier, not the price itself, together with the
            // direction.
            Service.ExpandBuildingZone(_selectedPrice.Identifier, _direction, OnPerformPurchaseResult, OnPerformPurchaseFault);
        }
    }
}
