/*
 * Shows, hides and positions a panel of placement controls (confirm, cancel, flip,
 * multi-placement) to follow the input manager's current mode. Awake subscribes to the input
 * manager's mode-change event and to SetPlacementButtonActiveMessage on the message bus, and
 * OnDestroy releases both. A mode change records which placement mode is active, either the plant
 * mode or a generic IPlacementInputMode, then shows or hides the panel and sets the bulldozer
 * icon. A button message sets which buttons are visible or enabled and the info text. LateUpdate
 * then moves the panel to the centre of the recorded mode's occupied cells.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park.Plants;
using Galsania.Quatatia.Modules.Bulldozer;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
    public class PlacementButtonProvider : MonoBehaviour
    {
        public PlacementButton CancelButton;
        public PlacementButton ConfirmButton;
        public PlacementButton FlipButton;
        public PlacementButton StartMultiPlacement;
        public Image PlacementIcon;
        public Text PlacementText;
        private GalsaNia.Core.Game.Input.InputManager _input;
        private IPlacementInputMode _placementInputMode;
        private PlantPlacementInputMode _plantPlacementInputMode;
        private ITutorialManager _tutorialManager;
        private Animation _animation;
        private MessageSubscriptionToken _buttonActiveToken;

        private void Awake()
        {
            IServiceLocator locator = ServiceLocator.Instance;
            // The explicit cast needs the registered IInputManager to be the concrete
            // InputManager, or Awake throws InvalidCastException.
            _input = (GalsaNia.Core.Game.Input.InputManager) locator.GetService<GalsaNia.Core.Game.Input.IInputManager>();
            _input.OnInputModeChanged += OnInputModeChanged;

            // The token is kept so OnDestroy can end this subscription.
            _buttonActiveToken = locator.GetService<IMessageBus>()
                .Subscribe<SetPlacementButtonActiveMessage>(OnButtonActiveChanged);
        }

        private void OnDestroy()
        {
            if (_input != null)
            {
                _input.OnInputModeChanged -= OnInputModeChanged;
            }
            if (_buttonActiveToken != null)
            {
                _buttonActiveToken.Dispose();
            }
        }

        private void OnEnable()
        {
            _tutorialManager =
                GalsaNia.Core.Service.ServiceLocator.Instance.GetService<GalsaNia.Quatatia.Modules.Tutorial.ITutorialManager>();
            _animation = StartMultiPlacement.gameObject.GetComponent<Animation>();
            // When re-enabled, the multi-placement animation runs again only if the plant mode
            // already has a drag placement start.
            if (_plantPlacementInputMode != null)
            {
                _animation.enabled = _plantPlacementInputMode.DragPlacementStart != null ? true : false;
            }
        }

        private void OnDisable()
        {
            // Restores the confirm button's scale so a changed scale does not carry over to the
            // next time the panel is shown.
            ConfirmButton.transform.localScale = Vector3.one;
        }

        public void ConfirmInputMode()
        {
            _input.StopInputMode(GalsaNia.Core.Game.Input.InputModeStop.Confirm);
        }

        public void CancelInputMode()
        {
            _input.StopInputMode(GalsaNia.Core.Game.Input.InputModeStop.Cancel);
        }

        public void FlipEntity()
        {
            if (_placementInputMode != null)
            {
                _placementInputMode.Flip();
            }
        }

        public void StartMulti()
        {
            if (_plantPlacementInputMode != null)
            {
                _plantPlacementInputMode.StartDragPlacement();
            }

            // The animation is turned on even when no plant mode is recorded.
            _animation.enabled = true;
        }

        /// <summary>
        /// Starts a drag placement like StartMulti, but leaves the animation as it is.
        /// </summary>
        public void TestPlacement()
        {
            if (_plantPlacementInputMode != null)
            {
                _plantPlacementInputMode.StartDragPlacement();
            }
        }

        private void Hide()
        {
            gameObject.SetActive(false);
            // Clearing both modes stops LateUpdate from moving the hidden panel.
            _placementInputMode = null;
            _plantPlacementInputMode = null;
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        private void OnInputModeChanged(object sender, EventArgs e)
        {
            // Stays null unless the mode is a bulldozer, and null hides the icon below.
            var spriteicon = (Sprite) null;
            // Plant and NPC modes are tested first, so neither can reach the generic
            // IPlacementInputMode branch.
            if (_input.GetCurrentInputMode() is PlantPlacementInputMode)
            {
                _plantPlacementInputMode =
                    (_input.GetCurrentInputMode() as PlantPlacementInputMode);
                // Only one of the two mode fields is set at a time, which decides which branch
                // LateUpdate uses.
                _placementInputMode = null;
                Show();
            }
            else if (_input.GetCurrentInputMode() is NPCPlacementInputMode)
            {
                Hide();
            }
            else if (_input.GetCurrentInputMode() is IPlacementInputMode)
            {
                _placementInputMode = _input.GetCurrentInputMode() as IPlacementInputMode;
                _plantPlacementInputMode = null;
                if (_placementInputMode is BulldozerInputMode)
                {
                    spriteicon = (_placementInputMode as BulldozerInputMode).GetIcon();
                }

                Show();
            }
            else
            {
                Hide();
            }

            if (spriteicon != null)
            {
                PlacementIcon.gameObject.SetActive(true);
                PlacementIcon.sprite = spriteicon;
            }
            else
            {
                PlacementIcon.gameObject.SetActive(false);
            }
        }

        private void OnButtonActiveChanged(SetPlacementButtonActiveMessage msg)
        {
            // The panel is shown on any such message, even if the current mode had hidden it.
            Show();

            // Types is a flag set. For example, Cancel|Confirm enables those two buttons and hides
            // the multi-placement and flip buttons. Cancel and confirm are only enabled or
            // disabled, never hidden.
            StartMultiPlacement.gameObject.SetActive((msg.Types & PlacementButtonTypes.MassPlacement) != 0);
            StartMultiPlacement.isEnabled = (msg.Types & PlacementButtonTypes.MassPlacement) != 0;
            // The tutorial refresh is published after the multi-placement button's visibility is
            // set, but before the other buttons change.
            GalsaNia.Core.Service.ServiceLocator.Instance
                .GetService<GalsaNia.Core.Messages.IMessageBus>()
                .Publish<RefreshTutorialProviderMessage>(new RefreshTutorialProviderMessage(this, "initRefresh"));
            CancelButton.isEnabled = (msg.Types & PlacementButtonTypes.Cancel) != 0;
            ConfirmButton.isEnabled = (msg.Types & PlacementButtonTypes.Confirm) != 0;
            FlipButton.gameObject.SetActive((msg.Types & PlacementButtonTypes.Flip) != 0);
            // A null Info hides the text and leaves its previous contents in place.
            PlacementText.gameObject.SetActive(msg.Info != null);
            if (msg.Info != null)
            {
                PlacementText.text = msg.Info;
            }
        }

        private void LateUpdate()
        {
            // The generic mode is checked first, but OnInputModeChanged never leaves both fields
            // set.
            if (_placementInputMode != null)
            {
                // The centre is the mean of the cells, with cell Y mapped to negative z. For
                // example, cells (2,3) and (4,5) sum to (6,0,-8) and divide to (3,0,-4). With no
                // cells the centre stays at the origin.
                var center = new Vector3();
                foreach (var cell in _placementInputMode.OccupiedCells)
                    center +=
                        new Vector3((float) cell.X, 0.0f, (float) -cell.Y);
                if (_placementInputMode.OccupiedCells.Count() > 0)
                    center /= _placementInputMode.OccupiedCells.Count();
                transform.position = center;
            }
            else if (_plantPlacementInputMode != null)
            {
                var plantCenter = new Vector3();
                foreach (var cell in _plantPlacementInputMode.OccupiedCells)
                    plantCenter +=
                        new Vector3((float) cell.X, 0.0f, (float) -cell.Y);
                if (_plantPlacementInputMode.OccupiedCells.Count() > 0)
                    plantCenter /= _plantPlacementInputMode.OccupiedCells.Count();
                transform.position = plantCenter;
            }
        }
    }
}
