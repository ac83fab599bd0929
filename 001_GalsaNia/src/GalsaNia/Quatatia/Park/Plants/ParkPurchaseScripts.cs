/*
 * Builds the paid requests for finishing all plants, finishing one plant and harvesting all
 * plants, plus the classes their server replies are read into. Each request prices itself in its
 * constructor and sets _skipValidateStep. It then fills in hooks of BasePaymentRequest:
 * OnValidatePriceSuccess shows the confirmation popup, PerformPurchase checks providers and
 * balance before calling the matching ParkPaymentService method, and OnPerformPurchaseSuccess
 * applies the reply. The PlantDataProvider objects passed in are updated in place through
 * UpdateData from the returned plant data.
 */
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Quatatia.User;
using Galsania.Assets.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Plants
{
    public class FinishAllPlantsRequest : BasePaymentRequest<ParkPaymentService, FinishAllPlantsResponse>
    {
		/// <summary>
		/// The sequence is enumerated again by CalcPrice, the popup, the id list and the reply
		/// matching, so it must yield the same plants each time. It must not be empty, since the
		/// popup calls First.
		/// </summary>
		private IEnumerable<PlantDataProvider> _plants;

		public FinishAllPlantsRequest(IEnumerable<PlantDataProvider> plants, ParkPaymentService paymentService)
			: base(CalcPrice(plants), 1, paymentService)
		{
			_plants = plants;
			_skipValidateStep = true;
		}

		/// <summary>
		/// Sums each plant's finish price, counting a plant without one as 0, and applies the bulk
		/// factor only for more than one plant, rounding up. For example, prices 4 and 6 with a
		/// factor of 0.8 give ceil(8.0) = 8, while a single plant keeps its own price.
		/// </summary>
		protected static IPrice CalcPrice(IEnumerable<PlantDataProvider> plants)
		{
			int price = plants.Sum(p => p.GetFinishPrice() != null ? p.GetFinishPrice().Price : 0);
			// apply cost factor for bulk operation
			if (plants.Count() > 1)
				price = Mathf.CeilToInt(price * Const.Get("finish_all_plants_cost_factor"));
			return new VOPrice
			{
				Currency = Currency.Premium,
				Price = price,
			};
		}

		/// <summary>
		/// Only the first plant's name appears in the text, even when several plants are finished.
		/// </summary>
		protected override void OnValidatePriceSuccess()
		{
			string content = Loca.Get("purchase_finish_all_plants_content",
				"name", _plants.First().GetName(),
				"amount", _plants.Count() + string.Empty);

			ShowConfirmationPopup(Loca.Get("purchase_finish_all_plants_title"), content, "icon_fertilize_all");
		}

        protected override void PerformPurchase()
        {
			// OnFail runs with Invalid before the exception is thrown.
			if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
				throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			// An insufficient balance fails with BalancePremium for a premium price and with
			// Balance otherwise, and no server call is made.
			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				OnFail(_selectedPrice.Currency == Currency.Premium ? PaymentFailure.BalancePremium : PaymentFailure.Balance);
			}
			else
			{
				// Ids are read from each plant's Data, while the reply is later matched against
				// the provider's Id property.
				Service.FinishAllPlants(_plants.Select(p => p.Data.id).ToArray(),
					OnPerformPurchaseResult, OnPerformPurchaseFault);
			}
		}

		protected override void OnPerformPurchaseSuccess(FinishAllPlantsResponse response)
		{
			base.OnPerformPurchaseSuccess(response);

			// Each returned JSON object is matched to a requested plant by its "id" field, and
			// entries with no match are skipped. The statistic counts returned entries, not
			// requested plants.
			if (response.Plants != null)
			{
				foreach (JToken data in response.Plants)
				{
					int plantId = data.Value<int>("id");
					PlantDataProvider plant = _plants.FirstOrDefault(p => p.Id == plantId);
					if (plant == null)
						continue;
					plant.UpdateData(data);
				}

				if (response.Plants.Count > 0)
					ServiceLocator.Instance.GetService<IStatistics>().IncrementStat("plants_instantly_finished", response.Plants.Count);
			}
		}
    }

	public class FinishAllPlantsResponse : PaymentResponse
	{
		[JsonProperty("data")]
		public List<JToken> Plants { get; set; }
	}

	public class FinishPlantRequest : BasePaymentRequest<ParkPaymentService, FinishPlantResponse>
	{
        private PlantDataProvider _plant;

        /// <summary>
        /// Uses the plant's own finish price with no bulk factor and sends only that plant's Id.
        /// </summary>
        public FinishPlantRequest(PlantDataProvider plant, ParkPaymentService paymentService)
			: base(plant.GetFinishPrice(), 1, paymentService)
        {
			_plant = plant;
			_skipValidateStep = true;
        }

		protected override void OnValidatePriceSuccess()
		{
			ShowConfirmationPopup(Loca.Get("purchase_finish_plant_title"), Loca.Get("purchase_finish_plant_content"), "icon_fertilize");
		}

		protected override void PerformPurchase()
        {
			if (UserLevel == null || Balance == null)
            {
                OnFail(PaymentFailure.Invalid);
				throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				OnFail(_selectedPrice.Currency == Currency.Premium ? PaymentFailure.BalancePremium : PaymentFailure.Balance);
			}
			else
			{
				Service.FinishPlant(_plant.Id,
					OnPerformPurchaseResult, OnPerformPurchaseFault);
			}
        }

		protected override void OnPerformPurchaseSuccess(FinishPlantResponse response)
		{
			base.OnPerformPurchaseSuccess(response);

			ServiceLocator.Instance.GetService<IStatistics>().IncrementStat("plants_instantly_finished", 1f);

			_plant.UpdateData(response.Data);
		}
    }

	public class FinishPlantResponse : PaymentResponse
	{
		public JToken Data { get; set; }
	}

	public class HarvestAllPlantsRequest : BasePaymentRequest<ParkPaymentService, HarvestAllPlantsResponse>
	{
		private IEnumerable<PlantDataProvider> _plants;

		/// <summary>
		/// The two fields below only shape the popup text and buttons; the price depends on the
		/// requested plants alone.
		/// </summary>
		private int _unharvestedPlants;
		private bool _warehouseUpgradeAvailable;
		
		public HarvestAllPlantsRequest(IEnumerable<PlantDataProvider> plants, int unharvestedPlants, bool warehouseUpgradeAvailable, ParkPaymentService paymentService)
			: base(CalcPrice(plants), 1, paymentService)
		{
			_plants = plants;
			_unharvestedPlants = unharvestedPlants;
			_warehouseUpgradeAvailable = warehouseUpgradeAvailable;
			_skipValidateStep = true;
		}

		/// <summary>
		/// Charges premium currency per plant by multiplying the count by the harvest factor and
		/// rounding up. For example, 5 plants with a factor of 0.3 give ceil(1.5) = 2.
		/// </summary>
		protected static IPrice CalcPrice(IEnumerable<PlantDataProvider> plants)
		{
			return new VOPrice
			{
				Currency = Currency.Premium,
				Price = Mathf.CeilToInt(plants.Count() * Const.Get("harvest_all_plants_cost_factor")),
			};
		}

		protected override void OnValidatePriceSuccess()
		{
			string content = Loca.Get("purchase_harvest_all_plants_content",
				"name", _plants.First().GetName(),
				"amount", _plants.Count() + string.Empty);

			var buttons = new List<NotificationButton>();
			// When some plants were left out, the text shows harvested out of total. For example,
			// 4 plants here and 2 left out read 4 of 6, and the confirm button says to harvest
			// anyway.
			if (_unharvestedPlants > 0)
			{
				buttons.Add(new NotificationButton(Loca.Get("alert_button_yes_harvest_anyways"), OnPopupConfirmation, true, null, string.Empty));

				content += "\n" + Loca.Get("purchase_harvest_all_plants_not_harvested_all",
					"harvested", _plants.Count() + string.Empty,
					"total", _plants.Count() + _unharvestedPlants + string.Empty);

				if (_warehouseUpgradeAvailable)
				{
					content += "\n" + Loca.Get("purchase_harvest_all_plants_upgrade_warehouse");

					// This button calls OnPopupCancel instead of confirming, then publishes a
					// Navigate message that shows WarehouseWindow fully modal.
					buttons.Add(new NotificationButton(
						Loca.Get("alert_button_goto_warehouse"),
						delegate(INotification not)
						{
							OnPopupCancel(not);
							Bus.Publish(new Navigate(this, typeof(WarehouseWindow),
								NavigateAction.Show, WindowMode.FullyModal, null, true));
						}, true, null, string.Empty));
				}
			}
			else
			{
				buttons.Add(new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ", OnPopupConfirmation, true, null, string.Empty));	
			}

			ShowConfirmationPopup(Loca.Get("purchase_harvest_all_plants_title"), content,
				"icon_harvest_all", buttons.ToArray());
		}

		protected override void PerformPurchase()
		{
			if (UserLevel == null || Balance == null)
			{
				OnFail(PaymentFailure.Invalid);
				throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
			}

			if (!Balance.Balance.IsSufficient(_selectedPrice))
			{
				OnFail(_selectedPrice.Currency == Currency.Premium ? PaymentFailure.BalancePremium : PaymentFailure.Balance);
			}
			else
			{
				Service.HarvestAllPlants(_plants.Select(p => p.Data.id).ToArray(),
					OnPerformPurchaseResult, OnPerformPurchaseFault);
			}
		}

		protected override void OnPerformPurchaseSuccess(HarvestAllPlantsResponse response)
		{
			base.OnPerformPurchaseSuccess(response);

			IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();
			// Resources are dropped at the cells the reply gives for each one, and any granted xp
			// is handed to the user level provider before the plants are updated.
			if (response.Data.DroppedResources != null)
			{
				foreach (var res in response.Data.DroppedResources)
				{
					productManager.DropProduct(res, res.CellX, res.CellY);
				}
			}

			// grant received operator xp for plants bulk operation
			if ( response.Data.GrantedXp != null )
			{
				ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantedXp(response.Data.GrantedXp);
			}

			// One sound plays for the whole batch, through the first requested plant's owner.
			_plants.FirstOrDefault().Owner.GetModule<global::Assets.Quatatia.Park.Factories.SoundModule>().PlaySound("place_plant");

			// update plants
			if (response.Data.Plants != null)
			{
				// The plant template and product template are taken from the first matched plant
				// and reused for every entry, so all plants in one harvest are treated as one
				// product.
				VOPlantTemplate tmpl = null;
				IProductTemplate prodTpl = null;
				foreach (var p in response.Data.Plants)
				{
					int plantId = p.Id;
					PlantDataProvider plant = _plants.FirstOrDefault(pl => pl.Id == plantId);
					if (plant == null)
						continue;
					if (tmpl == null)
						tmpl = plant.Template;
					if (prodTpl == null)
						prodTpl = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(tmpl.product_id.Value);

					plant.UpdateData(p.Data);
					
					// For example, harvest_xp 5 plus product_quantity 3 times CollectXP 2 gives
					// 11. The effect is published at the plant's cell only when the sum is
					// positive.
					int xp = plant.Template.harvest_xp + plant.Template.product_quantity * prodTpl.CollectXP;
					if (xp > 0)
					{
						Bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
						{
							Amount = plant.Template.harvest_xp + plant.Template.product_quantity * prodTpl.CollectXP,
							GameCell = plant.Owner.Spatial.Cell
						});
					}

					plant.PlantHarvested();
					
					// Entries flagged Remove lose their entity from the own instance's entity
					// manager after PlantHarvested has run.
					if (p.Remove)
					{
						ServiceLocator.Instance.GetService<IInstanceManager>().Own.EntityManager.RemoveEntity(plant.Owner);
					}
				}
				// update statistics
				IStatistics stats = ServiceLocator.Instance.GetService<IStatistics>();
				// Counts include returned entries without a matching plant. The produced amount is
				// product_quantity times that count; for example, 3 × 4 = 12 for four plants.
				int plantCount = response.Data.Plants.Count;
				stats.IncrementStat("plants_harvested", plantCount);
				stats.IncrementStat("productions_collected", plantCount);
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateStatActionMessage(this, "produced", tmpl.product_id, tmpl.product_quantity * plantCount));
			}
		}
	}

	/// <summary>
	/// Id selects the requested plant, Data is passed to its UpdateData, and Remove asks for its
	/// entity to be removed.
	/// </summary>
	public class HarvestPlantData
	{
		public int Id { get; set; }
		public JToken Data { get; set; }
		public bool Remove { get; set; }
	}

	/// <summary>
	/// HarvestAllPlantsResponse carries this payload under Data, with dropped resources, granted xp
	/// and the per-plant results.
	/// </summary>
	public class HarvestAllPlantsResponseData : PaymentResponse
	{
		[JsonProperty("dropped_resources")]
		public List<VODroppedResource> DroppedResources { get; set; }

		[JsonProperty("granted_xp")]
		public ReceivedXp GrantedXp { get; set; }

		public List<HarvestPlantData> Plants { get; set; }
	}

	public class HarvestAllPlantsResponse : PaymentResponse
	{
		public HarvestAllPlantsResponseData Data { get; set; }
	}
}
