/*
 * Runs a popup for choosing how many units of a user product to sell. ProcessData seeds it from
 * the notification data. After that, slider drags and the +/- buttons funnel into the private
 * ChangeSellAmount, which clamps the amount and refreshes the slider, the amount and price labels
 * and the arrow buttons. The _initialized flag is set in ProcessData, so input handlers do nothing
 * before a product is assigned. The sell button is looked up again wherever it may still be null.
 * While the tutorial named "tutorial_016" is active, the button stays disabled until at least 5
 * units are chosen.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Tutorial;

namespace GalsaNia.Quatatia.Modules.Items.Products.Notifications
{
	public class SellProductNotification : AbstractNotification<SellProductNotificationData>
	{
		public Text TitleLabel;
		public Slider Slider;
		public ProductImage ProductImage;
		public Text AmountInput;
		public PriceDisplayConfig PriceLabel;
		public Text SliderMinLabel;
		public Text SliderMaxLabel;
		public Button IncreaseButton;
		public Button DecreaseButton;

		public IUserProduct Product;

		public GameObject ButtonContainer;

		/// <summary>
		/// Starts at 1 in ProcessData and is then kept within 1..Product.Count by ChangeSellAmount.
		/// </summary>
		[HideInInspector]
		public int SellAmount = 0;

		private bool _initialized = false;

		private IGameConstants _constants;
		private Button _sellButton;
		private ITutorialManager _tutorialManager;

		protected override void registerServices()
		{
			base.registerServices();
			_constants = _serviceLocator.GetService<IGameConstants>();
			_sellButton= ButtonContainer.GetComponentInChildren<Button>();

			_tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager> ();
		}

		/// <summary>
		/// Applies the same tutorial gate on the sell button as ChangeSellAmount does, retrying the
		/// button lookup if registerServices found none.
		/// </summary>
		protected override void LateInit()
		{
			base.LateInit();
			if(_sellButton==null)
			{
				_sellButton= ButtonContainer.GetComponentInChildren<Button>();
			}
			if (_sellButton != null) {
				if(_tutorialManager.InTutorial && _tutorialManager.GetActiveTutorial().Name == "tutorial_016" && SellAmount<5)
				{
					_sellButton.interactable=false;
				}
				else
				{
					_sellButton.interactable=true;
				}
			}
		}

		/// <summary>
		/// Any slider callback fired by the assignments below returns early, because _initialized
		/// only becomes true just before the refresh calls.
		/// </summary>
		protected override void ProcessData(SellProductNotificationData data)
		{
			Product = data.Product;
			SellAmount = 1;
			Slider.maxValue = Product.Count;
			Slider.value = 1;

			TitleLabel.text = Loca.Get("popup_sell_product_title");

			_sellButton= ButtonContainer.GetComponentInChildren<Button>();

			ProductImage.Product = Product.ProductTemplate;

			_initialized = true;
			UpdateSlider();
			UpdateLabel();
			UpdateArrows();
			UpdateReward();
		}

		public void OptionSelected()
		{
			UpdateReward();
		}

		private void UpdateReward()
		{
			if (!_initialized)
			{
				return;
			}
		}

		public void ChangeSellAmount(bool absoluteValue, int value)
		{
			ChangeSellAmount(absoluteValue, value, true, true);
		}

		/// <summary>
		/// Clamps the result to 1..Product.Count, e.g. SellAmount 3, Count 5 and a relative value
		/// of +4 give 7, stored as 5. If Count is 0, a result of 1 exceeds it and SellAmount
		/// becomes 0.
		/// </summary>
		private void ChangeSellAmount(bool absoluteValue, int value, bool updateSlider, bool updateLabel)
		{
			if (!_initialized)
			{
				return;
			}
			int newAmount = 0;
			if (absoluteValue)
			{
				newAmount = value;
			}
			else
			{
				newAmount = value + SellAmount;
			}

			if (newAmount > Product.Count)
			{
				newAmount = Product.Count;
			}
			else if (newAmount < 1)
			{
				newAmount = 1;
			}

			SellAmount = newAmount;
			if (updateSlider)
			{
				UpdateSlider();
			}

			UpdateLabel();
			UpdateReward();
			UpdateArrows();


			if(_sellButton==null)
			{
				_sellButton= ButtonContainer.GetComponentInChildren<Button>();
			}
			if (_sellButton != null) {
				if(_tutorialManager.InTutorial && _tutorialManager.GetActiveTutorial().Name == "tutorial_016" && SellAmount<5)
				{
					_sellButton.interactable=false;
				}
				else
				{
					_sellButton.interactable=true;
				}
			}
		}

		private void UpdateLabel()
		{
			AmountInput.text = string.Empty + SellAmount + " x";
			VOPrice price = new VOPrice ();
			price.Currency = Currency.Default;
			// Total sell price is the per-unit SellNormalized times the amount, e.g. 3 per unit ×
			// 4 units gives 12 in the default currency.
			price.Price = Product.ProductTemplate.SellNormalized * SellAmount;
			PriceLabel.Price = price;
		}

		private void UpdateArrows()
		{
			IncreaseButton.enabled = SellAmount < Product.Count;
			DecreaseButton.enabled = SellAmount > 1;
		}

		private void UpdateSlider()
		{
			Slider.value = SellAmount;
			SliderMinLabel.text = 1 + string.Empty;
			SliderMaxLabel.text = Product.Count + string.Empty;
		}

		/// <summary>
		/// Passes updateSlider false so the slider is not written back from its own change. Values
		/// below 1 are raised to 1 and fractions are truncated by the int cast.
		/// </summary>
		public void SliderSellAmountChanged()
		{
			if (!_initialized)
			{
				return;
			}
			int newAmount = 0;
			if (Slider.value < 1)
			{
				newAmount = 1;
			}
			else
			{
				newAmount = (int)Slider.value;
			}

			ChangeSellAmount(true, newAmount, false, true);
		}

		public void IncreaseSellAmount()
		{
			ChangeSellAmount(false, 1);
		}

		public void DecreaseSellAmount()
		{
			ChangeSellAmount(false, -1);
		}
	}
}
