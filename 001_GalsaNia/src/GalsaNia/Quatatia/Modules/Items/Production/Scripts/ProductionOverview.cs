/*
 * Fills a building's production window: the card's name and description, a swipe list of the
 * product conversions it offers, and a row of worker slots. SetData stores the building and
 * conversions, looks up the card and upgrade templates and calls Refresh, so the services from
 * registerServices must already be in place. RefreshEmployeeSlots rebuilds the slots from the
 * building's unlock counters and the employees assigned to it. It runs again whenever a worker is
 * assigned or a slot purchase succeeds. Clicking a slot releases a worker, opens the employee
 * window, buys the slot or points to the shop, depending on the slot's state and whether the park
 * can be administered.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Production.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using IPrice = GalsaNia.Quatatia.Payment.IPrice;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
		public class ProductionOverview : ViewModelBehavior
		{
				public Text Name;
				public Text Description;
				public SwipeListConfig ConversionList;
				public ListConfig EmployeeSlots;

				/// <summary>
				/// After each page is filled, this provider triggers UpdateProductPositions.
				/// </summary>
				private SwipeListContentProvider<ProductConversionViewModel, IProductConversion> _conversionDataProvider;
				private ListProvider<VOProductionEmployeeSlot,ProductionEmployeeViewModel> _employeeDataProvider;

				private IEnumerable<IProductConversion> _productConversions;
				private BuildingDataProvider _building;
				private ICardManager _cardManager;
				private ICard _card;
				private IUpgradeManager _upgradeManager;
				private IEnumerable<VOUpgradeTemplate> _upgradeTemplates;
				private IEmployeeManager _employeeManager;
				private IPaymentManager _paymentManager;
				private ProductionPaymentService _paymentService;
				private IInstanceManager _instanceManager;
				private IUserLevelProvider _levelProvider;

				protected override void Init()
				{
						base.Init();

						// The providers are created only on the first Init, so their delegates and
						// the page event are attached once.
						if (_conversionDataProvider == null) {
								_conversionDataProvider = new SwipeListContentProvider<ProductConversionViewModel, IProductConversion>(ConversionList) {
										UpdateDelegate = UpdateConversion,
										ResetDelegate = ResetConversion
								};

								_conversionDataProvider.OnUpdatePageContentFinished += UpdateProductPositions;
						}

						if (_employeeDataProvider == null) {
								_employeeDataProvider = new ListProvider<VOProductionEmployeeSlot, ProductionEmployeeViewModel>(EmployeeSlots){
										UpdateDelegate = UpdateEmployeeSlot
								};
						}
						// Both handlers rebuild the worker slots, which keeps them in step with
						// assignments and purchases made elsewhere.
						AddSubscribtionForCleanup(_bus.Subscribe<WorkerAssignedMessage>(OnWorkerAssigned));
						AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyEmployeeSlotResponse>>(OnEmployeeSlotBought));

						// since we cannot give the information of the amount of columns to the content provider in advance,
						// we have to predefine the possible column positions for up to three items
						_productXPositions = new List<float[]>();
						// Each row is picked by the largest source-product count minus one,
						// covering one to three products.
						_productXPositions.Add(new[] { 173f, 405f, 629.5f});
						_productXPositions.Add(new[] { 195f, 466f, 676f });
						_productXPositions.Add(new[] { 224f, 523f, 690f });
				}

				protected override void registerServices()
				{
						base.registerServices();

						_upgradeManager = _serviceLocator.GetService<IUpgradeManager>();
						_cardManager = _serviceLocator.GetService<ICardManager>();
						_employeeManager = _serviceLocator.GetService<IEmployeeManager> ();
						_paymentManager = _serviceLocator.GetService<IPaymentManager>();
						_paymentService = _serviceLocator.GetService<ProductionPaymentService>();
						_instanceManager = _serviceLocator.GetService<IInstanceManager>();
						_levelProvider = _levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
				}

				public void SetData(BuildingDataProvider building, IEnumerable<IProductConversion> productConversions)
				{
						_building = building;
						_productConversions = productConversions;
						_card = _cardManager.GetCard(_building.CardId);
						// Used by GetMinLevelForUpgrade to find the level shown on a locked
						// upgrade slot.
						_upgradeTemplates = _upgradeManager.GetUpgradeTemplatesForBuilding(_building);

						Refresh();
				}

				private void Refresh()
				{
						if (Name != null) {
								Name.text = _card.Translation;
						}
						if (Description != null) {
								Description.text = _card.Description;
						}

						_conversionDataProvider.UpdateData(_productConversions);

						// The list config gets the provider after the provider's data has been
						// replaced.
						ConversionList.UpdateDataProvider(_conversionDataProvider);

						RefreshEmployeeSlots();
				}

				private List<float[]> _productXPositions;

				private void UpdateProductPositions(object sender, EventArgs e)
				{
						// Only the components of the current page are considered, since this runs
						// after each page fill.
						var visibleSlots = _conversionDataProvider.GetComponentsForCurrentPage();

						// get the item count of the largest product
						var items = 0;
						foreach (var item in visibleSlots) {
								// Inactive components are skipped when finding the widest item,
								// but every visible component gets the same columns below.
								if (item.gameObject.activeSelf && item.SourceProductCount > items) {
										items = item.SourceProductCount;
								}
						}

						// update x positions of the visible items
						foreach (var item in visibleSlots) {
								// Example: if the widest item has two source products, every item
								// uses the second row of 195, 466 and 676.
								item.SetPositions(_productXPositions[items - 1]);
						}
				}

				private void RefreshEmployeeSlots()
				{
						// Built in display order: one normal slot, two premium slots and one
						// upgrade slot; employees fill them in this order.
						var slots = new List<VOProductionEmployeeSlot>();

						// 1. First slot (always available)
						slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Normal));

						// Only employees assigned to this building. The query is evaluated in the
						// loop below, after the slots are built.
						var employees = _employeeManager.GetEmployees().Where(e => e.BuildingInstanceId == _building.Id && e.BuildingInstanceId != null);

						// 2nd + 3rd slot premium workers (optionally unlockable with credi)
						IPrice minLevel = null;
						// minLevel holds the price of the next premium unlock: WorkerPrice1 when
						// none is unlocked, WorkerPrice2 when one is, and null otherwise.
						if (_building.Data.unlocked_premium == 0) {
								minLevel = _building.Template.WorkerPrice1;
						} else if (_building.Data.unlocked_premium == 1) {
								minLevel = _building.Template.WorkerPrice2;
						}

						if (_building.Data.unlocked_premium > 0) {
								slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Premium));
						} else {
								// A locked premium slot carries that next-unlock price and the
								// level from its own template price. With no premium unlocked,
								// both locked slots carry WorkerPrice1, while the third shows
								// WorkerPrice2's level.
								slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Premium, minLevel, _building.Template.WorkerPrice1.MinLevel));
						}
						if (_building.Data.unlocked_premium > 1) {
								slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Premium));
						} else {
								slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Premium, minLevel, _building.Template.WorkerPrice2.MinLevel));
						}

						// 4rd slot upgraded workers (is unlockable with coins or via mission)
						if (_building.Data.unlocked_upgrade > 0) {
								slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Upgrade));
						} else {
								// The level of the lowest-stage worker upgrade, or 0 when the
								// building has none.
								int minLevelForUpgrade = GetMinLevelForUpgrade(VOUpgradeTemplate.UpgradeType.Worker);
								slots.Add(new VOProductionEmployeeSlot(VOProductionEmployeeSlot.SlotType.Upgrade, minLevelForUpgrade));
						}

						// Each employee takes the first unlocked, empty slot; employees beyond the
						// available slots are not placed.
						foreach (var item in employees) {
								VOProductionEmployeeSlot slot = null;
								foreach (var unlockedSlot in slots) {
										if(unlockedSlot.Unlocked && unlockedSlot.AssignedEmployee == null) {
												slot = unlockedSlot;
												break;
										}
								}

								if (slot != null) {
										slot.AssignedEmployee = item;
								}
						}

						_employeeDataProvider.UpdateData(slots);

						// The module's worker limit is set to the number of unlocked slots, so it
						// changes on the next rebuild after a purchase or unlock.
						if (_building.Owner.HasModule<ProductionEntityModule>() ) {
								var module = _building.Owner.GetModule<ProductionEntityModule>();
								module.MaxWorkers = slots.Where(each => each.Unlocked).Count();
						}

				}

				/**
				 * Get the minimum level to unlock the first upgrade with type <c>UpgradeType</c>.
				 * @return the min level or <c>0</c> if no upgrade could be found.
				 */
				private int GetMinLevelForUpgrade(VOUpgradeTemplate.UpgradeType type) {
						// find first upgrade of type <c>UpgradeType</c>
						var upgradeTemplate = _upgradeTemplates.OrderBy(u => u.Stage).FirstOrDefault(u => u.Type == type);

						if (upgradeTemplate != null) {
								return upgradeTemplate.MinLevel;
						}
						return 0;
				}

				public void EmployeeSlotClicked(ProductionEmployeeViewModel vm)
				{
						// An occupied slot asks to release its worker, and an empty unlocked slot
						// assigns a worker or points to the shop. A locked premium slot starts a
						// purchase, and a locked upgrade slot does nothing here.
						if (vm.Slot.Unlocked) {
								if (vm.Slot.AssignedEmployee != null) {
										// Remembered for OnReleaseEmployee, which runs when the
										// popup's yes button is pressed.
										_currentVm = vm;
										var config = new NotificationConfig(typeof(StandardNotification),
												new NotificationButton[] {
														new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ", OnReleaseEmployee, true, null, "button_ok")
												},
												new StandardNotificationData {
														Title = Loca.Get("tt_statistics_servants"),
														Content = Loca.Get("popup_release_worker_text")
												}
										);
										
										_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
								} else {
										// Assigning workers requires an administrable park;
										// otherwise the player is offered the shop for the
										// administration building.
										if (_instanceManager.Own.ParkManager.ParkData.CanAdminister) {
												_bus.Publish<Navigate>(new Navigate(this, typeof(Modules.Employees.Scripts.EmployeeWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new EmployeeWindowAction(_building, _building.Owner), true));
										} else {
												var config = new NotificationConfig(typeof(StandardNotification),
												new NotificationButton[] {
														new NotificationButton(Loca.Get("alert_button_yes_goto_shop"), OpenBuildingShop, true, null, string.Empty),
														new NotificationButton(Loca.Get("alert_button_not_now"), not => not.Close(), true, null, string.Empty)
												},
												new StandardNotificationData {
														Content = Loca.Get("can_not_administrate_no_building"),
														Title = Loca.Get("special_admin_name")
												});
												_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
										}
								}
						} else if (vm.Slot.Type == VOProductionEmployeeSlot.SlotType.Premium) {
								if (_instanceManager.Own.ParkManager.ParkData.CanAdminister) {
										// Uses the price stored on the slot by
										// RefreshEmployeeSlots; on success, OnEmployeeSlotBought
										// rebuilds the slots.
										var request = new BuyEmployeeSlotRequest(vm.Slot.UnlockPrice, _building, _paymentService);
										_paymentManager.ExecuteRequest(request);
								} else if (vm.Slot.MinLevel <= _levelProvider.Level.Level) {
										var config = new NotificationConfig(typeof(StandardNotification),
										new NotificationButton[] {
											new NotificationButton(Loca.Get("alert_button_yes_goto_shop"), OpenBuildingShop, true, null, string.Empty),
											new NotificationButton(Loca.Get("alert_button_not_now"), not => not.Close(), true, null, string.Empty)
										},
										new StandardNotificationData {
											Content = Loca.Get("can_not_administrate_no_building"),
											Title = Loca.Get("special_admin_name")
										});
										_bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, config));
								}
						}
				}

				private void OpenBuildingShop(INotification not) {
						// Finds the administration building card by type and name, then opens the
						// shop filtered to that card's type and category with the card selected.
						var card = _cardManager.GetCard(_cardManager.GetCardIdByCardTypeAndName(CardType.Building, "special_admin"));
						var template = _cardManager.GetCardTemplate(card);
						var action = new ShopWindowAction { Filter = new CardFilter(card.type, card.category), CardId = card.Id };
						_bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action, true));
				}

				private void UpdateConversion(ProductConversionViewModel vm, IProductConversion data, int index)
				{
						vm.SetData(data);
				}

				private void ResetConversion(ProductConversionViewModel vm, int index)
				{
						// A component being reset is cleared by passing null conversion data.
						vm.SetData(null);
				}

				private void UpdateEmployeeSlot(ProductionEmployeeViewModel vm, VOProductionEmployeeSlot data)
				{
						vm.SetData(data);
				}

				private void OnWorkerAssigned(WorkerAssignedMessage msg)
				{
						RefreshEmployeeSlots();
				}

				private void OnEmployeeSlotBought(PaymentSuccessMessage<BuyEmployeeSlotResponse> msg)
				{
						RefreshEmployeeSlots();
				}

				private void OnReleaseEmployee(INotification not) {
						if (_currentVm != null) {
								// Unassigns the worker of the last clicked occupied slot; this
								// method does not call RefreshEmployeeSlots itself.
								_employeeManager.UnassignEmployee(_currentVm.Slot.AssignedEmployee, null); 
						}
				}

				/// <summary>
				/// Set only when an occupied slot is clicked.
				/// </summary>
				private ProductionEmployeeViewModel _currentVm;
		}
}
