/*
 * Lets the player pick a donation type and an amount in the default currency, and shows the
 * resulting bonus, cost and cooldown before donating to the wishing well. WindowActionInit reads
 * the cost limits and bounds the slider. While the well's cooldown runs, it hides the usable state
 * and starts a one-second timer whose ticks poll the cooldown until it ends. Every cost change
 * goes through CurrentCosts, which recomputes the bonus, the texts and the donate button. Donate
 * hands a UseWishingWellRequest to the payment manager, and the matching success message closes
 * the window.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using Core.Service;
	using Helper;
	using Modules.Windows;
	using Payment;
	using Payment.Messages;
	using Services;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class WishingWellWindow : BaseWindow<WishingWellWindowAction>
	{
		/// <summary>
		/// One entry per donation type. ToggleChanged finds its type and icon by matching the
		/// toggle by reference.
		/// </summary>
		[System.Serializable]
		public class WishingWellTab
		{
			public Toggle Toggle;
			public WishingDonationType DonationType;
			public Sprite Icon;
		}

		public RectTransform StateUsable;
		public Text CategoryHeadline;
		public Text BuffAmount;
		public Text BuffCost;
		public Text Cooldown;
		public Image BuffIcon;
		public Button BuyBuff;
		public WishingWellTab[] Tabs;
		public Slider Slider;

		private WishingDonationType _currentType;
		private int _minimumCosts;
		private int _maximumCosts;
		private int _currentCosts;
		private IBalanceProvider _balanceProvider;
		private bool _wellUsable;

		private int _costsInterval;
		/// <summary>
		/// The bonus last computed by RecalcBoni and passed into the request.
		/// </summary>
		private int _currentBonus;

		private IPaymentManager _paymentManager;
		private WonderPaymentService _paymentService;

		protected int CurrentCosts
		{
			get { return _currentCosts; }
			set
			{
				_currentCosts = value;
				RecalcBoni();
			}
		}

		protected override void registerServices()
		{
			base.registerServices();

			_balanceProvider = _serviceLocator.GetService<IBalanceProvider>();
			_paymentManager = _serviceLocator.GetService<IPaymentManager>();
			_paymentService = _serviceLocator.GetService<WonderPaymentService>();
		}

		protected override void WindowActionInit()
		{
			base.WindowActionInit();

			// Any successful wishing-well payment closes this window. The subscription is
			// registered for cleanup together with the window.
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<UseWishingWellResponse>>(OnWellUsed));

			_minimumCosts = (int)Const.Get("wishing_well_minimum_invest");
			// The balance caps the maximum, e.g. a limit of 10000 with a balance of 3500 gives
			// 3500. A balance below the minimum leaves the maximum under the minimum.
			_maximumCosts = Mathf.Min((int)Const.Get("wishing_well_maximum_invest"), _balanceProvider.Balance.GetBalance(Currency.Default));
			_costsInterval = 1000;

			Slider.minValue = _minimumCosts;
			Slider.maxValue = _maximumCosts;
			Slider.wholeNumbers = true;

			StateUsable.gameObject.SetActive(true);
			_wellUsable = true;

			if (_windowAction.WishingWell.Data.cooldown_expires_delta != null && _windowAction.WishingWell.Data.cooldown_expires_delta.GetRemainingSeconds() > 0)
			{
				StateUsable.gameObject.SetActive(false);
				_wellUsable = false;
				StartTimer(1f);
			}

			// At least one tab toggle must be on, or First throws InvalidOperationException. This
			// sets the headline and icon for the initial type.
			ToggleChanged(Tabs.First(t => t.Toggle.isOn).Toggle);

			CheckDonateButton();
		}

		protected override void OnTimerTick()
		{
			base.OnTimerTick();

			CheckCooldownState();
		}

		/// <summary>
		/// Called every second for the cooldown display.
		/// </summary>
		private void CheckCooldownState()
		{
			if (_windowAction.WishingWell.Data.cooldown_expires_delta != null && _windowAction.WishingWell.Data.cooldown_expires_delta.GetRemainingSeconds() > 0)
			{
				StateUsable.gameObject.SetActive(false);
				Cooldown.text = DateUtils.timeString(_windowAction.WishingWell.Data.cooldown_expires_delta.GetRemainingSeconds());
				_wellUsable = false;
			}
			else
			{
				_wellUsable = true;
				StateUsable.gameObject.SetActive(true);

				// When the cooldown ends the timer stops, and RecalcBoni replaces the
				// remaining-time text in Cooldown.
				StopTimer();

				RecalcBoni();
			}
		}

		/// <summary>
		/// The user has chosen a different donation type.
		/// </summary>
		/// <param name="toggle">Toggle.</param>
		public void ToggleChanged(Toggle toggle)
		{
			// Toggles switching off are ignored, so a tab change is handled once, by the toggle
			// that turned on.
			if (toggle.isOn)
			{
				_currentType = Tabs.First(t => t.Toggle == toggle).DonationType;
				CategoryHeadline.text = Loca.Get("wishing_well_type_" + _currentType.ToString().ToLower());

				if (BuffIcon != null)
				{
					BuffIcon.sprite = Tabs.First(t => t.Toggle == toggle).Icon;
				}

				// Skipped during a cooldown, because RecalcBoni would overwrite the remaining time
				// shown in Cooldown.
				if (_wellUsable)
				{
					RecalcBoni();
				}
			}
		}

		/// <summary>
		/// The Slider has moved.
		/// </summary>
		public void SliderChanged()
		{
			// The setter already calls RecalcBoni, so it runs twice here.
			CurrentCosts = (int)Slider.value;
			RecalcBoni();
		}

		/// <summary>
		/// The user has started his wish.
		/// </summary>
		public void Donate()
		{
			if (!_wellUsable)
			{
				return;
			}

			UseWishingWellRequest request = new UseWishingWellRequest(_windowAction.WishingWell, new VOPrice() { Price = CurrentCosts, Currency = Currency.Default }, _currentBonus, _currentType, _paymentService);
			_paymentManager.ExecuteRequest(request);
		}

		/// <summary>
		/// Increments the costs.
		/// </summary>
		public void IncreaseCosts()
		{
			// This does not move the slider. With a maximum of 4500 and a cost of 4000, the result
			// is 4500.
			CurrentCosts = System.Math.Min(_maximumCosts, CurrentCosts + _costsInterval);
		}

		/// <summary>
		/// Decrements the costs.
		/// </summary>
		public void DecreaseCosts()
		{
			CurrentCosts = System.Math.Max(_minimumCosts, CurrentCosts - _costsInterval);
		}

		/// <summary>
		/// Recalculates the amount of seconds granted.
		/// </summary>
		private void RecalcBoni()
		{
			if (_currentType == WishingDonationType.Xp)
			{
				_currentBonus = Mathf.FloorToInt(CurrentCosts * Const.Get("wishing_well_xp_factor"));
				BuffAmount.text = "+ " + StringUtils.FormatNumber(_currentBonus);
			}
			else
			{
				// The factor yields minutes, which are turned into seconds: a cost of 2000 with a
				// factor of 0.01 gives floor(20) * 60 = 1200 seconds.
				_currentBonus = Mathf.FloorToInt(CurrentCosts * Const.Get("wishing_well_time_factor")) * 60;
				BuffAmount.text = "+ " + DateUtils.timeString(_currentBonus);
			}

			// The cooldown this donation would cause, computed the same way as minutes times 60.
			Cooldown.text = DateUtils.timeString(Mathf.FloorToInt(CurrentCosts * Const.Get("wishing_well_cooldown_factor")) * 60);
			BuffCost.text = StringUtils.FormatNumber(CurrentCosts);

			CheckDonateButton();
		}

		/// <summary>
		/// Checks the state of the donate button.
		/// </summary>
		private void CheckDonateButton()
		{
			// Enabled only when the well is usable, the balance covers the cost and the cost
			// reaches the minimum.
			BuyBuff.interactable = _wellUsable && _balanceProvider.Balance.GetBalance(Currency.Default) >= CurrentCosts && CurrentCosts >= _minimumCosts;
		}

		/// <summary>
		/// Closes the window.
		/// </summary>
		/// <param name="msg">Message.</param>
		private void OnWellUsed(PaymentSuccessMessage<UseWishingWellResponse> msg)
		{
			Close();
		}
	}
}
