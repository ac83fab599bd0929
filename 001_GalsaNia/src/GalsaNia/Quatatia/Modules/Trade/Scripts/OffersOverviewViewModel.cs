/*
 * Drives a trade-offers screen: it fills a paged swipe list with trade offers, tracks the offer
 * the user selects and enables the accept button only when that offer requests at least one item.
 * A refresh builds two id lists from the card-part manager, based on the current filter method,
 * type filter and search text, and passes them to the trade manager; offers are shown when a
 * TradeOffersChangedMessage arrives, by reading the manager's Offers. RefreshOffers also asks for
 * the insert price, which comes back by message and is kept for AcceptOffer. Init resets the
 * filters to Request with no type filter before its first refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment.Messages;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
	public class OffersOverviewViewModel : ViewModelBehavior
	{
		/// <summary>
		/// Created once in Init and kept across later Init calls, so its delegates and page-changed
		/// handler are attached only once.
		/// </summary>
		private SwipeListContentProvider<TradeOfferViewModel, VOTradeOffer<ICard>> _pageContentProvider;
		private ITradeManager<ICard> _trade;

	    public Button AcceptOfferButton;

	    /// <summary>
	    /// Chooses which FilterCards queries run and which flags RefreshOffers gets; Init sets it
	    /// to Request.
	    /// </summary>
	    private OfferFilterMethodComponent.FilterMethods currentFilterMethod;
	    public Sprite DefaultFilterSprite;
	    public Image FilterSpriteImage;

		public GameObject MethodFilterList;
		public Text MethodsFilterText;
		public GameObject NoOffersLabel;
		public ToggleGroup OffersToggleGroup;


		public SwipeListConfig SwipeListConfig;
		public Text TextFilterLabel;
		/// <summary>
		/// Null means no card-type restriction; SetCardTypeFilter sets it and Init clears it.
		/// </summary>
		private List<CardType> typeFilter;

		public GameObject TypeFilterList;


		public OffersOverviewViewModel()
		{
		}

		public VOTradeOffer<ICard> SelectedOffer { get; set; }

		/// <summary>
		/// Set together with InsertPrice by OnInsertPriceReceived and passed unchanged to
		/// AcceptOffer.
		/// </summary>
		public string Identifier { get; set; }

		/// <summary>
		///     CAN BE NULL!
		/// </summary>
		public IPrice InsertPrice { get; set; }

		protected override void registerServices()
		{
			base.registerServices();
			_trade = _serviceLocator.GetService<ITradeManager<ICard>>();
		}

		protected override void Init()
		{
			base.Init();
			// Each Init adds new subscriptions, which are registered so the base class can remove
			// them.
			AddSubscribtionForCleanup(_bus.Subscribe<TradeOffersChangedMessage>(OnTradeOffersChanged));
			AddSubscribtionForCleanup(_bus.Subscribe<InsertPriceReceivedMessage>(OnInsertPriceReceived));
			AddSubscribtionForCleanup(_bus.Subscribe<TradeOfferAcceptedMessage>(OnOfferAccepted));
			AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<AcceptTradeOfferResponse>>(OnTradeSuccess));
			// Skipping this on a second Init keeps OnOfferPageChanged from being attached twice.
			if (_pageContentProvider == null)
			{
				_pageContentProvider =
					new SwipeListContentProvider<TradeOfferViewModel, VOTradeOffer<ICard>>(SwipeListConfig)
					{
						UpdateDelegate = UpdateOffer,
						ResetDelegate = ResetOffer
					};
				_pageContentProvider.OnSubsetChanged += OnOfferPageChanged;
			}

			MethodFilterList.SetActive(false);
			TypeFilterList.SetActive(false);

			// Clearing the selection before CheckButtonsEnabled leaves the accept button disabled
			// until the user picks an offer.
			SelectedOffer = null;

			MethodsFilterText.text = Loca.Get("trade_filter_requests");
			currentFilterMethod = OfferFilterMethodComponent.FilterMethods.Request;
			typeFilter = null;
			FilterSpriteImage.sprite = DefaultFilterSprite;

			CheckButtonsEnabled();
			RefreshOffers();
		}

		private void OnTradeSuccess(PaymentSuccessMessage<AcceptTradeOfferResponse> req)
		{
			RefreshOffers();
		}

		private void OnOfferAccepted(TradeOfferAcceptedMessage req)
		{
			RefreshOffers();
		}

		/// <summary>
		/// Binds an offer only to items that have a Toggle, including inactive ones; joining
		/// OffersToggleGroup lets only one offer toggle be on at a time. Items without a toggle
		/// keep their previous Offer.
		/// </summary>
		private void UpdateOffer(TradeOfferViewModel vm, VOTradeOffer<ICard> data, int index)
		{
			if (vm.gameObject.GetComponentInChildren<Toggle>(true) != null)
			{
				vm.gameObject.GetComponentInChildren<Toggle>(true).group = OffersToggleGroup;
				vm.Offer = data;
			}
		}

		private void ResetOffer(TradeOfferViewModel vm, int index)
		{
			vm.Offer = null;
		}

		public void RefreshOffers()
		{
			// The list update runs first, then the price request; both results come back through
			// the bus handlers.
			UpdateOffers();
			_trade.GetInsertPrice();
		}

		public void AcceptOffer()
		{
			// InsertPrice and Identifier are whatever the last InsertPriceReceivedMessage set, and
			// InsertPrice is null if none has arrived.
			_trade.AcceptOffer(SelectedOffer, InsertPrice, Identifier);
		}

		public void DeclineOffer()
		{
			_trade.DeclineOffer(SelectedOffer);
		}

		public void SelectOffer(TradeOfferViewModel data)
		{
			// Offer cards and offer rows both select through this path, and both re-check the
			// accept button.
			SelectedOffer = data.Offer;
			CheckButtonsEnabled();
		}

		public void SelectOfferCard(TradeOfferCardViewModel data)
		{
			SelectedOffer = data.Offer;
			CheckButtonsEnabled();
		}

		public void OnToggleTypeFilter()
		{
			MethodFilterList.SetActive(false);
			// Opening the type list always closes the method list, so at most one filter dropdown
			// shows.
			TypeFilterList.SetActive(!TypeFilterList.activeInHierarchy);
		}

		public void OnToggleMethodFilter()
		{
			TypeFilterList.SetActive(false);
			MethodFilterList.SetActive(!MethodFilterList.activeInHierarchy);
		}

		public void SetFilterButtonText(Text text)
		{
			MethodsFilterText.text = text.text;
		}

		public void SetMethodsFilter(OfferFilterMethodComponent filter)
		{
			// This only stores the method; it takes effect on the next UpdateOffers.
			currentFilterMethod = filter.CurrentFilter;
			MethodFilterList.SetActive(false);
		}

		private void UpdateOffers()
		{
		    var requestIds = new List<int>();
		    var offerIds = new List<int>();
		    IEnumerable<ICard> requestList = null;
		    IEnumerable<ICard> offerList = null;

		    var text = string.Empty;

		    // An empty search label leaves the search text as string.Empty.
		    if (!string.IsNullOrEmpty(TextFilterLabel.text))
		    {
		        text = TextFilterLabel.text;
		    }

		    // For Offer and FriendsOffer the type and text filters apply to the offer side and the
		    // request side is unfiltered; for Request and FriendsRequest it is the reverse, and
		    // the request query passes true as its third argument.
		    switch (currentFilterMethod)
		    {
		        case OfferFilterMethodComponent.FilterMethods.Offer:
		            requestList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, null, false, string.Empty, true);
		            offerList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, typeFilter, false, text, true);
                    break;
                case OfferFilterMethodComponent.FilterMethods.Request:
                    requestList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, typeFilter, true, text, true);
                    offerList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, null, false, string.Empty, true);
                    break;
                case OfferFilterMethodComponent.FilterMethods.FriendsOffer:
                    requestList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, null, false, string.Empty, true);
                    offerList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, typeFilter, false, text, true);
                    break;
                case OfferFilterMethodComponent.FilterMethods.FriendsRequest:
                    requestList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, typeFilter, true, text, true);
                    offerList = ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(CardRarity.Common, null, false, string.Empty, true);
                    break;
            }

		    // If the filtered side is empty, the list is cleared and the label shown without
		    // asking the trade manager. Example: filter Request with a type filter the user owns
		    // no card for gives an empty requestList, so this branch returns.
		    if (((currentFilterMethod == OfferFilterMethodComponent.FilterMethods.FriendsRequest ||
		          currentFilterMethod == OfferFilterMethodComponent.FilterMethods.Request) && !requestList.Any())
                || ((currentFilterMethod == OfferFilterMethodComponent.FilterMethods.FriendsOffer || currentFilterMethod == OfferFilterMethodComponent.FilterMethods.Offer)
                    && !offerList.Any()))
            {
                SelectedOffer = null;
                CheckButtonsEnabled();
                _pageContentProvider.UpdateData(new List<VOTradeOffer<ICard>>());
                SwipeListConfig.UpdateDataProvider(_pageContentProvider);
                NoOffersLabel.SetActive(true);
                return;
            }

            // Only the card ids go to the trade manager.
            foreach (var cardPart in requestList)
            {
                requestIds.Add(cardPart.Id);
            }

            foreach (var cardPart in offerList)
            {
                offerIds.Add(cardPart.Id);
            }

		    // Friends methods pass (false, true) for the two flags; Offer, Request and any other
		    // value pass (true, false).
		    switch (currentFilterMethod)
		    {
		        case OfferFilterMethodComponent.FilterMethods.Offer:
					(_trade as CardPartTradeManager).RefreshOffers(requestIds,offerIds,true,false);
		            break;
		        case OfferFilterMethodComponent.FilterMethods.Request:
					(_trade as CardPartTradeManager).RefreshOffers(requestIds,offerIds,true,false);
                    break;
		        case OfferFilterMethodComponent.FilterMethods.FriendsOffer:
					(_trade as CardPartTradeManager).RefreshOffers(requestIds, offerIds, false, true);
		            break;
		        case OfferFilterMethodComponent.FilterMethods.FriendsRequest:
					(_trade as CardPartTradeManager).RefreshOffers(requestIds, offerIds, false, true);
		            break;
                default:
					(_trade as CardPartTradeManager).RefreshOffers(requestIds, offerIds, true, false);
		            break;
		    }
        }

		public void SetCardTypeFilter(CardConfigurationComponent filterComponent)
		{
			// An empty type list, or one holding only Part, sets the type filter to null.
			if (filterComponent.CardTypes.Length == 0 || (filterComponent.CardTypes.Length == 1 && filterComponent.CardTypes[0] == CardType.Part))
			{
			    typeFilter = null;
			}
			else
			{
			    typeFilter = new List<CardType>(filterComponent.CardTypes);
			}

			// The filter component's GameObject must carry an IconProvider, whose sprite becomes
			// the filter icon.
			FilterSpriteImage.sprite = filterComponent.gameObject.GetComponent<IconProvider>().Icon.sprite;

			// Like SetMethodsFilter, this does not refresh; the new filter applies on the next
			// UpdateOffers.
			TypeFilterList.SetActive(false);
		}

		private void CheckButtonsEnabled()
		{
			// Example: a selected offer whose Request has 0 items leaves the button disabled.
			AcceptOfferButton.interactable = SelectedOffer != null && SelectedOffer.Request.Count > 0;
		}

		private void OnOfferPageChanged(object sender, System.EventArgs e)
		{
			// Paging does not change SelectedOffer; when the new page has items, only the accept
			// button state is re-checked.
			IEnumerable<VOTradeOffer<ICard>> subset = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex);

			if (subset.Any())
			{
				VOTradeOffer<ICard> first = subset.First();
				CheckButtonsEnabled();
			}
		}

		private void OnTradeOffersChanged(TradeOffersChangedMessage message)
		{
			// A null or empty Offers list is shown as an empty page with the no-offers label.
			if (_trade.Offers == null || !_trade.Offers.Any())
			{
				NoOffersLabel.SetActive(true);
				_pageContentProvider.UpdateData(new List<VOTradeOffer<ICard>>());
			}
			else
			{
				NoOffersLabel.SetActive(false);
				_pageContentProvider.UpdateData(_trade.Offers);
			}
			// The provider is pushed into the config in both branches so the view redraws.
			SwipeListConfig.UpdateDataProvider(_pageContentProvider);
		}

		private void OnInsertPriceReceived(InsertPriceReceivedMessage message)
		{
			Identifier = message.Identifier;
			InsertPrice = message.Price;
			// A price change can change the button state, so it is re-checked here.
			CheckButtonsEnabled();
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
