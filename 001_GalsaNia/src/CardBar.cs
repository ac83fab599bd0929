/*
 * Shows the user's cards in a swipe list, keeps the list and filter icon up to date, and keeps the
 * selected card slot in step with the active placement input mode. Card lists come from the card
 * manager. Each rebuild drops cards with zero count, sorts them, and applies the current
 * ICardFilter. The result goes to a SwipeListContentProvider, which binds slots through
 * UpdateCardSlot and ResetCardSlot. Bus messages about cards, purchases, park switches, back
 * navigation and server confirmations trigger rebuilds or clear the selection. Input mode changes
 * re-sync the selected slot. _initialized stays false until a non-null card list has been shown,
 * and it gates selection refresh and mouse-up handling.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.ViewModels;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Plants;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;
using BuyCardResponse = GalsaNia.Quatatia.Modules.Cards.Payment.BuyCardResponse;

[RequireComponent(typeof(ToggleGroupExpanded))]
public class CardBar : ViewModelBehavior
{
	public ParkInputComponent ParkInput;
	public ToggleGroupExpanded CardToggleGroup;
	public Image CurrentFilterIcon;
	public Button FilterButton;
	/// <summary>
	/// Icon taken from the filter button at awake; used whenever no filter-specific sprite applies.
	/// </summary>
	private Sprite _standardFilterSprite;

	/// <summary>
	/// Slot whose card is being placed. SelectCard and DeSelectCard set it, and RefreshSelectedCard
	/// re-derives it.
	/// </summary>
	private CardBarCardViewModelExtension _selectedCard;
	/// <summary>
	/// Static, so the flag is shared by every CardBar instance.
	/// </summary>
	public static bool ShowAllCards;
	private IEnumerable<ICard> _cards;
	private ICardFilter _currentFilter;
	public CardFilterList FilterList;
	/// <summary>
	/// Set when the user is working with the filter list, so that the next left mouse-up in Update
	/// consumes the flag instead of closing the list.
	/// </summary>
	private bool _filtering = false;
	private ISoundManager _soundManager;
	private Animator _animator;

	public TransformModifier SwipeListMaskModifier;
	public SwipeListConfig CardScrollViewConfig;
	private SwipeListContentProvider<CardBarCardViewModelExtension, ICard> _dataProvider;
	private ICardManager _cardManager;
	private IInputManager _inputManager;
	private IFactoryManager _factoryManager;
	private bool _initialized;

	/// <summary>
	/// Reads and writes the animator bool "IsShownFully". _animator is fetched in OnAwake, so this
	/// property needs OnAwake to have run. The setter adjusts the slot animators through
	/// HandleCardGroup before flipping the bar's own bool.
	/// </summary>
	public bool IsOpen
	{
		get
		{
			return _animator.GetBool("IsShownFully");
		}
		set
		{
			HandleCardGroup(value);
			_animator.SetBool("IsShownFully", value);
		}
	}

	private MessageSubscriptionToken _parkMessageToken;

	public override void OnAwake()
	{
		base.OnAwake();
		//Set standard filterIcon
		if (FilterButton != null)
		{
			// GetComponentsInChildren also returns the button's own Image, so that one is excluded
			// and the first child image is kept as the icon.
			var standardIcon = FilterButton.GetComponentsInChildren<Image>().Where(each => each.gameObject != FilterButton.gameObject).FirstOrDefault();
			if (standardIcon)
			{
				_standardFilterSprite = standardIcon.sprite;
			}
		}

		_currentFilter = new CardFilter();
		// The provider calls UpdateCardSlot to bind a card to a slot and ResetCardSlot to clear a
		// slot.
		_dataProvider =
			   new SwipeListContentProvider<CardBarCardViewModelExtension, ICard>(CardScrollViewConfig)
			   {
				   UpdateDelegate = UpdateCardSlot,
				   ResetDelegate = ResetCardSlot
			   };
		_dataProvider.OnPageSelected += PageChanged;

		_animator = GetComponent<Animator>();

		if (CardToggleGroup)
		{
			CardToggleGroup.OnToggleValueChanged += OnToggleValueChanged;
		}
	}

	protected override void registerServices()
	{
		base.registerServices();
		_cardManager = _serviceLocator.GetService<ICardManager>();
		_inputManager = _serviceLocator.GetService<IInputManager>();
		_factoryManager = _serviceLocator.GetService<IFactoryManager>();
		_soundManager = _serviceLocator.GetService<ISoundManager>();
	}

	protected override void registerEvents()
	{
		base.registerEvents();
		_bus.Subscribe<UserCardChangedMessage>(OnCardChanged);
		_bus.Subscribe<PaymentSuccessMessage<BuyCardResponse>>(OnCardBought);
		_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
		_bus.Subscribe<Navigate>(OnNavigate);
		_bus.Subscribe<DeInitializeApplicationMessage>(OnDeInitializeApp);
		_bus.Subscribe<UserCardsReceivedMessage>(OnCardsReceived);
		_bus.Subscribe<ServerConfirmationReceivedMessage>(OnServerConfirmed);

		// OnInputModeChanged is declared on the concrete InputManager, so the service is cast to
		// it. It is hooked only if the service was already resolved in registerServices.
		if (_inputManager != null)
		{
			((InputManager)_inputManager).OnInputModeChanged += OnInputModeChanged;
		}
	}

	private void OnInputModeChanged(object sender, EventArgs e)
	{
		var inputManager = sender as InputManager;

		// Compares exact types, so only a ParkInputComponent mode triggers the re-sync; a subclass
		// of it would not.
		if (inputManager.GetCurrentInputMode().GetType() == typeof(ParkInputComponent))
		{
			RefreshSelectedCard();
		}
	}

	private void OnServerConfirmed(ServerConfirmationReceivedMessage msg)
	{
		// After a plant placement confirmed by the server that was a drag or multi placement, the
		// selected slot's toggle is turned off, which ends the selection.
		if (msg.Placement is PlantPlacementInputMode)
		{
			if ((msg.Placement as PlantPlacementInputMode).DragPlacementStart != null ||
				(msg.Placement as PlantPlacementInputMode).MultiStart != null)
			{
				if (_selectedCard != null)
				{
					_selectedCard.CardVM.Toggle.isOn = false;
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while move or path confirmations are pending. With a selection but no
	/// card-carrying mode (id 0), it collapses the slot if its toggle is already off and otherwise
	/// turns the toggle off. Without a selection, it looks for the mode's card among the current
	/// page's slots only, so a card on another page stays unselected.
	/// </summary>
	private void RefreshSelectedCard()
	{
		if (_initialized)
		{
			//Refresh on Hide
			if (_selectedCard != null && MoveEntityInputMode.OpenServerConfirmations <= 0 &&
			    PathPlacementInputMode.OpenServerConfirmations <= 0)
			{
				var currentId = GetCardIdFromInputMode();

				if (currentId == 0)
				{
					if (!_selectedCard.CardVM.Toggle.isOn)
					{
						_selectedCard.IsOpen = false;
					}
					else
					{
						_selectedCard.CardVM.Toggle.isOn = false;
					}
				}

			}
			//Reselect when changed on other tab
			else if (_selectedCard == null && MoveEntityInputMode.OpenServerConfirmations <= 0 &&
			         PathPlacementInputMode.OpenServerConfirmations <= 0)
			{
				var cardId = GetCardIdFromInputMode();
				if (cardId != 0)
				{
					_selectedCard = _dataProvider.GetComponentsForCurrentPage()
						.FirstOrDefault(c => c.CardVM.Card != null && c.CardVM.Card.Id == cardId);

					if (_selectedCard != null)
					{
						_selectedCard.CardVM.Toggle.isOn = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// While move confirmations are pending, the previous selection is kept.
	/// </summary>
	public void SelectCard(CardBarCardViewModelExtension cardExt)
	{
		//Input Blocked
		if (MoveEntityInputMode.OpenServerConfirmations > 0) return;

		_selectedCard = cardExt;
	}

	/// <summary>
	/// Only the currently selected slot can deselect; that also returns input to the default mode.
	/// A deselect from any other slot leaves input untouched.
	/// </summary>
	public void DeSelectCard(CardBarCardViewModelExtension cardExt)
	{
		if (_selectedCard == cardExt)
		{
			_selectedCard = null;
			_inputManager.StartInputMode(_inputManager.DefaultInputMode);
		}
	}

	private void OnToggleValueChanged(Toggle t, GameObject payload)
	{
	}

	private void OnDeInitializeApp(DeInitializeApplicationMessage message)
	{

	}

	/// <summary>
	/// Resets to the default filter so the bought card is not hidden. The list is rebuilt only if
	/// the response carries a card, but the icon is synced either way.
	/// </summary>
	private void OnCardBought(PaymentSuccessMessage<BuyCardResponse> msg)
	{
		_currentFilter = new CardFilter();

		if (msg.Response.NewCard != null)
		{
			ShowFilteredCards(true, true, msg.Response.NewCard);
		}

		UpdateFilterList();
	}

	private void OnParkSwitched(ParkSwitchedMessage obj)
	{
		// The bar is shown only in the user's own park.
		gameObject.SetActive(obj.IsOwn);
	}

	/// <summary>
	/// Same steps as OnCardsReceived.
	/// </summary>
	private void OnParkReceived(ParkMessage message)
	{
		_cards = _cardManager.GetUserCards();

		if (_cards == null)
		{
			return;
		}

		_currentFilter = new CardFilter();

		ShowFilteredCards();
		UpdateFilterList();
		_initialized = true;
	}

	/// <summary>
	/// A null card list returns early and leaves the filter, the list and _initialized unchanged.
	/// </summary>
	private void OnCardsReceived(UserCardsReceivedMessage message)
	{
		_cards = _cardManager.GetUserCards();

		if (_cards == null)
		{
			return;
		}

		_currentFilter = new CardFilter();

		ShowFilteredCards();
		UpdateFilterList();
		_initialized = true;
	}

	private void PageChanged(object sender, EventArgs e)
	{
		_soundManager.PlaySound("place_cards");
	}

	/// <summary>
	/// Equal counts return at once. Otherwise every CardViewModel showing the changed card id is
	/// refreshed. Then, for example, 0→3 or 2→5 rebuilds the list and first resets the filter if it
	/// rejects the card; 1→0 rebuilds so the card disappears; 2→1 only refreshes.
	/// </summary>
	private void OnCardChanged(UserCardChangedMessage message)
	{
		if (message.NewCount == message.OldCount)
		{
			return;
		}

		var cardViewModels = CardScrollViewConfig.GetComponentsInChildren<CardViewModel>();

		foreach (var cardViewModel in cardViewModels)
		{
			if (cardViewModel.Card != null && cardViewModel.Card.Id == message.ChangedCard.Id)
			{
				cardViewModel.Refresh();
			}
		}

		if (message.NewCount > 0 && message.OldCount == 0)
		{
			// When FilterCard returns false for the card, the filter falls back to a default
			// CardFilter and the icon is updated, so the card can appear.
			if (!_currentFilter.FilterCard(message.ChangedCard))
			{
				_currentFilter = new CardFilter();
				UpdateFilterList();
			}
			ShowFilteredCards(added: true, animate: true, changedCard: message.ChangedCard);
		}
		else if (message.NewCount > message.OldCount)
		{
			if (!_currentFilter.FilterCard(message.ChangedCard))
			{
				_currentFilter = new CardFilter();
				UpdateFilterList();
			}
			ShowFilteredCards(added: true, animate: true, changedCard: message.ChangedCard, isAmountChange: true);
		}
		else if (message.NewCount == 0)
		{
			ShowFilteredCards(animate: true, changedCard: message.ChangedCard);
		}
	}

	/// <summary>
	/// No-op until cards are loaded. Each rebuild turns all card toggles off first, so any
	/// selection in progress is dropped.
	/// </summary>
	private void ShowFilteredCards(bool added = false, bool animate = false, ICard changedCard = null, bool isAmountChange = false)
	{
		if (_cards == null)
		{
			return;
		}

		CardToggleGroup.SetAllTogglesOff();

		UpdateSwipeList();
	}

	private void UpdateSwipeList()
	{
		// Example: A(Count 2, LastAction t2), B(Count 0), C(Count 1, LastAction t5) become C, A,
		// and only then is the filter applied.
		var filtered = _currentFilter.Filter(_cards.Where(card => card.Count != 0).OrderByDescending(card => card.LastAction));
		_dataProvider.UpdateData(filtered);
		CardScrollViewConfig.UpdateDataProvider(_dataProvider);
	}

	/// <summary>
	/// Putting every slot's toggle in CardToggleGroup lets the group manage all card toggles as one
	/// set. The back-references let each slot reach the park input and this bar.
	/// </summary>
	private void UpdateCardSlot(CardBarCardViewModelExtension vm, ICard data, int index)
	{
		vm.CardVM.Card = data;
		vm.CardVM.Toggle.group = CardToggleGroup;

		vm.ParkInput = ParkInput;
		vm.CardBar = this;
	}

	private void ResetCardSlot(CardBarCardViewModelExtension vm, int index)
	{
		vm.CardVM.Card = null;
	}

	/// <summary>
	/// Null filters and filters equal to the current one are ignored, which avoids needless
	/// rebuilds.
	/// </summary>
	public void OnFilterCards(ICardFilter filter)
	{
		if (filter != null)
		{
			if (_currentFilter == null || !_currentFilter.Equals(filter))
			{
				_currentFilter = filter;
				ShowFilteredCards();
				UpdateFilterList();
			}
		}
	}

	/// <summary>
	/// If the filter list has a button for the current filter, its sprite is shown, or the standard
	/// icon if it has none. With no matching button, only a filter of type Unknown resets the icon;
	/// any other keeps the current icon.
	/// </summary>
	private void UpdateFilterList()
	{
		if (CurrentFilterIcon != null)
		{
			if (FilterList != null && FilterList.ActivateFilterButton(_currentFilter))
			{
				var image = FilterList.GetCurrentSprite();
				if (image != null)
				{
					CurrentFilterIcon.sprite = image.sprite;
				}
				else
				{
					CurrentFilterIcon.sprite = _standardFilterSprite;
				}
			}
			else if (_currentFilter != null && _currentFilter.CardType == CardType.Unknown)
			{
				CurrentFilterIcon.sprite = _standardFilterSprite;
			}
		}
	}

	/// <summary>
	/// Turning the flag on also hides the filter list and clears _filtering; turning it off changes
	/// nothing else.
	/// </summary>
	public void ToggleShowAllCards()
	{
		ShowAllCards = !ShowAllCards;

		if (ShowAllCards)
		{
			_filtering = false;

			if (FilterList != null)
			{
				FilterList.gameObject.SetActive(false);
			}
		}
	}

	public void HideAllCards()
	{
		ShowAllCards = false;
	}

	public void CancelCardPlacement()
	{
		var t = CardToggleGroup.ActiveToggle;

		if (t != null)
		{
			t.isOn = false;
		}
	}

	/// <summary>
	/// On left mouse-up the filter list closes unless _filtering was set. In that case the flag is
	/// consumed instead, so the click that opened the list or picked a filter does not close it,
	/// and the next click does.
	/// </summary>
	private void Update()
	{
		if (_initialized && Input.GetMouseButtonUp(0))
		{
			if (!_filtering && FilterList != null)
			{
				FilterList.IsOpen = false;
			}
			else
			{
				_filtering = false;
			}
		}
	}

	public void BlockFilterListClosing()
	{
		_filtering = true;
	}

	/// <summary>
	/// Returns 0 when the active mode carries no card. A MoveEntityInputMode counts only when its
	/// Card is non-null.
	/// </summary>
	private int GetCardIdFromInputMode()
	{
		var currentInputMode = _inputManager.GetCurrentInputMode();
		var cardID = 0;

		//Dependency Cardbar-PlantingMode 
		if (currentInputMode is MoveEntityInputMode && (currentInputMode as MoveEntityInputMode).Card != null)
		{
			cardID = (currentInputMode as MoveEntityInputMode).Card.Id;
		}
		else if (currentInputMode is PathPlacementInputMode)
		{
			cardID = (currentInputMode as PathPlacementInputMode).Card.Id;
		}
		else if (currentInputMode is CardPlacementInputmode)
		{
			cardID = (currentInputMode as CardPlacementInputmode).Card.Id;
		}
		else if (currentInputMode is EnclosureExtensionPlacementInputMode)
		{
			cardID = (currentInputMode as EnclosureExtensionPlacementInputMode).Card.Id;
		}

		return cardID;
	}

	/// <summary>
	/// Back navigation stops the current input mode and turns off the active card toggle.
	/// </summary>
	private void OnNavigate(Navigate obj)
	{
		if (obj.Action == NavigateAction.Back)
		{
			_inputManager.StopInputMode(InputModeStop.Unspecified);
			CancelCardPlacement();
		}
	}

	private InputMode DragOutInputMode(ICard card, bool drag, bool discardFirstInvalidMsg)
	{
		return GetInputMode(card, drag, discardFirstInvalidMsg);
	}

	/// <summary>
	/// Checks run in order: Npc and Ground first, then the "enc…attachment" name test. A card with
	/// that name uses the enclosure mode even if its type is Plant, Terrain or Bulldozer. Unmatched
	/// cards fall back to CardPlacementInputmode.
	/// </summary>
	private InputMode GetInputMode(ICard card, bool drag, bool discardFirstInvalidMsg)
	{
		if (card.type == CardType.Npc)
		{
			return new NPCPlacementInputMode(card, _factoryManager, drag, ServiceLocator.Instance.GetService<IInstanceManager>());
		}
		if (card.type == CardType.Ground)
		{
			return new PathPlacementInputMode(card, null);
		}
		if (card.name.StartsWith("enc") && card.name.EndsWith("attachment"))
		{
			return new EnclosureExtensionPlacementInputMode(card, drag);
		}
		if (card.type == CardType.Plant)
		{
			return new PlantPlacementInputMode(card, _factoryManager, drag, discardFirstInvalidMsg: discardFirstInvalidMsg);
		}
		if (card.type == CardType.Terrain)
		{
			return new TerrainPlacementInputMode(card, null);
		}
		if (card.type == CardType.Bulldozer)
		{
			return new Galsania.Quatatia.Modules.Bulldozer.BulldozerInputMode(card, drag);
		}
		return new CardPlacementInputmode(card, _factoryManager, drag, discardFirstInvalidMsg: discardFirstInvalidMsg);
	}

	/// <summary>
	/// Only a toggle turning on applies a filter; the icon is optional.
	/// </summary>
	public void FilterComponentToggled(Toggle t)
	{
		if (t.isOn)
		{
			var config = t.GetComponent<CardConfigurationComponent>();
			var iconProvider = t.GetComponent<IconProvider>();
			Image icon = null;

			if (iconProvider)
			{
				icon = iconProvider.Icon;
			}

			OnFilterCardsByConfigurationComponent(config, icon);
		}
	}

	/// <summary>
	/// Sets _filtering so the same mouse-up does not close the list. The icon is written directly,
	/// and is null when no icon was given, instead of going through UpdateFilterList. A null config
	/// changes nothing but the flag.
	/// </summary>
	public void OnFilterCardsByConfigurationComponent(CardConfigurationComponent configCom, Image filterIcon)
	{
		_filtering = true;

		if (configCom != null)
		{
			var filter = configCom.Filter;

			if (filter != null)
			{
				if (_currentFilter == null || !_currentFilter.Equals(filter))
				{
					_currentFilter = filter;
					ShowFilteredCards();
				}
			}

			CurrentFilterIcon.sprite = filterIcon != null ? filterIcon.sprite : null;
		}
	}

	/// <summary>
	/// _filtering mirrors the new open state, and opening the list also clears ShowAllCards.
	/// </summary>
	public void ToggleFilterList()
	{
		FilterList.IsOpen = !FilterList.IsOpen;
		_filtering = FilterList.IsOpen;

		if (_filtering)
		{
			HideAllCards();
		}

		UpdateFilterList();
	}

	public void ToggleFullView()
	{
		IsOpen = !IsOpen;
	}

	/// <summary>
	/// Opening the full view collapses every slot that is shown fully. Closing it re-expands only
	/// the slot whose toggle is on, and inactive children are searched too.
	/// </summary>
	void HandleCardGroup(bool doOpen)
	{
		if (doOpen)
		{
			var cardSlots = GetComponentsInChildren<CardBarCardViewModelExtension>().Where(each => each.IsOpen);
			foreach (var cardSlot in cardSlots)
			{
				cardSlot.Animator.SetBool("IsShownFully", false);
			}
		}
		else
		{
			var cardViewModels = GetComponentsInChildren<CardViewModel>(true);

			var cardViewModel = cardViewModels.Where(each => each.Toggle.isOn).FirstOrDefault();

			if (cardViewModel != null)
			{
				var cardSlot = cardViewModel.gameObject.GetComponent<CardBarCardViewModelExtension>();
				cardSlot.Animator.SetBool("IsShownFully", true);
			}
		}

	}
}
