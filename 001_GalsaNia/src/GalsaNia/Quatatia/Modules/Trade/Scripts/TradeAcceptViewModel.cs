/*
 * Drives the screen for accepting one trade offer: it shows the partner's offered card and a paged
 * list of the user's card parts that are in trade and share that card's rarity, and writes the
 * part the user picks into the offer's Request. SelectedOffer must be set before Init, since its
 * setter fills TradeCard and Init reads TradeCard's rarity and the offer's username. A part is
 * picked either by clicking a list item or by paging, which picks the first item of the new page
 * after the end of the frame. LateInit turns on the rarity toggle that matches the offered card.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using Card = GalsaNia.Quatatia.Modules.Trade.Scripts.TradeCardViewModel;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
	/// <summary>
	///     Trade Accept contains a Cardview for the current offer and a list of the current user cards to chose one for the offer
	/// </summary>
	public class TradeAcceptViewModel : ViewModelBehavior
	{
	    public Toggle RarityCommon;
	    public Toggle RarityUncommon;
	    public Toggle RarityRare;
	    public Toggle RarityUnique;

		public Text OfferLabel;
		public Text RequestLabel;
		public Card OwnCard;
		public Card TradeCard;
		/// <summary>
		/// Holds the offer; its Request is overwritten with the user's chosen part.
		/// </summary>
		private VOTradeOffer<ICard> _selectedOffer;

		public SwipeListConfig SwipeListConfig;
	    private SwipeListContentProvider<CardPartDetailViewModel, ICard> _pageContentProvider;
	    private ICardPartManager _cardParts;

        private ILocalization _loca;

		public VOTradeOffer<ICard> SelectedOffer
		{
			get { return _selectedOffer; }
			// The value must not be null, because the setter reads its Offer to fill TradeCard.
			set { _selectedOffer = value; TradeCard.Card = _selectedOffer.Offer; }
		}

		protected override void registerServices()
		{
			base.registerServices();
		    _cardParts = _serviceLocator.GetService<ICardPartManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

		protected override void Init()
		{
			base.Init();

            // Created once, so re-running Init does not attach OnPageChanged twice.
            if (_pageContentProvider == null)
		    {
                _pageContentProvider = new SwipeListContentProvider<CardPartDetailViewModel, ICard>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateCard,
                    ResetDelegate = ResetCard
                };
                _pageContentProvider.OnSubsetChanged += OnPageChanged;
            }

            FilterCards();

            OfferLabel.text = _loca.GetString("trade_partner_card_label", "name", SelectedOffer.Username);
            // The stage parameter is the rarity's integer enum value.
            RequestLabel.text = _loca.GetString("rarity_parts", "stage", ((int)SelectedOffer.Offer.rarity).ToString());

		}

        protected override void LateInit()
        {
            base.LateInit();


            // A rarity outside these four cases leaves every toggle unchanged.
            switch (SelectedOffer.Offer.rarity)
            {
                case CardRarity.Common:
                    RarityCommon.isOn = true;
                    break;
                case CardRarity.Uncommon:
                    RarityUncommon.isOn = true;
                    break;
                case CardRarity.Rare:
                    RarityRare.isOn = true;
                    break;
                case CardRarity.Unique:
                    RarityUnique.isOn = true;
                    break;
            }
        }

	    private void FilterCards()
	    {
	        // Example: an offered Rare card lists only the user's parts with in_trade set and
	        // rarity Rare.
	        _pageContentProvider.UpdateData(_cardParts.GetUserCardParts().Where(each => each.in_trade && each.rarity == TradeCard.Card.rarity));

	        SwipeListConfig.UpdateDataProvider(_pageContentProvider);
	    }

	    private void UpdateCard(CardPartDetailViewModel vm, ICard data, int index)
	    {
	        vm.Card = data;
	    }

	    private void ResetCard(CardPartDetailViewModel vm, int index)
	    {
	        vm.Card = null;
	    }

        private IEnumerator SelectCard(ICard data)
        {
            // The pick is assigned only after the current frame has finished rendering.
            yield return new WaitForEndOfFrame();
            OwnCard.Card = data;
            SelectedOffer.Request = data;

            var vms = _pageContentProvider.GetComponentsForCurrentPage();

            foreach (var vm in vms)
            {
                
            }
        }

		public void CardPartSelected(GameObject go)
		{
            // The clicked object must carry a Binder whose view model is a
            // CardPartDetailViewModel.
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var cardPart = vm as CardPartDetailViewModel;

			OwnCard.Card = cardPart.Card;
            SelectedOffer.Request = cardPart.Card;
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

       

        public void Hide()
		{
			gameObject.SetActive(false);
		}

        private void OnPageChanged(object sender, System.EventArgs e)
        {
            var subset = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex);

            // An empty page leaves the current choice unchanged.
            if (subset.Count() > 0)
            {
                StartCoroutine(SelectCard(subset.First()));
            }
        }

    }
}
