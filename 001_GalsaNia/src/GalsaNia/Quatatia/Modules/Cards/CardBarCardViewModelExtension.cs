/*
 * Lets a card in the card bar be selected and dragged into the park to place it. Taps and vertical
 * drags change the card's toggle, and OnToggleValueChange copies the toggle into IsOpen. The
 * IsOpen setter then starts the placement input mode chosen for the card, marks it selected in the
 * CardBar and asks parents to lock the swipe list. Once a drag passes the vertical threshold, its
 * events are forwarded to ParkInput, which carries the placement. MayUseCard blocks taps, drags
 * and opening while a tutorial step forbids this card or while server confirmations are pending.
 */
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;


namespace GalsaNia.Quatatia.Modules.Cards
{
	/// <summary>
	/// Card bar card view model.
	/// Used to place cards on surface of a park.
	/// </summary>
	[RequireComponent(typeof(CardViewModel))]
	public class CardBarCardViewModelExtension : ViewModelBehavior, IDragHandler, IEndDragHandler, IPointerClickHandler
	{
		/// <summary>
		/// Minimum vertical distance, in screen pixels, between the press position and the current
		/// pointer before a drag counts as a card gesture.
		/// </summary>
		public const int CARD_PLACEMENT_OFFSET = 60;

		private bool _isOpen;
		[HideInInspector]
		public bool IsOpen
		{
			get { return _isOpen; }
			set
			{
				_isOpen = value;

				// While the whole bar is open, the card never plays its fully-shown state;
				// otherwise the animator follows the new value.
				if (CardBar.IsOpen)
				{
					_animator.SetBool("IsShownFully", false);
				}
				else
				{
					_animator.SetBool("IsShownFully", value);
				}

				// Closing deselects the card and ends any park drag still running, so a
				// half-finished placement does not continue.
				if (!value)
				{
					DragCard(false);
				}

				// Opening switches input to the placement mode picked by GetPlacementInputMode for
				// this card.
				if (value)
					_inputManager.StartInputMode(GetPlacementInputMode(CardVM.Card));

				if (value)
					CardBar.SelectCard(this);
				else
				CardBar.DeSelectCard(this);

				// Asks parent objects to lock the swipe list for as long as a card is open (true)
				// and to unlock it on close (false).
				gameObject.SendMessageUpwards("SetSwipeListLocked", value);
			}
		}
	
		private UnityEngine.Animator _animator;
		public Animator Animator
		{
			get { return _animator; }
		}

		public CardBar CardBar;
	    public ParkInputComponent ParkInput;
	    public UnityEngine.RectTransform CardVisualRectTransform;
		

		public CardViewModel CardVM
		{
			get; private set;
		}

		private bool _pointerExited = true;

		private Scripts.SwipeListDragControle _switch;

		private ITutorialManager _tutorial;

		private IInputManager _inputManager;

		private IFactoryManager _factoryManager;

		private bool _openCard;
		public bool OpenCard
		{
			get { return _openCard; }
			set { _openCard = value; }
		}

		public override void OnAwake()
		{
			_animator = GetComponent<Animator>();
			CardVM = GetComponent<CardViewModel>();

			base.OnAwake();
		}

		/// <summary>
		/// Publishes a CardBarAnimateMessage with true here, and with false in AnimationCloseEnds,
		/// so listeners can follow the bar animation.
		/// </summary>
		public void AnimationOpenStarts()
		{
			_bus.Publish(new CardBarAnimateMessage(this, true));
		}


		public void AnimationCloseEnds()
		{
			_bus.Publish(new CardBarAnimateMessage(this, false));
		}

		public void CardOpened()
		{
			
		}

		public void CardClosed()
		{
			
		}

		/// <summary>
		/// Selecting only marks the card in the CardBar. Deselecting also ends the park drag with
		/// null event data.
		/// </summary>
		private void DragCard(bool selected)
		{
			if (selected)
			{
				CardBar.SelectCard(this);

				if (CardBar.IsOpen)
				{
					CardOpened();
				}
			}
			else
			{
				CardBar.DeSelectCard(this);
				ParkInput.OnEndDrag(null);

				if (CardBar.IsOpen)
				{
					CardClosed();
				}
			}		    
		}

		/// <summary>
		/// Changes the toggle only when the card scroll view did not register a swipe, so swiping
		/// through the list leaves the selection as it is.
		/// </summary>
		private void SetSelection(bool selected)
		{
            UnityEngine.Debug.Log("SetSelection");
			if (!CardBar.CardScrollViewConfig.ContentWrapper.SwipeTriggered)
			{
				CardVM.Toggle.isOn = selected;
			}
		}

