/*
 * Shows one trade slot in one of four looks: an active offer with cards, partner and time left; a
 * cooldown after the offer was accepted or canceled, with a price to skip it; an empty slot with
 * its purchase price; or a plain empty slot. Assigning TradeSlot picks the look in Refresh. The
 * one-second timer started in Init then updates only the countdown labels and the skip price.
 * Selection and cancel go up the hierarchy as SelectTradeSlot and CancelOffer messages. Finishing
 * the cooldown calls the trade manager directly, passing the price computed here.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
	public class TradeSlotViewModel : ViewModelBehavior
	{
		public CardImage OfferCardImage;
		public CardImage RequestCardImage;
		public Text TradeType;
		public Text TradeInfo;
		public Button CancelButton;
		public PriceDisplayConfig CurrencyLabel;
		public GameObject Occupied;
		public GameObject Empty;
		public GameObject Cooldown;
		public GameObject PriceDescription;

		public Text SkipCooldownButtonLabel;
		public Text Upperlabel;
		public Text CooldownLabel;
		public Text Lowerlabel;
		
		public bool Selectable { get; set; }
	
		private VOTradeSlot<ICard> _tradeSlot = null;
		private ILocalization _loca;
		
		protected override void registerServices()
		{
			base.registerServices();
			_loca = _serviceLocator.GetService<ILocalization>();
		}
		
		protected override void Init()
		{
			base.Init();
			StartTimer(1.0f);
		}

		protected override void OnTimerTick() {
			base.OnTimerTick();
			UpdateRemainingTime();
        }
		
		private void UpdateRemainingTime()
		{
			// A reset row or an empty slot has no countdown, so ticks change nothing.
			if (TradeSlot == null || TradeSlot.Offer == null) {
				return;
			}
			// The skip price is recomputed on every tick because it grows with the time left. A
			// state other than new, accepted or canceled is shown raw in TradeInfo.
			switch(TradeSlot.Offer.State)
			{
			case "new":
				TradeInfo.text = _loca.GetString("trade_active_time_left", "time", DateUtils.timeString(TradeSlot.Offer.ExpirationDeltaTime.GetRemainingSeconds()));
				break;
			case "accepted":
				CooldownLabel.text = DateUtils.timeString(TradeSlot.OccupiedDeltaTime.GetRemainingSeconds());
				SkipCooldownButtonLabel.text = CalculateFinishPrice().Price.ToString();
				break;
			case "canceled":
				CooldownLabel.text = DateUtils.timeString(TradeSlot.OccupiedDeltaTime.GetRemainingSeconds());
				SkipCooldownButtonLabel.text = CalculateFinishPrice().Price.ToString();
				break;
			default:
				// status unbekannt
				TradeInfo.text = TradeSlot.Offer.State;
				break;
			}
		}
		
		private IPrice CalculateFinishPrice()
		{
			int price = 0;
			if (Const.Has("trade_slot_accelerate_fac") && Const.Has("trade_slot_accelerate_pow")) {
				// The time is divided by 60 and rounded up, raised to the pow constant, multiplied
				// by the fac constant and rounded up again. With ToInt 125 and fac 2, pow 1.5:
				// 125/60 is 2.08, which rounds up to 3; 3^1.5 is 5.196, times 2 is 10.39, so the
				// price is 11. If either constant is missing, the price is 0 premium currency.
				price = (Mathf.CeilToInt(Const.Get("trade_slot_accelerate_fac") * Mathf.Pow(Mathf.Ceil(TradeSlot.OccupiedDeltaTime.ToInt()/60.0f), Const.Get("trade_slot_accelerate_pow"))));
			}
			return new SimplePrice(price, Currency.Premium);
		}
		
		public void OnFinishCooldown()
		{
			// When ToInt is 5 or less, nothing is sent. The price passed on is computed at the
			// moment of the click.
			if (TradeSlot.OccupiedDeltaTime.ToInt() > 5) {
				var manager = (ServiceLocator.Instance.GetService<ITradeManager<ICard>>() as CardPartTradeManager);
				manager.FinishTradeslotCooldown(TradeSlot.Id, CalculateFinishPrice());
			}
		}
		
		public void Selected()
		{
			// Only a slot showing its price, which is a selectable empty slot, forwards the click.
			// Occupied, cooldown and plain empty slots ignore it.
			if (PriceDescription.activeInHierarchy == true) {
				this.gameObject.SendMessageUpwards("SelectTradeSlot", this);
			}
		}
		
		public void Cancel() {
			// The cancel itself is handled by whichever ancestor receives CancelOffer.
			this.gameObject.SendMessageUpwards("CancelOffer", this);
		}
		
		private void Refresh()
		{
			// A row the list resets holds no slot and is hidden by the list.
			if (TradeSlot == null) {
				return;
			}
			if (TradeSlot.Offer != null) {
				Empty.SetActive(false);
				PriceDescription.SetActive(false);
				// Only "new" gets the active layout; every other state is drawn as a cooldown.
				if (TradeSlot.Offer.State == "new") {
                    // activated offer
					OfferCardImage.Card = (TradeSlot.Offer.Offer.HasCardInfo<CardPartInfo>()) ? TradeSlot.Offer.Offer.GetCardInfo<CardPartInfo>().RedeemCard : TradeSlot.Offer.Offer;
					RequestCardImage.Card = (TradeSlot.Offer.Request.HasCardInfo<CardPartInfo>()) ? TradeSlot.Offer.Request.GetCardInfo<CardPartInfo>().RedeemCard : TradeSlot.Offer.Request;
					// A null username means the offer is open to any partner.
					TradeType.text = TradeSlot.Offer.Username != null ? _loca.GetString("trade_slot_partner", "name", TradeSlot.Offer.Username) : _loca.GetString("trade_slot_partner_any");
					// offer expiration time
                    UpdateRemainingTime();
					CancelButton.gameObject.SetActive(TradeSlot.Offer.State == "new");
					Occupied.SetActive(true);
					Cooldown.SetActive(false);
				} else {
					// accepted or canceled
					Cooldown.SetActive(true);
					Occupied.SetActive(false);
					Upperlabel.text = _loca.GetString("tradeslot_cooldown_upper_label");
					Lowerlabel.text = _loca.GetString("tradeslot_cooldown_lower_label");
					// SkipCooldownButtonLabel is not set here; for accepted and canceled states
					// the next tick fills it, up to a second later.
					CooldownLabel.text = DateUtils.timeString(TradeSlot.OccupiedDeltaTime.GetRemainingSeconds());
				}
			} else {
                Occupied.SetActive(false);
				Cooldown.SetActive(false);
				// Selectable decides between showing the slot's price and the plain empty look.
				if (Selectable) {
					CurrencyLabel.Price = TradeSlot.Price;
					Empty.SetActive(false);
					PriceDescription.SetActive(true);
				} else {
					PriceDescription.SetActive(false);
					Empty.SetActive(true);
				}
			}
		}

		public VOTradeSlot<ICard> TradeSlot {
			get { return _tradeSlot; }
			// Assigning redraws at once, but null leaves all widgets as they were.
			set { _tradeSlot = value; Refresh(); }
		}
	}
}
