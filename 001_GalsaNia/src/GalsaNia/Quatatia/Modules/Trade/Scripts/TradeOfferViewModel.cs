/*
 * Shows one trade offer row: the offered and requested cards with their counts, a header line, and
 * a countdown to the offer's expiry. Assigning Offer redraws the whole row through Refresh, while
 * the one-second timer started in Init updates only the time text. Selecting the row sends a
 * SelectOffer message up the hierarchy and swaps the background sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
	public class TradeOfferViewModel : ViewModelBehavior
	{
		public CardImage OfferedCard;
		public CardImage RequestedCard;
		
		public Text UpperText;
		public Text TimerText;
		public GameObject Occupied;
		public Sprite SelectedSprite;
		public Sprite DeselectedSprite;
		public Text OfferAmount;
		public Text RequestAmount;
		
		private VOTradeOffer<ICard> _offer = null;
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
		
		public void Selected(bool selected)
		{
			// Ancestors get SelectOffer only on selection, with this row as the argument;
			// deselecting just restores the sprite, so no message goes up.
			if (selected) {
                this.gameObject.SendMessageUpwards("SelectOffer", this);
				Occupied.GetComponent<Image>().sprite = SelectedSprite;
            } else {
				Occupied.GetComponent<Image>().sprite = DeselectedSprite;
			}
		}
		
		protected override void OnTimerTick() {
			base.OnTimerTick();
			RefreshRemainingTime();
        }

		private void Refresh()
		{
			// With no offer the occupied panel is hidden, and the card, count and text fields keep
			// whatever they showed before.
			if (Offer == null) {
                Occupied.SetActive(false);
				return;
			}
            Occupied.SetActive(true);
			var cardManager = ServiceLocator.Instance.GetService<ICardManager>();
			
			OfferAmount.text = "x" + Offer.Offer.Count;
			RequestAmount.text = "x" + Offer.Request.Count;
			
			// A null redeemCardId is looked up as card id 0.
			OfferedCard.Card = cardManager.GetCard(Offer.Offer.redeemCardId ?? 0);
			RequestedCard.Card = cardManager.GetCard(Offer.Request.redeemCardId ?? 0);
			
			// An Amount above 1 fills [amount] in the amount template, so Amount 3 puts "3" there;
			// an Amount of 1 or less names the sender through [name] instead.
			UpperText.text = _offer.Amount > 1 ? Loca.Get("trade_offer_amount").Replace("[amount]", _offer.Amount.ToString()) : Loca.Get("trade_offer_from_user").Replace("[name]", _offer.Username);
			
			RefreshRemainingTime();
		}

		private void RefreshRemainingTime()
		{
			// Timer ticks begin in Init and can arrive before any offer is assigned.
			if (Offer != null) {
                TimerText.text = DateUtils.timeString(Offer.ExpirationDeltaTime.GetRemainingSeconds());
			}
		}
		
		public VOTradeOffer<ICard> Offer {
			get { return _offer; }
			// Assigning redraws at once, so setting null hides the row.
			set { _offer = value; Refresh(); }
		}        
	}
}