		protected override void registerServices()
		{
			base.registerServices();

			// Resolved here because MayUseCard, the IsOpen setter and GetPlacementInputMode all
			// read these services.
			_tutorial = _serviceLocator.GetService<ITutorialManager>();
			_inputManager = _serviceLocator.GetService<IInputManager>();
			_factoryManager = _serviceLocator.GetService<IFactoryManager>();
		}

		/// <summary>
		/// Set once a drag crosses CARD_PLACEMENT_OFFSET. Until OnEndDrag clears it, later drag
		/// events go straight to ParkInput.
		/// </summary>
		private bool _draggingInProgress;

		public void OnDrag(PointerEventData eventData)
		{
			// A blocked drag changes neither the selection nor the park drag.
			if (!MayUseCard)
				return;

			// Example: pressed at y=100 and now at y=180 gives +80, so the card is selected and
			// placement begins. Now at y=20 gives -80, so the card is deselected. Either way,
			// later events skip this branch.
			if (!_draggingInProgress &&
			    System.Math.Abs(eventData.position.y - eventData.pressPosition.y) >= CARD_PLACEMENT_OFFSET)
			{
				_draggingInProgress = true;
				if ((eventData.position.y - eventData.pressPosition.y) > CARD_PLACEMENT_OFFSET)
				{
					if (!CardVM.Toggle.isOn)
					{
						SetSelection(true);
					}
					// Start Input Placement Mode
					DragCard(true);

					// Starts the park-side drag with this event, so that later OnDrag calls
					// continue it.
					ParkInput.OnBeginDrag(eventData);
				}
				else
				{
					SetSelection(false);
				}
			}
			else
			{
				if (_draggingInProgress)
				{
					ParkInput.OnDrag(eventData);
				}
			}

		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// Clearing the flag means the next drag must cross the threshold again.
			_draggingInProgress = false;
			ParkInput.OnEndDrag(eventData);
		}

		public void OnToggleValueChange()
		{
			// Turning the toggle off is always honoured, so a card can still be closed when
			// MayUseCard is false. Turning it on needs MayUseCard.
			if (MayUseCard || !CardVM.Toggle.isOn)
			{
				IsOpen = CardVM.Toggle.isOn;
			}
		}

		/// <summary>
		/// True when no tutorial runs, or the current step keeps buttons active, or the step lists
		/// a button with Id "CardBarCard" whose SubId is this card's name. In every case
		/// MoveEntityInputMode.OpenServerConfirmations must be zero or less.
		/// </summary>
		private bool MayUseCard
		{
			get { return (!_tutorial.InTutorial || _tutorial.GetActiveTutorial().CurrentStep.KeepButtonsActive ||
			              (_tutorial.InTutorial && _tutorial.GetActiveTutorial().CurrentStep.TutorialButtons.FirstOrDefault(
				              each => each.Id == "CardBarCard" && each.SubId == CardVM.Card.name) != null)) &&
			              MoveEntityInputMode.OpenServerConfirmations <= 0; }
		}

		/// <summary>
		/// The checks run in order. A card named "enc…attachment" therefore gets the enclosure
		/// extension mode unless it is an Npc or Ground card, even when its type is Plant or
		/// Terrain. Any type that matches no check falls back to CardPlacementInputmode.
		/// </summary>
		private InputMode GetPlacementInputMode(ICard card)
		{
            if (card.type == CardType.Npc)
            {
                return new NPCPlacementInputMode(card, _factoryManager, false, ServiceLocator.Instance.GetService<IInstanceManager>());
            }

		    if (card.type == CardType.Ground)
		    {
                return new global::Assets.Scripts.ViewModels.PathPlacementInputMode(card, null);
			}

		    if (card.name.StartsWith("enc") && card.name.EndsWith("attachment"))
		    {
                return new global::Assets.Scripts.ViewModels.EnclosureExtensionPlacementInputMode(card, true);
		    }

            if (card.type == CardType.Plant)
            {
                return new PlantPlacementInputMode(card, _factoryManager, false, false, true, null);
            }

            if (card.type == CardType.Terrain)
            {
                return new global::Assets.Scripts.ViewModels.TerrainPlacementInputMode(card, null);
            }

            if (card.type == CardType.Bulldozer)
			{
				return new Galsania.Quatatia.Modules.Bulldozer.BulldozerInputMode(card, false);
			}
		
            return new global::Assets.Scripts.ViewModels.CardPlacementInputmode(card, _factoryManager, false, false, true, null);
		}


        public void OnPointerClick(PointerEventData eventData)
        {
			if (MayUseCard)
			{
				// delta is the pointer movement since the last event. A squared length under 10
				// (under about 3.2 pixels) counts as a tap and sets the selection opposite to
				// IsOpen.
				if (eventData.delta.sqrMagnitude < 10)
				{
					SetSelection(!IsOpen);
				}
			}
        }
    }
}
