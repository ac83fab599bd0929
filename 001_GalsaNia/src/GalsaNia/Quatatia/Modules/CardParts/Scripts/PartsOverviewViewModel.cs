/*
 * Runs a paged card-parts screen. It pulls cards from the card-part manager filtered by rarity and
 * type, sorts them by how complete they are, and feeds them to a SwipeListContentProvider. It
 * keeps one selected card, whose part count decides which of the Redeem, Complete and Trash
 * buttons can be pressed. Filter handlers and bus messages (completion, redemption, trashing,
 * failed purchase, accepted trade) either rebuild the list through ShowCards or ask the manager to
 * reload parts, then recheck the buttons. When a page is shown, selection of its first card is
 * deferred to the end of the frame by a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts.Messages;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.CardParts.Scripts
{
    public class PartsOverviewViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Null after a filter returns no cards; otherwise the card last picked by a tap, by
        /// ShowCards' search, or by page selection.
        /// </summary>
        public ICard SelectedCard => this.selectedCard;

        public Button CompleteButton;
        public Sprite DefaultFilterSprite;
        public ParticleSystem Effect;

        public Image FilterSpriteImage;
        public GameObject PartsOverviewContainer;
        public Button RedeemButton;

        public SwipeListConfig SwipeListConfig;

        public Button TrashCardButton;

        public GameObject TypeFilter;

        public Text WindowTitle;
        /// <summary>
        /// Slot whose selection marker is shown, kept so OnPageChanged can switch that marker off
        /// before the next page is handled.
        /// </summary>
        private CardPartDetailViewModel CardPartVM;
        /// <summary>
        /// Rarity passed to the manager's FilterCards; ShowAllCardParts sets it to CardRarity.None.
        /// </summary>
        private CardRarity _currentFilter;

        /// <summary>
        /// Target of the current search in ShowCards, read by FindCardPart while JumpToItem walks
        /// the items.
        /// </summary>
        private ICard _findCard;

        private ILocalization _loca;

        private SwipeListContentProvider<CardPartDetailViewModel, ICard> _pageContentProvider;

        private ICardPartManager _partManager;

        /// <summary>
        /// Slots faded by SetCanvasGroups; emptied on every page change.
        /// </summary>
        private List<CardPartDetailViewModel> _transparentViewModels;
        private ICard selectedCard;

        /// <summary>
        /// Null means no restriction by card type.
        /// </summary>
        private List<CardType> typeFilter;

        /// <summary>
        /// The tapped object must carry a Binder whose view model is a CardPartDetailViewModel.
        /// Only the selection and buttons change here; the slot markers are left as they are.
        /// </summary>
        public void CardPartSelected(GameObject go)
        {
            var vm = go.GetComponent<Binder>()
                .GetViewModel() as CardPartDetailViewModel;

            this.selectedCard = vm.Card;

            this.CheckButtonsEnabled();
        }

        /// <summary>
        /// Disabled at once so a repeated tap cannot send a second request; OnCardCompleted
        /// rechecks the buttons when the payment succeeds.
        /// </summary>
        public void CompleteCard()
        {
            this.CompleteButton.interactable = false;
            this._partManager.CompleteCard(this.selectedCard);
        }

        /// <summary>
        /// Toggle events fire both when switching on and off; acting only on the one turned on
        /// keeps the toggle being switched off from overwriting the filter.
        /// </summary>
        public void FilterByCardRarityComponent(CardRarityFilterComponent rarity)
        {
            if (rarity.gameObject.GetComponent<Toggle>().isOn)
            {
                this._currentFilter = rarity.CardRarity;
                this.ShowCards(null);
            }
        }

        /// <summary>
        /// Predicate for JumpToItem, matching by Id rather than by reference.
        /// </summary>
        public bool FindCardPart(ICard vm)
        {
            return vm.Id == this._findCard.Id;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnCardBoughtAnimationDone()
        {
            this.Effect.Play();
        }

        /// <summary>
        /// As with CompleteCard, the button stays off until OnCardRedeemed rechecks it.
        /// </summary>
        public void RedeemCard()
        {
            this.RedeemButton.interactable = false;
            this._partManager.RedeemCard(this.selectedCard.Id);
        }

        /// <summary>
        /// Alpha 0.3 when transparent, full 1.0 otherwise.
        /// </summary>
        public void SetCanvasGroups(bool transparent)
        {
            foreach (var viewModel in this._transparentViewModels)
            {
                viewModel.CanvasGroup.alpha = transparent ? 0.3f : 1.0f;
            }
        }

        /// <summary>
        /// Example: CardTypes {} or {Unknown} clears the type filter so all types show; {A, B} is
        /// copied into a new list. The list is rebuilt, the icon of the chosen filter is copied to
        /// the filter button, and the filter panel closes.
        /// </summary>
        public void SetCardTypeFilter(CardConfigurationComponent filterComponent)
        {
            // 0 is type treasure
            if (filterComponent.CardTypes.Length == 0
                || (filterComponent.CardTypes.Length == 1 && filterComponent.CardTypes[0] == CardType.Unknown))
            {
                this.typeFilter = null;
            }
            else
            {
                this.typeFilter = new List<CardType>(filterComponent.CardTypes);
            }
            this.ShowCards(null);

            this.FilterSpriteImage.sprite = filterComponent.gameObject.GetComponent<IconProvider>().Icon.sprite;

            this.TypeFilter.SetActive(false);
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Turning this toggle on clears the rarity filter and rebuilds the list.
        /// </summary>
        public void ShowAllCardParts(Toggle toggle)
        {
            if (toggle.isOn)
            {
                this._currentFilter = CardRarity.None;
                this.ShowCards(null);
            }
        }

        public void ToggleTypeFilter()
        {
            this.TypeFilter.SetActive(!this.TypeFilter.activeInHierarchy);
        }

        /// <summary>
        /// Asks for confirmation; the popup's only button calls onTrashCard. The text names the
        /// card through the localization key of its name plus "_name", so a card must be selected.
        /// </summary>
        public void TrashCard()
        {
            this._bus.Publish(new ShowPopupMessage(this,
                new NotificationConfig(typeof(StandardNotification),
                    new[]
                    {
                        new NotificationButton(
                            "   " + Loca.Get("alert_button_yes") + "   ",
                            onTrashCard,
                            true
                        )
                    },
                    new StandardNotificationData
                    {
                        Title = Loca.Get("delete_card_title"),
                        Content = Loca.Get("delete_card_text", "card",
                            Loca.Get(this.selectedCard.name + "_name")),
                        Icon = "icon_friend_remove"
                    })));
        }

        /// <summary>
        /// Each subscription is registered for cleanup together with this view model. The content
        /// provider is then built and the first list is shown with the default filter icon.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            this._transparentViewModels = new List<CardPartDetailViewModel>();

            this.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentSuccessMessage<CompleteCardPartsResponse>>(
                this.OnCardCompleted));

            this.AddSubscribtionForCleanup(this._bus.Subscribe<CardRedeemedMessage>(this.OnCardRedeemed));

            this.AddSubscribtionForCleanup(this._bus.Subscribe<CardTrashedMessage>(this.OnCardTrashed));

            this.AddSubscribtionForCleanup(this._bus.Subscribe<CardPartPurchaseFailedMessage>(this.OnPurchaseFailed));

            // Trade-Messages
            this.AddSubscribtionForCleanup(this._bus.Subscribe<TradeOfferAcceptedMessage>(this.OnOfferAccepted));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<PaymentSuccessMessage<AcceptTradeOfferResponse>>(
                this.OnTradeSuccess));

            this.AddSubscribtionForCleanup(this._bus.Subscribe<ToggleWaitingForResponseMessage>(
                this.OnToggleWaitingForResponse));

            // Building the provider only once keeps a repeated Init from attaching OnPageChanged a
            // second time.
            if (this._pageContentProvider == null)
            {
                this._pageContentProvider =
                    new SwipeListContentProvider<CardPartDetailViewModel, ICard>(this.SwipeListConfig)
                    {
                        UpdateDelegate = this.UpdateCard,
                        ResetDelegate = this.ResetCard
                    };
                this._pageContentProvider.OnSubsetChanged += this.OnPageChanged;
            }

            this.FilterSpriteImage.sprite = this.DefaultFilterSprite;
            this.ShowCards(null);
        }

        protected override void registerServices()
        {
            base.registerServices();
            this._partManager = this._serviceLocator.GetService<ICardPartManager>();
            this._loca = this._serviceLocator.GetService<ILocalization>();
        }

        /// <summary>
        /// Example with parts = 10 and min_parts = 6: Count 10 enables Redeem and Trash; Count 7
        /// enables Complete and Trash; Count 4 enables only Trash; Count 0 enables nothing. With no
        /// selected card or no CardPartInfo, all three are disabled. Complete needs min_parts to be
        /// set.
        /// </summary>
        private void CheckButtonsEnabled()
        {
            var info = this.selectedCard?.GetCardInfo<CardPartInfo>();

            if (info != null && this.selectedCard.Count >= info.parts)
            {
                this.RedeemButton.interactable = true;
            }
            else
            {
                this.RedeemButton.interactable = false;
            }

            if (info != null && this.selectedCard.Count < info.parts)
            {
                var minPartsCount = info.min_parts;
                if (minPartsCount != null && this.selectedCard.Count >= minPartsCount.Value)
                {
                    this.CompleteButton.interactable = true;
                }
                else
                {
                    this.CompleteButton.interactable = false;
                }
            }
            else
            {
                this.CompleteButton.interactable = false;
            }

            if (info != null && this.selectedCard.Count > 0)
            {
                this.TrashCardButton.interactable = true;
            }
            else
            {
                this.TrashCardButton.interactable = false;
            }
        }

        private void FilterCards(ICard findCard, int page = -1)
        {
            this.ShowCards(findCard, page);
        }

        private void HideWaitingForResponseGOs()
        {
        }

        /// <summary>
        /// Rebuilds the list and jumps back to the completed card so it stays selected.
        /// </summary>
        private void OnCardCompleted(PaymentSuccessMessage<CompleteCardPartsResponse> response)
        {
            this.FilterCards(this.selectedCard, -1);
            this.CheckButtonsEnabled();
        }

        /// <summary>
        /// Keeps the current page, plays the redeem effect starting from the Complete button's
        /// position, then rechecks the buttons.
        /// </summary>
        private void OnCardRedeemed(CardRedeemedMessage message)
        {
            this.FilterCards(null, this._pageContentProvider.CurrentPageIndex);

            this.PlayCardAnimation(message.Card);

            this.CheckButtonsEnabled();
        }

        private void OnCardTrashed(CardTrashedMessage msg)
        {
            this.FilterCards(null, this._pageContentProvider.CurrentPageIndex);
            this.CheckButtonsEnabled();
        }

        /// <summary>
        /// A trade can change part counts, so the manager reloads them.
        /// </summary>
        private void OnOfferAccepted(TradeOfferAcceptedMessage m)
        {
            this._partManager.RetrieveCardParts();
        }

        /// <summary>
        /// Hides the previous marker and empties the faded list. The method stops without selecting
        /// if the page is empty, holds a placeholder (null) slot, or already contains the selected
        /// card. Otherwise the page's first card is selected at the end of the frame.
        /// </summary>
        private void OnPageChanged(object sender, EventArgs e)
        {
            var data = this._pageContentProvider.GetSubset(this._pageContentProvider.CurrentPageIndex);

            if (this.CardPartVM != null)
            {
                this.CardPartVM.SelectedState.gameObject.SetActive(false);
            }

            this._transparentViewModels?.Clear();

            if (data.Count() <= 0)
            {
                return;
            }

            foreach (var card in data)
            {
                if (card == null
                    || this.selectedCard != null && card.Id == this.selectedCard.Id)
                {
                    return;
                }
            }

            this.StartCoroutine(this.WaitAndSelectCard(data.First()));
        }

        /// <summary>
        /// Rechecks the buttons and reloads parts after a failed purchase.
        /// </summary>
        private void OnPurchaseFailed(CardPartPurchaseFailedMessage m)
        {
            this.HideWaitingForResponseGOs();
            this.CheckButtonsEnabled();
            this._partManager.RetrieveCardParts();
        }

        /// <summary>
        /// Rechecks the buttons, then shows or hides the waiting elements depending on
        /// msg.ShowElements.
        /// </summary>
        private void OnToggleWaitingForResponse(ToggleWaitingForResponseMessage msg)
        {
            this.CheckButtonsEnabled();
            if (msg.ShowElements)
            {
                this.ShowWaitingForResponseGOs(msg);
            }
            else
            {
                this.HideWaitingForResponseGOs();
            }
        }

        private void OnTradeSuccess(PaymentSuccessMessage<AcceptTradeOfferResponse> m)
        {
            this._partManager.RetrieveCardParts();
        }

        /// <summary>
        /// Button callback of the confirmation popup; the list refresh comes later from
        /// CardTrashedMessage.
        /// </summary>
        private void onTrashCard(INotification notification)
        {
            var cardmanager = this._serviceLocator.GetService<ICardManager>();
            cardmanager.TrashCard(this.selectedCard);
        }

        private void PlayCardAnimation(ICard card)
        {
            this._bus.Publish(new ShowCardPartRedeemEffectMessage(this,
                this.CompleteButton.transform.position,
                card));
        }

        /// <summary>
        /// Clears the slot's card when the provider releases it.
        /// </summary>
        private void ResetCard(CardPartDetailViewModel vm, int index)
        {
            vm.Card = null;
        }

        /// <summary>
        /// Only the slot holding a card with the same Id gets a marker and becomes CardPartVM. If
        /// no slot on the current page matches, every marker goes off while selectedCard keeps its
        /// old value.
        /// </summary>
        private void SelectCard(ICard data)
        {
            var vms = this._pageContentProvider.GetComponentsForCurrentPage();
            foreach (var vm in vms)
            {
                if (vm.Card != null && vm.Card.Id == data.Id)
                {
                    vm.SelectedState.gameObject.SetActive(true);
                    this.selectedCard = data;
                    this.CardPartVM = vm;
                }
                else
                {
                    vm.SelectedState.gameObject.SetActive(false);
                }
            }

            this.CheckButtonsEnabled();
        }

        /// <summary>
        /// Rebuilds the provider's data from the current filters. If page is 0 or more, it jumps to
        /// that page. If card is given and its Count is not zero, it jumps to that card and selects
        /// it when it is found.
        /// </summary>
        private void ShowCards(ICard card, int page = -1)
        {
            this.PartsOverviewContainer.SetActive(true);

            var filteredCards = new List<ICard>(
                ServiceLocator.Instance.GetService<ICardPartManager>().FilterCards(this._currentFilter, this.typeFilter,
                    true)
            );

            filteredCards.Sort(this.SortByCount);
            // An empty result is padded with six null placeholders so the list still shows empty
            // slots; the selection is cleared because no card remains.
            if (filteredCards.Count == 0)
            {
                filteredCards.Add(null);
                filteredCards.Add(null);
                filteredCards.Add(null);
                filteredCards.Add(null);
                filteredCards.Add(null);
                filteredCards.Add(null);
                this.selectedCard = null;
                this.CheckButtonsEnabled();
            }

            this._pageContentProvider.UpdateData(filteredCards);

            this.SwipeListConfig.UpdateDataProvider(this._pageContentProvider);
            if (page >= 0)
            {
                this._pageContentProvider.JumpToPage(page);
            }
            
            if (card != null && card.Count != 0)
            {
                this._findCard = card;

                if (this._pageContentProvider.JumpToItem(this.FindCardPart) != null)
                {
                    this.SelectCard(card);
                }
            }

            if (filteredCards.Count == 0)
            {
                this.selectedCard = null;
                this.CheckButtonsEnabled();
            }

            // The title is set on every rebuild from the localized headline.
            this.WindowTitle.text = this._loca.GetString("trade_parts_overview_headline");
        }

        private void ShowWaitingForResponseGOs(ToggleWaitingForResponseMessage msg)
        {
        }

        /// <summary>
        /// Sorts by descending fraction Count / parts. Example: 3 of 4 (0.75) comes before 5 of 10
        /// (0.5). Placeholders are added only after sorting, so they never reach this comparer.
        /// </summary>
        private int SortByCount(ICard a, ICard b)
        {
            var partInfoA = a.GetCardInfo<CardPartInfo>();
            var partInfoB = b.GetCardInfo<CardPartInfo>();

            float percentageA = a.Count / (float) partInfoA.parts;
            var percentageB = b.Count / (float) partInfoB.parts;

            return percentageB.CompareTo(percentageA);
        }

        /// <summary>
        /// Binds the provider's item to the slot that shows it.
        /// </summary>
        private void UpdateCard(CardPartDetailViewModel vm, ICard data, int index)
        {
            vm.Card = data;
        }

        /// <summary>
        /// Waits for the end of the frame before selecting, so SelectCard reads the page's slots
        /// after this frame's updates.
        /// </summary>
        private IEnumerator WaitAndSelectCard(ICard data)
        {
            yield return new WaitForEndOfFrame();
            this.SelectCard(data);
        }
    }

    /// <summary>
    /// Standard notification data that also carries a card.
    /// </summary>
    public class RedeemCardNotificationData : StandardNotificationData
    {
        public ICard PartCard { get; set; }
    }
}
