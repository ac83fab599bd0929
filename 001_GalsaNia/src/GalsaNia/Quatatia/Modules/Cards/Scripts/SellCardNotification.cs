/*
 * Lets the player choose, with a slider and plus/minus buttons, how many copies of a card to sell,
 * and shows the resulting price. ProcessData fills the view and sets _initialized. After that,
 * every change goes through ChangeSellAmount, which clamps the amount between 1 and the card count
 * and refreshes the label, the buttons and, when asked, the slider.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts {
	public class SellCardNotification : AbstractNotification<SellCardNotificationData> {

		public Text TitleLabel;
		public Text SellAmountLabel;
		public Slider Slider;
		public CardImage CardImage;
		public PriceDisplayConfig PriceLabel;
		public Text SliderMinLabel;
		public Text SliderMaxLabel;
		public Button IncreaseButton;
		public Button DecreaseButton;
		public ICard Card;
		public IPrice _sellPrice;
		[HideInInspector] public int SellAmount;

		private bool _initialized;
		private IGameConstants _constants;

		protected override void registerServices() {
			base.registerServices();
			_constants = _serviceLocator.GetService<IGameConstants>();
		}

		protected override void ProcessData(SellCardNotificationData data) {
			Card = data.Card;
			SellAmount = 1;

			Slider.maxValue = Card.Count;
			SliderMinLabel.text = 1 + string.Empty;
			SliderMaxLabel.text = "" + Card.Count + string.Empty;
			SellAmountLabel.text = Slider.value + " x";
			TitleLabel.text = Loca.Get("popup_sell_card_title");
			CardImage.Card = Card;

			// Slider and button callbacks do nothing until this is set.
			_initialized = true;

			_sellPrice = new VOPrice();
			_sellPrice.Currency = Currency.Default;
			UpdateSlider();
			UpdateLabel();
			UpdateArrows();
			UpdateReward();
		}

		public void OptionSelected() {
			UpdateReward();
		}

		private void UpdateReward() {
			if (!_initialized) {
				return;
			}
		}

		public void ChangeSellAmount(bool absoluteValue, int value) {
			ChangeSellAmount(absoluteValue, value, true, true);
		}

		private void ChangeSellAmount(bool absoluteValue, int value, bool updateSlider, bool updateLabel) {
			if (!_initialized) {
				return;
			}

			// Absolute values replace the amount and relative ones add to it; the result is
			// clamped, so 3 of 3 copies plus 1 gives 4, which is cut back to 3.
			int newValue = 0;
			if (absoluteValue) {
				newValue = value;
			}
			else {
				newValue = value + SellAmount;
			}
			if (newValue > Card.Count) {
				newValue = Card.Count;
			}
			else if (newValue < 1){
				newValue = 1;
			}

			SellAmount = newValue;

			UpdateLabel();
			UpdateReward();
			UpdateArrows();

			if (updateSlider) {
				UpdateSlider();
			}
		}

		private void UpdateLabel()
        {
			// Scales the card's sell price by the chosen amount over the stack size, e.g. 100 × 5
			// / 10 = 50.
			_sellPrice.Price = Card.Price.SellPrice * SellAmount / Card.stack_size;

			PriceLabel.Price = _sellPrice;
			SellAmountLabel.text = Slider.value + " x";

		}

		private void UpdateArrows()
		{
			// Each button is enabled only while a step in its direction stays within 1 to Count.
			IncreaseButton.enabled = SellAmount < Card.Count;
			DecreaseButton.enabled = SellAmount > 1;
		}

		private void UpdateSlider() {
			Slider.value = SellAmount;
		}

		public void SliderSellAmountChanged() {
			if (!_initialized) {
				return;
			}

			ChangeSellAmount(true, (int)Slider.value);
		}

		public void IncreaseSellAmount(){
			ChangeSellAmount(false, 1);
		}

		public void DecreaseSellAmount() {
			ChangeSellAmount(false, -1);
		}

        public override void Close() {
            base.Close();
            // Resets the slider so the next opening starts from 1.
            Slider.value = 1;
        }
	}
}
