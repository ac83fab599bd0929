/*
 * Purchase popup for a card with a stack-based amount. ProcessData fills the texts and image and
 * starts at one stack if the balance covers one stack's price, otherwise at 0. Increase and
 * Decrease step Amount by stack_size. Each change recomputes the price before the buttons, because
 * UpdateButtons reads _compare, which UpdatePrice produces. LateInit disables the buy button
 * during one tutorial step.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class BuyCardNotification : AbstractNotification<BuyCardNotificationData>
	{
		public Text TitleLabel;
		public CardImage Image;
		public Text TextLabel;
		public InputField TextInput;
		public PriceDisplayConfig PriceLabel;
		public Button Increase;
		public Button Decrease;


		public GameObject ButtonContainer;

		protected BuyCardNotificationData _data;
		private IPrice _price;
		private IPrice _compare;

		private Button _buyButton;
		private ITutorialManager _tutorialManager;

		[HideInInspector]
		public int Amount = 0;

		protected override void registerServices()
		{
			base.registerServices();
			_tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();
		}


		protected override void LateInit()
		{
			base.LateInit();

			if (_buyButton == null)
			{
				_buyButton = ButtonContainer.GetComponentInChildren<Button>();
			}

			if (_buyButton != null)
			{
				if (_tutorialManager.InTutorial &&
					_tutorialManager.GetActiveTutorial().Name == "tutorial_017" &&
					_tutorialManager.GetActiveTutorial().CurrentStep.StepID == "tutorial_017_06")
				{
					_buyButton.interactable = false;
				}
				else
				{
					_buyButton.interactable = true;
				}
			}
		}


		protected override void ProcessData(BuyCardNotificationData data)
		{
			_data = data;

			TitleLabel.text = _data.Title;
			TextLabel.text = _data.Content;
			Image.Card = data.Card;
			_price = new VOPrice();
			_price.Currency = _data.Card.Price.Currency;
			_price.Price = _data.Card.Price.Price;

			// Amount must be set before UpdatePrice, which derives the price from it.
			Amount = _data.UserMoney.IsSufficient(_price) ? _data.Card.stack_size : 0;
			TextInput.text = Amount.ToString();
			UpdatePrice();
			UpdateButtons();
		}

		public void IncreaseAmount()
		{
			Amount += _data.Card.stack_size;
			TextInput.text = Amount.ToString();
			UpdatePrice();
			UpdateButtons();
		}

		public void DecreaseAmount()
		{
			Amount -= _data.Card.stack_size;
			TextInput.text = Amount.ToString();
			UpdatePrice();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			// Increase is enabled only if the balance covers the current price plus one more stack
			// and the stock limit allows another stack.
			Increase.enabled = _data.UserMoney.IsSufficient(_compare) && IsMaxStockAmount();
			Decrease.enabled = Amount > _data.Card.stack_size;
		}

		private bool IsMaxStockAmount()
		{
			var max_stock_amount = _data.Card.max_stock_amount;
			// A max of 0 means no limit. Example: max 10, stack 2, Count 3, Amount 4 gives 7 ≤ 8,
			// so true; Amount 6 gives 9 > 8, so false.
			return max_stock_amount == 0 || !(_data.Card.Count + Amount > max_stock_amount - _data.Card.stack_size);
		}

		private void UpdatePrice()
		{
			// Integer division counts whole stacks only: Amount 5 with stack 2 is priced as 2
			// stacks. _compare is that price plus one stack.
			_price.Price = (Amount / _data.Card.stack_size) * _data.Card.Price.Price;
			_compare = _price.Clone();
			_compare.Add(_data.Card.Price);
			PriceLabel.Price = _price;
		}
	}
}
