/*
 * Drives the card shop window. It loads shop cards and the user's owned cards from the card
 * manager, narrows them with the current card filter, and hands the result to a swipe-list content
 * provider that pages ShopCardViewModel items. Tab toggles, library mode and the search field all
 * end in ShowFilteredCards, which runs at most one filtering coroutine at a time. Selecting a
 * card, whether by toggle, page change or preselection from the window action, sets the shared
 * selection view model, and UpdateButtonsEnabled derives the buy, sell, place and unlock buttons
 * from it. Buy and unlock requests go through the payment manager, and bus messages for payment
 * results and card changes clear the pending-buy state and refresh counts and buttons.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Cards.ViewModels;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow : BaseWindow<ShopWindowAction>, IFilteredCardList {
    /// <summary>
    /// Shop catalogue ordered by minimum level; ShowSearchResults temporarily replaces it with a
    /// narrowed query and then reloads it through RefreshCards.
    /// </summary>
    private IEnumerable<ICard> _cards;
    /// <summary>
    /// Owned cards with a non-zero count, newest action first; this is the source list while
    /// _libraryActive is true.
    /// </summary>
    private IEnumerable<ICard> _userCards;
    private ICardManager _cardManager;
    private IPaymentManager _paymentManager;
    private ICardFilter _currentFilter;
    /// <summary>
    /// Shared selection view model on CardSelection; every button decision and the
    /// buy/sell/place/unlock handlers read the selected card from here.
    /// </summary>
    private CardViewModel _selectedCard;
    /// <summary>
    /// View models rendered at reduced alpha because they are off the current page; SetCanvasGroups
    /// toggles their alpha, and PageChanged empties the list.
    /// </summary>
    private List<ShopCardViewModel> _transparentViewModels;
    public GameObject MainCategories;
    public GameObject SubCategories;
    public CardConfigurationComponent StartTab;
    public GameObject CardSelection;
    public SwipeListConfig SwipeListConfig;
    public InputField SearchField;
    public InputField SearchFieldMoved;
    public GameObject SearchContainer;
    public GameObject SearchContainerMoved;
    public Button ButtonSell;
    public Button ButtonPlace;
    public Button ButtonUnlock;
    public Button ButtonBuy;
    public Toggle ButtonStorage;
    public Button ButtonFilter;
    public RectTransform WaitingForResponse;
    public ToggleGroupExpanded CardToggleGroup;
    public CardFilterList LibraryFilters;
    public ParticleSystem ParticleSystem;
    private SwipeListContentProvider<ShopCardViewModel, ShopCard> _pageContentProvider;
    /// <summary>
    /// Chooses the filtering source: false uses _cards (shop), true uses _userCards (library).
    /// </summary>
    private bool _libraryActive;
    private CardPaymentService _cardPaymentService;
    private List<ShopCard> _shopCards;
    private IInputManager _inputManager;
    private IFactoryManager _factoryManager;
    private IUserLevelProvider _levelProvider;
    private IBalanceProvider _balanceProvider;
    private ILocalization _loca;
    private ISettingsManager _settings;
    private ITutorialManager _tutorial;
    private ISoundManager _soundManager;
    /// <summary>
    /// The payment subscriptions are held separately from the cleanup-managed ones so they survive
    /// re-initialisation; they are created once in Init and disposed in OnDestroy.
    /// </summary>
    private MessageSubscriptionToken _successToken;
    private MessageSubscriptionToken _failToken;
    public Animator _buttonAnimator;
    public GameObject TempDecoTab;
    public Image TempDecoIcon;
    public Animator InfoCardAnimator;
    /// <summary>
    /// Maps each sub-category tab's filter to its GameObject; Preselect looks up tabs here and the
    /// new-card indicators are switched on and off through it.
    /// </summary>
    private Dictionary<CardFilter, GameObject> _subCategoryFilterComponents;
    /// <summary>
    /// While true, a buy request is pending: the WaitingForResponse overlay is shown and
    /// UpdateButtonsEnabled leaves the Buy button untouched until a payment result arrives.
    /// </summary>
    private bool _tmpDisableBuy;
    private bool TmpDisableBuy {
        get {
            return _tmpDisableBuy;
        }
        set {
            _tmpDisableBuy = value;
            // SetActive is called only on a real change, so repeated assignments of the same value
            // do not touch the overlay.
            if(WaitingForResponse != null && WaitingForResponse.gameObject.activeSelf != _tmpDisableBuy) {
                WaitingForResponse.gameObject.SetActive(_tmpDisableBuy);
            }
        }
    }
    /// <summary>
    /// Handle of the active filtering coroutine; non-null blocks new unforced filter runs until the
    /// coroutine clears it at its end.
    /// </summary>
    private Coroutine _runningFilterRoutine;
    public override void OnAwake() {
        base.OnAwake();
        _libraryActive = false;
        _transparentViewModels = new List<ShopCardViewModel>();
        _selectedCard = this.CardSelection.GetComponent<CardViewModel>();
        // The start tab's filter is the initial filter; without a start tab it stays null until a
        // tab, the library or a window action sets one.
        _currentFilter = (StartTab != null) ? StartTab.Filter : null;
        // The content provider and its delegates are created only once, so repeated awakes do not
        // attach PageChanged and PageSelected twice.
        if(_pageContentProvider == null) {
            _pageContentProvider = new SwipeListContentProvider<ShopCardViewModel, ShopCard>(SwipeListConfig);
            _pageContentProvider.UpdateDelegate = new SwipeListContentProvider<ShopCardViewModel, ShopCard>.UpdateViewModel(UpdateCard);
            _pageContentProvider.ResetDelegate = new SwipeListContentProvider<ShopCardViewModel, ShopCard>.ResetViewModel(ResetCard);
            _pageContentProvider.OnSubsetChanged += PageChanged;
            _pageContentProvider.OnPageSelected += PageSelected;
        }
        CardToggleGroup.OnToggleValueChanged += OnCardSelectionChanged;
    }
    protected override void Init() {
        base.Init();
        // The null checks keep these two subscriptions from being duplicated when Init runs again
        // on the same instance.
        if(_successToken == null) {
            _successToken = _bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnPaymentSuccess);
        }
        if(_failToken == null) {
            _failToken = _bus.Subscribe<PaymentFailMessage<BuyCardResponse>>(OnPaymentFailed);
        }
        AddSubscribtionForCleanup(_bus.Subscribe<UserCardChangedMessage>(OnCardChanged));
        _subCategoryFilterComponents = new Dictionary<CardFilter, GameObject>();
        // Inactive tabs are included (true) so that every sub-category is indexed, even those
        // under collapsed main tabs. Dictionary.Add throws if two tabs share an equal filter key.
        foreach (CardConfigurationComponent tab in SubCategories.GetComponentsInChildren<CardConfigurationComponent>(true)) {
            if(tab.Filter != null) {
                _subCategoryFilterComponents.Add((tab.Filter as CardFilter), tab.gameObject);
            }
            else {
                GalsaNia.Core.Utils.Logger.Log("It seems like a CardConfigurationComponent has no proper Filter set:" + tab.gameObject.name, LogLevel.Warn);
            }
        }
        // The card lists must be loaded before the new-card indicators and before WindowActionInit
        // filters anything.
        RefreshCards();
        RefreshUserCards();
        SetNewCardIndicators();
        // The seasonal decoration tab is shown only when the season event manager has a currency
        // sprite and its decoration check passes; that sprite is then converted to become the tab
        // icon.
        if(ServiceLocator.Instance.GetService<SeasonEventManager>().CurrencySprite != null && ServiceLocator.Instance.GetService<SeasonEventManager>().CheckEventDecoration()) {
            TempDecoTab.gameObject.SetActive(true);
            TempDecoIcon.sprite = ImageLoader.TextureToSprite(ServiceLocator.Instance.GetService<SeasonEventManager>().CurrencySprite);
        }
        else {
            TempDecoTab.gameObject.SetActive(false);
        }
    }
    protected override void WindowActionInit() {
        base.WindowActionInit();
        // Three opening modes are handled in priority order: a window action with a filter
        // preselects that category (and optionally a card), a window action asking for the library
        // opens owned cards, and otherwise the start tab is preselected.
        if(_windowAction != null && _windowAction.Filter != null) {
            _libraryActive = false;
            Preselect(_windowAction.Filter, _windowAction.CardId);
        }
        else if(_windowAction != null && _windowAction.IsOpenLibrary) {
            ShowUserLibraryCards();
            // Setting the storage toggle afterwards syncs the tab visuals; its change handler may
            // run ShowUserLibraryCards again.
            ButtonStorage.isOn = true;
        }
        else {
            _libraryActive = false;
            if(StartTab) {
                Preselect(StartTab.Filter as CardFilter);
            }
        }
    }
    protected override void DeInit() {
        base.DeInit();
        // On close, the library filter list is collapsed, the button animator's rotation and pivot
        // are reset, and every new-card indicator text on sub tabs and their main tabs is hidden,
        // so the next open starts from a neutral state.
        LibraryFilters.GetComponent<CardFilterList>().IsOpen = false;
        _buttonAnimator.transform.rotation = Quaternion.identity;
        (_buttonAnimator.transform as RectTransform).pivot = new Vector2(0.5f, 0.5f);
        foreach (var filter in _subCategoryFilterComponents.Keys) {
            if(_subCategoryFilterComponents.TryGetValue(filter, out GameObject subComponent)) {
                subComponent.GetComponentInChildren<Text>(true).gameObject.SetActive(false);
                subComponent.transform.parent.GetComponent<CategoryProvider>().MainTab.gameObject.GetComponentInChildren<Text>(true).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Disposes only the two payment tokens created in Init; subscriptions registered through
    /// AddSubscribtionForCleanup are left to the base class.
    /// </summary>
    private void OnDestroy() {
        if(_successToken != null) {
            _successToken.Dispose();
        }
        if(_failToken != null) {
            _failToken.Dispose();
        }
        _successToken = null;
        _failToken = null;
    }
    protected override void LateInit() {
        base.LateInit();
    }
    /// <summary>
    /// Resolves every service this window calls; all of them must be available before Init, which
    /// uses _cardManager right away.
    /// </summary>
    protected override void registerServices() {
        base.registerServices();
        _cardManager = _serviceLocator.GetService<ICardManager>();
        _paymentManager = _serviceLocator.GetService<IPaymentManager>();
        _cardPaymentService = _serviceLocator.GetService<CardPaymentService>();
        _soundManager = _serviceLocator.GetService<ISoundManager>();
        _inputManager = _serviceLocator.GetService<IInputManager>();
        _factoryManager = _serviceLocator.GetService<IFactoryManager>();
        _levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
        _balanceProvider = _serviceLocator.GetService<IBalanceProvider>();
        _loca = _serviceLocator.GetService<ILocalization>();
        _settings = _serviceLocator.GetService<ISettingsManager>();
        _tutorial = _serviceLocator.GetService<ITutorialManager>();
    }
    /// <summary>
    /// Makes cardFilter current, finds the first sub-category tab whose filter Matches it, and
    /// switches on both that tab and its parent main tab. Clearing AutoSelection first keeps the
    /// expanded toggle group from choosing its own default tab. Filtering then runs, and a cardId
    /// above zero starts a delayed jump to that card.
    /// </summary>
    private void Preselect(CardFilter cardFilter, int cardId = 0, bool forceFilter = false) {
        _currentFilter = cardFilter;
        var subCategoryConfigurationComponents = SubCategories.GetComponentsInChildren<CardConfigurationComponent>(true);
        CardConfigurationComponent preselect = null;
        foreach (var componentType in _subCategoryFilterComponents) {
            if(componentType.Key.Matches(cardFilter)) {
                preselect = componentType.Value.GetComponent<CardConfigurationComponent>();
                break;
            }
        }
        if(preselect != null) {
            StartTab = preselect;
            CategoryProvider parentCategory = preselect.gameObject.transform.parent.gameObject.GetComponent<CategoryProvider>();
            if(parentCategory != null) {
                parentCategory.MainTab.transform.parent.GetComponent<ToggleGroupExpanded>().AutoSelection = null;
                parentCategory.MainTab.isOn = true;
            }
            Toggle toggle = preselect.gameObject.GetComponent<Toggle>();
            if(toggle != null) {
                toggle.isOn = true;
            }
            // This call sets StartTab and may start filtering itself; the following
            // ShowFilteredCards then does nothing unless forced, because a filter routine is
            // already running.
            OnFilterCardsByConfigurationComponent(preselect);
        }
        ShowFilteredCards(forced: forceFilter);
        if(cardId > 0) {
            StartCoroutine(PreSelectedCard(cardId));
        }
    }
    /// <summary>
    /// Predicate for JumpToItem: it matches against the window action's CardId, not the cardId
    /// argument passed to PreSelectedCard.
    /// </summary>
    public bool FindData(ShopCard data) {
        return data.Card.Id == _windowAction.CardId;
    }
    /// <summary>
    /// Waits one frame so the content provider has pages for the newly filtered data before it
    /// jumps to the item. The card is highlighted later by SelectCardAssync.
    /// </summary>
    private IEnumerator PreSelectedCard(int cardId) {
        yield return new WaitForEndOfFrame();
        var data = _pageContentProvider.JumpToItem(FindData);
        if(data != null) {
            _selectedCard.Card = data.Card;
            UpdateButtonsEnabled();
            StartCoroutine(SelectCardAssync());
        }
    }
    /// <summary>
    /// Waits three frames so the page jump has finished and the current page's view models are
    /// bound; then it marks the view model that holds the selected card.
    /// </summary>
    private IEnumerator SelectCardAssync() {
        for (int i = 0; i < 3; i++) {
            yield return new WaitForEndOfFrame();
        }
        var vms = _pageContentProvider.GetComponentsForCurrentPage();
        if(vms != null) {
            foreach (ShopCardViewModel vm in vms) {
                if(vm.ShopCard != null && vm.ShopCard.Card == _selectedCard.Card) {
                    vm.Selected = true;
                }
            }
        }
    }
    /// <summary>
    /// Selects the first card of a newly shown page one frame later. For animals the Buy button
    /// plays the card name as its sound; for other cards the sound is cleared.
    /// </summary>
    private IEnumerator SelectCard(ShopCard data) {
        yield return new WaitForEndOfFrame();
        _selectedCard.Card = data.Card;
        ButtonBuy.GetComponent<PlayUISound>().Sound = _selectedCard.Card.type == CardType.Animal ? _selectedCard.Card.name : string.Empty;
        UpdateButtonsEnabled();
        var vms = _pageContentProvider.GetComponentsForCurrentPage();
        if(vms != null) {
            foreach (ShopCardViewModel vm in vms) {
                if(vm.ShopCard != null && vm.ShopCard.Card == _selectedCard.Card) {
                    vm.Selected = true;
                }
            }
        }
        // The trigger animates the selection info panel every time; OnCardSelected instead
        // animates only on a real change of card.
        _buttonAnimator.SetTrigger("animate");
    }
    /// <summary>
    /// Switches to library mode with a filter of CardType.Unknown and passes shopCardsOnly false so
    /// owned cards not sold in the shop are kept.
    /// </summary>
    public void ShowUserLibraryCards() {
        _libraryActive = true;
        _currentFilter = new CardFilter(CardType.Unknown);
        ShowFilteredCards(shopCardsOnly: false);
        LibraryFilters.ActivateFilterButton(_currentFilter);
        _bus.Publish(new RefreshAdvisorMessage(this));
    }
    /// <summary>
    /// Filters the current catalogue by a case-insensitive substring of the translated name, drops
    /// parts, and keeps cards that are in the shop or owned. The query reads the field belonging to
    /// the visible search container.
    /// </summary>
    public void ShowSearchResults() {
        string searchString = (_libraryActive) ? SearchFieldMoved.text : SearchField.text;
        var filterSave = _currentFilter;
        var libActive = _libraryActive;
        // Library mode is switched off and the filter replaced only while the coroutine's
        // synchronous part runs; it builds _shopCards from the narrowed _cards before its first
        // yield, so the restore and RefreshCards below do not change what is shown.
        _libraryActive = false;
        _currentFilter = new CardFilter(CardType.Unknown);
        _cards = _cards
            .Where(card => card.Translation.ToLower().Contains(searchString.ToLower()))
            .Where(card => card.type != CardType.Part)
            .Where(card => card.in_shop || card.Count > 0);
        ShowFilteredCards();
        _currentFilter = filterSave;
        _libraryActive = libActive;
        RefreshCards();
        SearchField.text = string.Empty;
        SearchFieldMoved.text = string.Empty;
    }
    public void OnBuyClicked() {
        if(_selectedCard.Card != null && !_selectedCard.Locked) {
            // A max_stock_amount of 0 means no cap. Example: cap 100, owned 95, stack 10 gives 105
            // > 100, so the limit popup appears and nothing is bought.
            if(_selectedCard.Card.max_stock_amount > 0 && _selectedCard.Card.Count + _selectedCard.Card.stack_size > _selectedCard.Card.max_stock_amount) {
                var cfg = new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") }, new StandardNotificationData() {
                    Title = Loca.Get("popup_maximum_stock_reached_title"),
                    Content = Loca.Get("popup_maximum_stock_reached_text", "maxAmount", _selectedCard.Card.max_stock_amount + string.Empty, "name", _selectedCard.Card.Translation)
                });
                _bus.Publish(new ShowPopupMessage(this, cfg));
            }
            else {
                // Premium cards and plants open an amount popup when the balance covers one stack;
                // otherwise, and for all other cards, a single stack is requested directly below.
                if(_selectedCard.Card.Price.Currency == Currency.Premium || _selectedCard.Card.type == CardType.Plant) {
                    if(_balanceProvider.Balance.IsSufficient(_selectedCard.Card.Price)) {
                        var cfg = new NotificationConfig(typeof(BuyCardNotification), new[] { new NotificationButton(Loca.Get("alert_button_buy"), OnAmountSelected, true, null, string.Empty) }, new BuyCardNotificationData() {
                            Title = Loca.Get("popup_buy_card_title", "item", _selectedCard.Card.Translation, "stacksize", "(" + _selectedCard.Card.stack_size + ")"),
                            Content = Loca.Get("popup_buy_card_premium_text", "item", _selectedCard.Card.Translation, "stacksize", "(" + _selectedCard.Card.stack_size + ")"),
                            Card = _selectedCard.Card,
                            UserMoney = _balanceProvider.Balance
                        });
                        _bus.Publish(new ShowPopupMessage(this, cfg));
                        return;
                    }
                }
                var req = new BuyCardRequest(_selectedCard.Card, 1, _cardPaymentService);
                // The overlay and the disabled Buy button stay until OnPaymentSuccess or
                // OnPaymentFailed resets them.
                TmpDisableBuy = true;
                SetButtonEnabled(ButtonBuy, false);
                _paymentManager.ExecuteRequest(req);
                // The balance is checked after the request has been sent; when it still covers the
                // price, a "+stack name" floating text and the info-card animation are played.
                if(_balanceProvider.Balance.IsSufficient(_selectedCard.Card.Price)) {
                    _bus.Publish(new ShowEffectMessage(this, EffectType.ScrollingTextEffect) {
                        ScreenWorldPosition = ButtonBuy.transform.position,
                        TargetText = "+" + _selectedCard.Card.stack_size + " " + _selectedCard.Title.text
                    });
                    if(InfoCardAnimator != null) {
                        InfoCardAnimator.SetTrigger("animate");
                    }
                }
            }
        }
    }
    public void OnSellClicked() {
        // Opens the sell popup for the selected card; the amount comes from the popup itself when
        // OnSellCard runs.
        _bus.Publish(new ShowPopupMessage(this, typeof(SellCardNotification), new[] { new NotificationButton("   " + Loca.Get("alert_button_sell") + "   ", OnSellCard, true, null, string.Empty) }, new SellCardNotificationData() {
            Card = _selectedCard.Card
        }));
    }
    private void OnSellCard(INotification notification) {
        _soundManager.PlaySound("collect_money");
        // The notification is cast to SellCardNotification to read the card and sell amount chosen
        // in the popup.
        var sellNot = notification as SellCardNotification;
        _cardManager.SellCard(sellNot.Card, sellNot.SellAmount);
    }
    public void OnPlaceClicked() {
        // Placing is refused while server confirmations of entity moves are still open. The window
        // closes before the placement mode starts.
        if(_selectedCard.Card != null && MoveEntityInputMode.OpenServerConfirmations <= 0) {
            Close(CloseType.Unspecified);
            // Special cards run their own use action instead of starting a drag-out placement
            // mode.
            if(_selectedCard.Card.HasCardInfo<SpecialCard>()) {
                _selectedCard.Card.GetCardInfo<SpecialCard>().UseSpecialCard();
            }
            else {
                _inputManager.StartInputMode(DragOutInputMode(_selectedCard.Card));
            }
        }
    }
    public void OnUnlockClicked() {
        // The unlock price is computed by the card manager; when unlocking is not allowed, a popup
        // shows the card's minimum level instead.
        if(_selectedCard.Card != null && _selectedCard.MayUnlock) {
            var req = new UnlockCardRequest(_selectedCard.Card, _cardManager.CalcUnlockPriceForCard(_selectedCard.Card), _cardPaymentService);
            _paymentManager.ExecuteRequest(req);
        }
        else {
            _bus.Publish(new ShowPopupMessage(this, typeof(StandardNotification), new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", noti => { noti.Close(); }, true, null, "button_ok") }, new StandardNotificationData() {
                Content = Loca.Get("unlock_level_required", "level", _selectedCard.Card.Price.MinLevel + string.Empty), Title = Loca.Get("popup_expansion_title")
            }));
        }
    }
    public void OnToggleLibraryFilter() {
        CardFilterList filter = LibraryFilters.GetComponent<CardFilterList>();
        // Flips the library filter list between open and closed.
        filter.IsOpen = !filter.IsOpen;
    }
    public void OnLibraryFilterToggled(Toggle t) {
        // Only the toggle being switched on reacts, so the one switched off in the same group does
        // not filter twice.
        if(t.isOn) {
            CardConfigurationComponent ccc = t.gameObject.GetComponent<CardConfigurationComponent>();
            if(ccc != null) {
                OnFilterCardsByConfigurationComponentLibrary(ccc);
            }
        }
    }
    public void OnCardSubCategoryToggled(Toggle t) {
        if(t.isOn) {
            CardConfigurationComponent ccc = t.gameObject.GetComponent<CardConfigurationComponent>();
            OnFilterCardsByConfigurationComponent(ccc);
        }
    }
    /// <summary>
    /// In library mode the filter button is shown and the search box moves to its alternative
    /// container; the containers are swapped only if they are in the wrong state. Leaving the
    /// library closes the filter list.
    /// </summary>
    public void OnCardLibraryTabChanged(Toggle libToggle) {
        if(ButtonFilter.gameObject.activeSelf != libToggle.isOn) {
            ButtonFilter.gameObject.SetActive(libToggle.isOn);
        }
        if(SearchContainer.gameObject.activeSelf == libToggle.isOn) {
            SearchContainer.gameObject.SetActive(!libToggle.isOn);
            SearchContainerMoved.gameObject.SetActive(libToggle.isOn);
        }
        if(libToggle.isOn) {
            ShowUserLibraryCards();
        }
        else {
            LibraryFilters.GetComponent<CardFilterList>().IsOpen = false;
        }
    }
    public void OnFilterCards(ICardFilter filter) {
        if(filter != null) {
            // Filtering reruns only when the filter differs from the current one by Equals.
            if(_currentFilter == null || (_currentFilter != null && !_currentFilter.Equals(filter))) {
                _currentFilter = filter;
                ShowFilteredCards();
            }
        }
    }
    /// <summary>
    /// Records the tab as StartTab and leaves library mode. The comparison expects _currentFilter
    /// to be non-null.
    /// </summary>
    public void OnFilterCardsByConfigurationComponent(CardConfigurationComponent configCom) {
        StartTab = configCom;
        _libraryActive = false;
        if(configCom != null) {
            var newFilter = configCom.Filter;
            if(newFilter != null && !_currentFilter.Equals(newFilter)) {
                _currentFilter = newFilter;
                ShowFilteredCards();
            }
        }
    }
    /// <summary>
    /// Library variant: library mode is left as it is, and a null current filter is allowed.
    /// </summary>
    public void OnFilterCardsByConfigurationComponentLibrary(CardConfigurationComponent configCom) {
        if(configCom != null) {
            var newFilter = configCom.Filter;
            if(newFilter != null) {
                if(_currentFilter == null || (_currentFilter != null && !_currentFilter.Equals(newFilter))) {
                    _currentFilter = newFilter;
                    ShowFilteredCards();
                }
            }
        }
    }
    private void OnCardSelectionChanged(Toggle t, GameObject payload) {
        if(t.isOn) {
            OnCardSelected(payload);
        }
    }
    /// <summary>
    /// Ignored while the window is inactive. Otherwise it updates every view model and catalogue
    /// entry that carries the changed card, shows a bought message when the count grew, refreshes
    /// the selection, and rebuilds the library when a card's count drops to zero.
    /// </summary>
    private void OnCardChanged(UserCardChangedMessage message) {
        if(gameObject == null || (gameObject != null && !gameObject.activeSelf)) {
            return;
        }
        // The page index is saved before any refresh so the rebuilt library list can reopen at the
        // same page.
        var index = _pageContentProvider.CurrentPageIndex;
        List<ShopCardViewModel> components = _pageContentProvider.GetComponents();
        foreach (ShopCardViewModel vm in components) {
            if(vm != null && vm.Card != null && vm.Card.Id == message.ChangedCard.Id) {
                vm.Card = message.ChangedCard;
            }
        }
        foreach (var c in _cards) {
            if(c.Id == message.ChangedCard.Id) {
                c.Count = message.ChangedCard.Count;
                c.ManuallyUnlocked = message.ChangedCard.ManuallyUnlocked;
                break;
            }
        }
        // Example: OldCount 2 and NewCount 7 show an amount of 5 in the bought message.
        if(message.OldCount < message.NewCount) {
            PlayCardBoughtAnimation(_loca.GetString("card_bought_message", "amount", "" + (message.NewCount - message.OldCount), "card", message.ChangedCard.Translation));
        }
        // The selection is updated only when a card is selected.
        if(_selectedCard.Card != null && _selectedCard.Card.Id == message.ChangedCard.Id) {
            _selectedCard.Card = message.ChangedCard;
        }
        if(_libraryActive && message.ChangedCard.Count == 0) {
            RefreshUserCards();
            ShowFilteredCards(index, false);
        }
        RefreshCollectionProgress();
        UpdateButtonsEnabled();
    }
    /// <summary>
    /// Starts the filter coroutine only when none is running, unless forced; a forced call stops
    /// the running one first. Unforced calls made while a run is in progress are dropped.
    /// </summary>
    private void ShowFilteredCards(int presetPage = 0, bool shopCardsOnly = true, bool forced = false) {
        if(forced) {
            StopCoroutine(_runningFilterRoutine);
        }
        if(forced || _runningFilterRoutine == null) {
            _runningFilterRoutine = StartCoroutine(ShowFilteredCardsCoroutine(presetPage, shopCardsOnly));
        }
    }
    /// <summary>
    /// Builds the ShopCard list synchronously from the current filter applied to the shop or
    /// library source, keeping only in-shop cards when shopCardsOnly is set, and hands it to the
    /// content provider. After one frame it jumps to presetPage if that is above zero, then clears
    /// the routine handle.
    /// </summary>
    private IEnumerator ShowFilteredCardsCoroutine(int presetPage = 0, bool shopCardsOnly = true) {
        IEnumerable<ICard> list;
        if(!_libraryActive) {
            list = _currentFilter.Filter(_cards);
        }
        else {
            list = _currentFilter.Filter(_userCards);
        }
        _shopCards = new List<ShopCard>();
        foreach (ICard card in list) {
            if(!shopCardsOnly || (shopCardsOnly && card.in_shop)) {
                _shopCards.Add(new ShopCard(card));
            }
        }
        _pageContentProvider.UpdateData(_shopCards);
        SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        yield return new WaitForEndOfFrame();
        if(presetPage > 0) {
            _pageContentProvider.JumpToPage(presetPage);
        }
        RefreshCollectionProgress();
        _bus.Publish(new RefreshAdvisorMessage(this));
        _runningFilterRoutine = null;
    }
    /// <summary>
    /// Counts collected cards in the current list; the count stays local to this method.
    /// </summary>
    private void RefreshCollectionProgress() {
        float entries = 0f;
        foreach (ShopCard card in _shopCards) {
            if(card.IsCollected) {
                entries++;
            }
        }
    }
    /// <summary>
    /// Runs when the visible subset changes. It forgets the transparent view models and selects the
    /// first card of the new page, except when the window action asked for a specific card, so that
    /// preselection is not overwritten.
    /// </summary>
    private void PageChanged(object sender, EventArgs e) {
        ShopCard currentCard = _pageContentProvider.GetSubset(_pageContentProvider.CurrentPageIndex).FirstOrDefault();
        if(_transparentViewModels != null) {
            _transparentViewModels.Clear();
        }
        if(_windowAction != null && _windowAction.CardId != 0) {
            return;
        }
        if(currentCard != null && currentCard.Card != null) {
            StartCoroutine(SelectCard(currentCard));
        }
    }
    private void PageSelected(object sender, EventArgs e) {
        _soundManager.PlaySound("place_cards");
    }
    private void RefreshCards() {
        _cards = _cardManager.GetShopCards().OrderBy(card => card.Price.MinLevel);
    }
    private void RefreshUserCards() {
        _userCards = _cardManager.GetUserCards().Where(card => card.Count != 0).OrderByDescending(card => card.LastAction);
    }
    /// <summary>
    /// Binds a recycled view model to data and puts its toggle into the card toggle group. Items
    /// not on the current page are drawn at alpha 0.3 and recorded for SetCanvasGroups.
    /// </summary>
    private void UpdateCard(ShopCardViewModel vm, ShopCard data, int index) {
        vm.ShopCard = data;
        if(vm.Toggle != null) {
            vm.Toggle.group = CardToggleGroup;
        }
        vm.Selected = _selectedCard != null && vm.Card == _selectedCard.Card;
        var transparency = (index == _pageContentProvider.CurrentPageIndex) ? 1f : 0.3f;
        foreach (var canvas in vm.CanvasGroups) {
            canvas.alpha = transparency;
        }
        if(transparency == 0.3f) {
            _transparentViewModels.Add(vm);
        }
    }
    /// <summary>
    /// Unbinds a recycled view model. Removing it from the toggle group keeps empty slots out of
    /// the selection.
    /// </summary>
    private void ResetCard(ShopCardViewModel vm, int index) {
        vm.ShopCard = null;
        vm.Selected = false;
        if(vm.Toggle != null) {
            vm.Toggle.group = null;
        }
        var transparency = (index == _pageContentProvider.CurrentPageIndex) ? 1f : 0.3f;
        foreach (var canvas in vm.CanvasGroups) {
            canvas.alpha = transparency;
        }
        if(transparency == 0.3f) {
            _transparentViewModels.Add(vm);
        }
    }
    /// <summary>
    /// Applies alpha 0.3 (transparent) or 1 to every view model recorded as being off the current
    /// page.
    /// </summary>
    public void SetCanvasGroups(bool transparent) {
        foreach (var vm in _transparentViewModels) {
            foreach (var canvas in vm.CanvasGroups) {
                canvas.alpha = (transparent) ? 0.3f : 1f;
            }
        }
    }
    /// <summary>
    /// Takes the card from the view model bound to the toggled object, makes it the selection, and
    /// plays the button animation only when the selected card actually changed.
    /// </summary>
    public void OnCardSelected(GameObject go) {
        var b = go.GetComponent<Binder>();
        var vm = b.GetViewModel() as CardViewModel;
        if(vm == null) {
            return;
        }
        ICard oldCard = _selectedCard.Card;
        _selectedCard.Card = vm.Card;
        vm.Selected = true;
        UpdateButtonsEnabled();
        if(oldCard != vm.Card) {
            _buttonAnimator.SetTrigger("animate");
        }
    }
    /// <summary>
    /// Place and Sell need at least one owned copy. Locked cards show Unlock instead of Buy. Buy is
    /// enabled for non-unique cards, and for unique cards only when none is owned and its
    /// current-page item is not in the park; if that item is not found, Buy stays enabled. Owned
    /// unique cards cannot be bought.
    /// </summary>
    private void UpdateButtonsEnabled() {
        if(_selectedCard.Card != null) {
            SetButtonEnabled(ButtonPlace, (_selectedCard.Card.Count > 0));
            SetButtonEnabled(ButtonSell, (_selectedCard.Card.Count > 0));
        }
        if(_selectedCard.Locked) {
            SetButtonActive(ButtonUnlock, true);
            _buttonAnimator.transform.rotation = Quaternion.identity;
            (_buttonAnimator.transform as RectTransform).pivot = new Vector2(0.5f, 0.5f);
            SetButtonActive(ButtonBuy, false);
            SetButtonEnabled(ButtonUnlock, true);
        }
        else {
            SetButtonActive(ButtonUnlock, false);
            SetButtonActive(ButtonBuy, true);
        }
        // While a buy is pending the Buy button keeps its disabled state.
        if(TmpDisableBuy) {
        }
        else if(_selectedCard.Card == null) {
            SetButtonEnabled(ButtonBuy, false);
            SetButtonEnabled(ButtonPlace, false);
            SetButtonEnabled(ButtonSell, false);
        }
        else if(!_selectedCard.Card.unique) {
            SetButtonEnabled(ButtonBuy, true);
        }
        else if(_selectedCard.Card.unique && _selectedCard.Card.Count == 0) {
            ShopCardViewModel shopCardViewModel = null;
            var viewModels = _pageContentProvider.GetComponentsForCurrentPage();
            foreach (ShopCardViewModel vm in viewModels) {
                if(vm != null && vm.ShopCard != null && vm.ShopCard.Card == _selectedCard.Card) {
                    shopCardViewModel = vm;
                    break;
                }
            }
            if(shopCardViewModel != null) {
                SetButtonEnabled(ButtonBuy, !shopCardViewModel.ShopCard.InPark);
            }
            else {
                SetButtonEnabled(ButtonBuy, true);
            }
        }
        else {
            SetButtonEnabled(ButtonBuy, false);
        }
        // Tutorial providers are told to refresh after every button state change.
        _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
    }
    public void OnDisabledBuyClicked() {
        // Explains a disabled Buy button: a popup appears only when the balance cannot cover the
        // price.
        if(!_balanceProvider.Balance.IsSufficient(_selectedCard.Card.Price.Currency, _selectedCard.Card.Price.Price)) {
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") }, new StandardNotificationData() {
                Title = Loca.Get("popup_insufficient_funds_title"), Content = Loca.Get("popup_insufficient_funds_content"), Icon = "error"
            })));
        }
    }
    public void OnDisabledUnlockClicked() {
        if(_selectedCard.MayUnlock && !_balanceProvider.Balance.IsSufficient(Currency.Premium, _cardManager.CalcUnlockPriceForCard(_selectedCard.Card).Price)) {
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") }, new StandardNotificationData() {
                Title = Loca.Get("popup_insufficient_funds_title"), Content = Loca.Get("popup_insufficient_funds_content"), Icon = "error"
            })));
        }
        // The localized text uses a "$extend:" marker to separate title and body. Example:
        // "Locked$extend:Reach level" gives title "Locked" and content "Reach level"; without the
        // marker both are the whole text.
        if(!_selectedCard.MayUnlock) {
            var text = Loca.Get("tt_shop_card_selection_unlock_card_disabled", "level", Const.Get("unlock_shop_card_max_level_difference") + string.Empty)
            .Replace("$extend:", "#");
            var parts = text.Split('#');
            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") }, new StandardNotificationData() {
                Title = parts[0], Content = parts.Length > 1 ? parts[1] : parts[0], Icon = "error"
            })));
        }
    }
    private void SetButtonEnabled(Button b, bool enabled) {
        b.interactable = enabled;
    }
    private void SetButtonActive(Button b, bool active) {
        // The first check uses Unity's overloaded bool, so destroyed buttons are skipped as well
        // as null ones.
        if(!b || b.gameObject == null) {
            return;
        }
        if(b.gameObject.activeSelf != active) {
            b.gameObject.SetActive(active);
        }
    }
    /// <summary>
    /// The amount from the popup is at least 1 and is turned into whole stacks by integer division.
    /// Example: amount 12 with stack_size 5 requests 2 stacks.
    /// </summary>
    public void OnAmountSelected(INotification notification) {
        int amount = ((BuyCardNotification)notification).Amount;
        if(amount <= 0) {
            amount = 1;
        }
        var req = new BuyCardRequest(_selectedCard.Card, amount / _selectedCard.Card.stack_size, _cardPaymentService);
        SetButtonEnabled(ButtonBuy, false);
        TmpDisableBuy = true;
        _paymentManager.ExecuteRequest(req);
        if(req.Balance.Balance.IsSufficient(_selectedCard.Card.Price)) {
            _bus.Publish(new ShowEffectMessage(this, EffectType.ScrollingTextEffect) {
                ScreenWorldPosition = ButtonBuy.transform.position,
                TargetText = "+" + amount + " " + _selectedCard.Title.text
            });
        }
    }
    /// <summary>
    /// Both payment outcomes clear the pending state and recompute the buttons, so Buy becomes
    /// usable again.
    /// </summary>
    private void OnPaymentSuccess(PaymentSuccessMessage<BuyCardResponse> msg) {
        TmpDisableBuy = false;
        UpdateButtonsEnabled();
    }
    private void OnPaymentFailed(PaymentFailMessage<BuyCardResponse> msg) {
        TmpDisableBuy = false;
        UpdateButtonsEnabled();
    }
    /// <summary>
    /// Chooses a placement mode by checking, in this order: ground cards, cards whose name starts
    /// with "enc" and ends with "attachment", plants, terrain, and the general card placement mode
    /// for everything else.
    /// </summary>
    private InputMode DragOutInputMode(ICard card) {
        if(card.type == CardType.Ground) {
            return new Assets.Scripts.ViewModels.PathPlacementInputMode(card, null);
        }
        if(card.name.StartsWith("enc") && card.name.EndsWith("attachment")) {
            return new Assets.Scripts.ViewModels.EnclosureExtensionPlacementInputMode(card, true);
        }
        if(card.type == CardType.Plant) {
            return new GalsaNia.Quatatia.Park.Plants.PlantPlacementInputMode(card, _factoryManager, false, false, true, null);
        }
        if(card.type == CardType.Terrain) {
            return new Assets.Scripts.ViewModels.TerrainPlacementInputMode(card, null);
        }
        return new Assets.Scripts.ViewModels.CardPlacementInputmode(card, _factoryManager, false, false, true, null, 1, false);
    }
    private void PlayCardBoughtAnimation(string textMessage) {
        // The scrolling text is shown at a fixed UI offset.
        _bus.Publish(new ShowScrollingUITextMessage(this, textMessage, new Vector3(700f, -580f)));
    }
    public void OnCardBoughtAnimationDone() {
        ParticleSystem.Play();
    }
    /// <summary>
    /// Advisor text is given only in library mode; null means no shop advisor text.
    /// </summary>
    public override string GetAdvisorText() {
        if(_libraryActive) {
            return Loca.Get("shop_window_library_advisor_content");
        }
        return null;
    }
    public void PlayCardSelectedAnimation(CardViewModel vm) {
        if(vm.SelectionAnimation != null) {
            // The highlight flag stays set only if it was already set and the card's toggle is
            // interactable.
            vm.IsSelectedForHighlight = vm.IsSelectedForHighlight && vm.Toggle.IsInteractable();
        }
    }
    /// <summary>
    /// Marks the sub-category tabs, and their main tabs, that contain in-shop cards whose minimum
    /// level equals the player's current level. Each card lights only the first sub-category whose
    /// filter accepts it. DeInit hides these markers again.
    /// </summary>
    public void SetNewCardIndicators() {
        IEnumerable<ICard> availableCards = _cardManager.GetShopCards().Where(each => each.Price.MinLevel == ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level && each.in_shop);
        foreach (ICard card in availableCards) {
            foreach (var filter in _subCategoryFilterComponents.Keys) {
                if(filter.FilterCard(card) && _subCategoryFilterComponents.TryGetValue(filter, out GameObject subComponent)) {
                    subComponent.GetComponentInChildren<Text>(true).gameObject.SetActive(true);
                    subComponent.transform.parent.GetComponent<CategoryProvider>().MainTab.gameObject.GetComponentInChildren<Text>(true).gameObject.SetActive(true);
                    break;
                }
            }
        }
    }
}
