/*
 * Drives a production panel in two modes: picking a conversion and how many runs to queue, or
 * showing a slot that is already running. The four-argument SetData enters selection mode, where
 * Quantity is capped by the smaller of the slot limit and the affordable amount from the
 * production manager. Picking a different conversion while one is selected shows a popup, and
 * OnChangeConfirmed swaps it in. The slot overload enters running mode, where a timer keeps the
 * countdown and the accelerate and collect buttons current. Quantity changes go through
 * SetQuantity, and button actions are reported to parent objects with SendMessageUpwards.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;


namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
		public class ProductSelectionView : ViewModelBehavior
		{
				/// <summary>
				/// List layout for the source products; UpdateProduct fills its rows through
				/// _fromProductsList.
				/// </summary>
				public ListConfig FromProducts;
				/// <summary>
				/// Shows the result product, whose count is the conversion's result quantity times
				/// Quantity.
				/// </summary>
				public ProductQuantity ToProduct;

				public Text Name;
				public Text Duration;
				public Text QuantityLabel;
				public Button ButtonIncrease;
				public Button ButtonDecrease;
				public Button ButtonStart;
				public Button ButtonCancel;
				public Button ButtonAccelerate;
				public Button ButtonCollect;
				public Animator Animator;

				/// <summary>
				/// Set only in selection mode and null while a running slot is shown; most methods
				/// branch on which of this and _selectedSlot is non-null.
				/// </summary>
				private IProductConversion _selectedConversion;
				public IProductConversion SelectedConversion {
						get { return _selectedConversion; }
						set { _selectedConversion = value; }
				}
				public int Quantity { get; set; }

				private ListProvider<ProductUserCount, ProductQuantity> _fromProductsList;
				private IProductManager _productManager;
				/// <summary>
				/// Cap for Quantity in selection mode, the smaller of the slot limit and the
				/// affordable amount given to SetData.
				/// </summary>
				private int _maxAmount;

				private IProductionManager _productionManager;

				public override void OnAwake()
				{
						base.OnAwake();

						// Builds the provider only once even if OnAwake runs again; UpdateProducts
						// relies on it existing.
						if (_fromProductsList == null) {
								_fromProductsList = new ListProvider<ProductUserCount, ProductQuantity>(FromProducts) {
										UpdateDelegate = UpdateProduct
								};
						}
				}

				protected override void registerServices()
				{
						base.registerServices();

						_productManager = _serviceLocator.GetService<IProductManager>();
						_productionManager = _serviceLocator.GetService<IProductionManager>();
				}

				protected override void Init()
				{
						base.Init();
						StartTimer(1);
				}

				private void OnDisable()
				{
						StopCoroutine(UpdateAmountButtons());
				}

				protected override void OnTimerTick()
				{
						base.OnTimerTick();
						// Only a running slot has a countdown; in selection mode the duration
						// changes only with Quantity and is redrawn by SetQuantity.
						if (_selectedSlot != null) {
								UpdateTime();
								UpdateRunningButtons();
						}
				}

				/// <summary>
				/// The running slot shown in running mode. It is separate from slot, which is the
				/// slot a new selection targets and whose Id goes out with
				/// ProductionSlotChangedMessage.
				/// </summary>
				private IProductionSlot _selectedSlot;
				/// <summary>
				/// This field, _savedSelection, _pendingMaxAmount and _pendingSlot hold a requested
				/// change of conversion; they are applied only in OnChangeConfirmed, when the
				/// popup's yes button is pressed.
				/// </summary>
				private IProductConversion _conversionChange;
				private ProductSelectionViewModel _savedSelection;
				private int _pendingMaxAmount;
				private IProductionSlot _pendingSlot;
				private ProductSelectionViewModel currentSelection;

				public void SetData(IProductConversion conversion, int maxSlotAmount, ProductSelectionViewModel selection, IProductionSlot productionSlot)
				{
						// Example: a slot limit of 10 with 4 affordable runs gives a cap of 4.
						int possibleAmount = _productionManager.GetMaxPossibleAmount(conversion);
						int newMaxAmount = Math.Min(maxSlotAmount, possibleAmount);
						// A different conversion is already selected, so the new cap and slot are
						// only staged; the current ones stay in effect while the popup is open.
						if (_selectedConversion != null && _selectedConversion.Id != conversion.Id) {
								_pendingMaxAmount = newMaxAmount;
								_pendingSlot = productionSlot;
						} else {
								_maxAmount = newMaxAmount;
								currentSelection = selection;
								slot = productionSlot;
						}

						if (_selectedConversion != null) {
								if (_selectedConversion.Id == conversion.Id) {
										// Picking the selected conversion again counts as one more
										// run, within IncreaseAmount's limits.
										IncreaseAmount();
								} else {
										_conversionChange = conversion;
										_savedSelection = selection;
										var config = new NotificationConfig(typeof(StandardNotification),
												new NotificationButton[] {
														new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ",
																OnChangeConfirmed, true, null, string.Empty)
												},
												new StandardNotificationData {
														Title = Loca.Get("popup_production_change_title"),
														Content = Loca.Get("popup_production_change_content")
												}
										);


										_bus.Publish(new Notifications.Messages.
										             ShowPopupMessage(this, config));
								}
						} else {
								_selectedConversion = conversion;
								_selectedSlot = null;

								// Reuses a positive Quantity left from before, otherwise starts at
								// one.
								SetQuantity(Quantity > 0 ? Quantity : 1);
								// Set here too because SetQuantity returns early when the amount
								// is unchanged, which would leave the label showing the old cap.
								if (QuantityLabel != null) {
										QuantityLabel.text = Quantity + " / " + _maxAmount;
								}
								UpdateProducts();
								UpdateTime();
								// Remembered so OnChangeConfirmed can hand its counted runs back
								// when the conversion is later switched.
								_previousSelectedViewModel = selection;
								Refresh();
						}

				}

				private ProductSelectionViewModel _previousSelectedViewModel;

				private IProductionSlot slot;

				public void SetData(IProductionSlot runningSlot)
				{
						_selectedSlot = runningSlot;
						_selectedConversion = null;

						// The label shows a plain number here because _selectedSlot is set before
						// SetQuantity runs.
						SetQuantity(runningSlot.Quantity);
						Refresh();
				}

				public void Refresh()
				{
						if (Name != null) {
								// Needs either a selected conversion or a running slot to be set.
								Name.text = _selectedConversion != null
										? _selectedConversion.ProductResult.Product.Translation
										: _selectedSlot.ProductConversion.ProductResult.Product.Translation;
						}

						ToProduct.ShowUserCount = false;
						ToProduct.HighlightValidCount = false;

						if (ButtonCancel != null) {
								// Cancel is offered only in selection mode.
								ButtonCancel.gameObject.SetActive(_selectedConversion != null);
						}

						UpdateRunningButtons();

						// Unity cannot start a coroutine on an inactive GameObject, so the amount
						// buttons keep their state until a later refresh.
						if (this.gameObject.activeInHierarchy) {
								StartCoroutine(UpdateAmountButtons());
						}
				}

				public void IncreaseAmount()
				{
						// With a selection view model, its AmountAvailable must also allow another
						// run; without one, only the cap applies. For example, a cap of 4 and
						// Quantity 4 block the increase.
						if ((currentSelection != null ? currentSelection.AmountAvailable() : Quantity + 1 <= _maxAmount) && Quantity + 1 <= _maxAmount) {
								// Published before the quantity changes, with the Id of the target
								// slot.
								_bus.Publish(new ProductionSlotChangedMessage(this) {SlotId = slot.Id});
								SetQuantity(Quantity + 1);
						}
						if (this.gameObject.activeInHierarchy) {
								StartCoroutine(UpdateAmountButtons());
						}

				}

				public void DecreaseAmount()
				{
						// This method never lowers Quantity below one.
						if (Quantity - 1 > 0) {
								_bus.Publish(new ProductionSlotChangedMessage(this) { SlotId = slot.Id });
								SetQuantity(Quantity - 1);
						}
				}

				private void OnChangeConfirmed(Modules.Notifications.INotification notification)
				{
						_selectedConversion = _conversionChange;
						_maxAmount = _pendingMaxAmount;
						currentSelection = _savedSelection;
						slot = _pendingSlot;

						// Must run before Quantity is reset, because it returns the runs counted
						// for the old conversion to that conversion's view model.
						_previousSelectedViewModel.Quantity -= Quantity;
						_previousSelectedViewModel.UpdateAmount();

						// Clearing to zero makes SetQuantity(1) differ from the current value. It
						// then runs fully and rebuilds products, duration and label for the new
						// conversion, even if the old quantity was already one.
						Quantity = 0;
						SetQuantity(Quantity > 0 ? Quantity : 1);
						this.gameObject.SendMessageUpwards("OnSelectionChanged");
						_previousSelectedViewModel = _savedSelection;

						Refresh();
				}

				public void OnCancel()
				{
						this.gameObject.SendMessageUpwards("OnCancelProduction", true);
				}

				public void StartProduction()
				{
						this.gameObject.SendMessageUpwards("OnStartProduction");
				}

				public void OnAccelerate()
				{
						this.gameObject.SendMessageUpwards("OnAccelerateProduction");
				}

				public void OnCollect()
				{
						this.gameObject.SendMessageUpwards("OnCollectProduction", _selectedSlot);
				}

				public IEnumerator UpdateAmountButtons()
				{
						// State is read after three end-of-frame waits, so the buttons show the
						// values at that point, not those from when the coroutine started.
						for (int _ = 0; _ < 3; _++)
								yield return new WaitForEndOfFrame();

						// Increase needs a selected conversion and Quantity below the cap, plus
						// AmountAvailable when a selection view model is set; in running mode both
						// buttons are disabled.
						ButtonIncrease.interactable = _selectedConversion != null && currentSelection != null ? currentSelection.AmountAvailable() && Quantity < _maxAmount : _selectedConversion != null && Quantity < _maxAmount;
						ButtonDecrease.interactable = _selectedConversion != null && Quantity > 1;
				}

				private void UpdateRunningButtons()
				{
						// Accelerate shows while time remains, and collect shows once a completion
						// time exists with none left; with no completion time neither appears.
						// Start appears only in selection mode.
						ButtonAccelerate.gameObject.SetActive(_selectedSlot != null && _selectedSlot.CompletionTime != null && _selectedSlot.CompletionTime.GetRemainingSeconds() > 0);
						ButtonCollect.gameObject.SetActive(_selectedSlot != null && _selectedSlot.CompletionTime != null && !(_selectedSlot.CompletionTime.GetRemainingSeconds() > 0));
						ButtonStart.gameObject.SetActive(_selectedSlot == null);
				}

				protected void SetQuantity(int amount)
				{
						if (amount == Quantity) {
								return;
						}

						// Sent before Quantity is updated, since the flag compares the new amount
						// with the old one and is true for an increase.
						this.gameObject.SendMessageUpwards("OnQuantityChanged", amount > Quantity);
						Quantity = amount;
						ButtonStart.interactable = Quantity > 0;

						if (QuantityLabel != null) {
								// Running mode shows a bare count such as "3"; selection mode
								// shows count over cap, such as "3 / 5".
								QuantityLabel.text = _selectedSlot != null ? Quantity + "" : Quantity + " / " + _maxAmount;
						}

						UpdateProducts();
						UpdateTime();

						if (this.gameObject.activeInHierarchy) {
								StartCoroutine(UpdateAmountButtons());
						}
				}

				protected override void DeInit()
				{
						base.DeInit();
				}

				private void UpdateTime()
				{
						if (Duration != null) {
								if (_selectedSlot != null) {
										if (_selectedSlot.CompletionTime != null && _selectedSlot.CompletionTime.GetRemainingSeconds() > 0) {
												Duration.text = DateUtils.timeSpanString(_selectedSlot.CompletionTime.GetRemainingSeconds(), false);
										} else {
												Duration.text = Loca.Get("global_ready");
										}
								} else {
										// Duration times 60 matches the seconds used in the
										// running branch, then it is scaled by the runs: Duration
										// 5 and Quantity 3 give 900 seconds.
										Duration.text = DateUtils.timeSpanString(_selectedConversion.Duration * 60 * Quantity, false);
								}
						}
				}

				protected void UpdateProducts()
				{
						// Falls back to the running slot's conversion, so one of the two must be
						// set.
						var conversion = _selectedConversion ?? _selectedSlot.ProductConversion;

						ToProduct.ProductCount = new ProductUserCount() {
								Product = conversion.ProductResult.Product,
								Count = conversion.ProductResult.Quantity * Quantity,
								UserCount = _productManager.GetProductCount(conversion.ProductResult.Product.Id)
						};
						var fromProduct = new List<ProductUserCount>();
						foreach (var source in conversion.ProductSources)
						{
								// Each source is scaled by the number of runs, so a source needing
								// 2 per run with Quantity 3 shows 6, next to the amount the user
								// owns.
								fromProduct.Add(new ProductUserCount() {
										Product = source.Product,
										Count = Quantity * source.Quantity,
										UserCount = _productManager.GetProductCount(source.Product.Id),
								});
						}
						_fromProductsList.UpdateData(fromProduct);
				}

				private void UpdateProduct(ProductQuantity vm, ProductUserCount data)
				{
						// Owned counts are shown only while choosing, not for a running slot.
						vm.ShowUserCount = _selectedSlot == null;
						vm.HighlightValidCount = false;
						vm.ProductCount = data;
				}
		}
}
