/*
 * Runs the interactive placement of a card's entity on the park grid. The constructor builds the
 * entity from the card and may flip it. PostStart checks animal prerequisites and searches for a
 * valid starting cell. CommitInternal hands a valid placement to the entity's data provider.
 * DoPlacement finalizes the entity, commits changed terrain cells and, while the card still has
 * copies, starts a fresh instance of this mode that carries the last two placement cells, so the
 * next copy continues the pattern. CancelInternal removes the preview entity and restores the
 * previewed terrain.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Scripts;

namespace Assets.Scripts.ViewModels
{
    public class CardPlacementInputmode : MoveEntityInputMode, IStartPositionInputMode
    {
        protected readonly IFactoryManager _factoryManager;
        protected readonly IInputManager _inputManager;
        protected readonly ICardManager _cards;
        protected readonly ITutorialManager _tutorialManager;
        private ICard _placementCard;

        /// <summary>
        /// _prevCells[0] is the most recent placement cell and _prevCells[1] the one before it;
        /// PostStart extrapolates the next spot from their difference, and either entry may be
        /// null.
        /// </summary>
        protected Cell[] _prevCells = new Cell[2];

        /// <summary>
        /// drag, discardFirstInvalidMsg, placementSteps and removeTerrain go straight to the base
        /// class. flip mirrors the new entity, and previousCells replaces the default empty pair.
        /// The tutorial camera focus runs last because it may move the entity through CheckCell.
        /// </summary>
        public CardPlacementInputmode(ICard iCard, IFactoryManager factoryManager, bool drag, bool flip = false, bool discardFirstInvalidMsg = true, Cell[] previousCells = null, int placementSteps = 1, bool removeTerrain = false)
            : base(factoryManager.CreateNewEntityFromCard(iCard),
                drag, iCard, discardFirstInvalidMsg, placementSteps, removeTerrain)
        {
            Locked = false;
            _card = iCard;
            _factoryManager = factoryManager;
            _inputManager = ServiceLocator.Instance.GetService<IInputManager>();
            _cards = ServiceLocator.Instance.GetService<ICardManager>();
            _tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();
            if (flip)
            {
                Entity.Spatial.Flip();
            }
            if (previousCells != null)
            {
                _prevCells = previousCells;
            }

            FocusCameraInTutorial();
        }

        protected override void ServerCommit()
        {
            DoPlacement();

        }

        protected override void CommitInternal()
        {
            
            // A placement only reaches the commit path when no occupied cell is invalid; otherwise
            // the whole mode is cancelled rather than left open.
            if (!_placableModule.GetInvalidCells(out _invalidReasons).Any())
            {
                SetEnclosures();
                WaitingForServerConfirmation = true;
                Entity.GetModules<IGameEntityDataProvider>().First().CommitEntityCreation(this);
            }
            else
            {
                Cancel();
            }

        }


        /// <summary>
        /// Finalizes a placement: the entity moves to PlacedInEditBuffer and listeners are
        /// notified. With changeCells true, only terrain cells whose current id differs from the id
        /// recorded in _oldTerrainValues are committed, so previewed cells that ended unchanged are
        /// skipped.
        /// </summary>
        protected void DoPlacement(bool changeCells = true)
        {
            _started = false;
            ClearInValidCells();
            ClearArrows();
            Entity.CurrentState = GameEntityState.PlacedInEditBuffer;

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EntityStateChangedMessage(this, Entity));

            if (changeCells)
            {
                List<Cell> terrainCellsToCommit = new List<Cell>();
                foreach (Cell c in _oldTerrainValues.Keys)
                {
                    int newId = _pathManager.GetTerrainId(c);
                    if (newId != _oldTerrainValues[c])
                    {
                        terrainCellsToCommit.Add(c);
                    }
                }
                if (terrainCellsToCommit.Count > 0)
                {
                    _pathManager.CommitTerrainChanges(terrainCellsToCommit);
                }
            }

            //need extra handling here because we want to enter another placable object mode after we are done

            int maxWidth = int.MinValue;
            int maxHeigt = int.MinValue;
            // While the card still has copies, the camera focuses one column past the footprint's
            // largest X, on the anchor's row, and a new placement mode starts; e.g. occupied X
            // values 4 to 6 give focus X 7. With no copies left the grid is hidden instead.
            if (_card.Count > 0)
            {
                foreach (Cell c in Entity.Spatial.OccupiedCells)
                {
                    maxWidth = System.Math.Max(maxWidth, c.X);
                    maxHeigt = System.Math.Max(maxHeigt, c.Y);
                }

                maxHeigt++;
                maxWidth++;
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(maxWidth, Entity.Spatial.Cell.Y), this));
                RestartAfterCommit();
            }
            else
            {
                HideGrid();
            }
            // Published on both branches, with the entity's anchor cell.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new PlacementFinishedMessage(this, Cell.GetCell(Entity.Spatial.Cell.X, Entity.Spatial.Cell.Y)));
        }

        /// <summary>
        /// Starts a new placement mode for the same card without drag, keeping the flip and
        /// terrain-removal settings. Its history is this anchor cell followed by the previous
        /// latest cell, so the oldest entry drops out.
        /// </summary>
        protected virtual void RestartAfterCommit()
        {
            IInputManager m = ServiceLocator.Instance.GetService<IInputManager>();
            Cell[] prevCells = { Entity.Spatial.Cell, _prevCells[0] };
            m.StartInputMode(new CardPlacementInputmode(_card, _factoryManager, false, Entity.Spatial.Flipped, true, prevCells, 1, _removeTerrain));
        }

        protected override void CancelInternal()
        {
            _started = false;
            ClearInValidCells();
            ClearArrows();
            HideGrid();


            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideContextMenuMessage(this, Entity));
            EntityManager.RemoveEntity(Entity);

            // Each previewed terrain cell is reset to the id recorded before the preview, one cell
            // per call.
            foreach (Cell c in _oldTerrainValues.Keys)
            {
                _pathManager.ResetTerrainPreview(new Cell[] { c }, _oldTerrainValues[c]);
            }
        }

        protected override void PostStart()
        {
            if (Entity == null || Entity.Spatial == null)
            {
                return;
            }

            // An animal with no enclosure that can take it stops the mode as cancelled and gets
            // the shop popup, returning before base.PostStart runs.
            if (Entity.HasModule<AnimalDataProvider>())
            {
                if (!CanPlaceAnimal(Entity.GetModule<AnimalDataProvider>()))
                {
                    _inputManager.StopInputMode(InputModeStop.Cancel);
                    ShowPopupEnclosureNotFound();
                    return;
                }
            }

            base.PostStart();

            // Search origin is the latest placement cell. For a first placement whose current
            // position is invalid, it is the entity's own cell instead; a first placement at a
            // valid position keeps that position and stops here.
            var cell = _prevCells[0];
            if (cell == null && _placableModule != null)
            {
                if (_placableModule.GetInvalidCells(out _invalidReasons).Any())
                {
                    cell = Entity.Spatial.Cell;
                }
                else
                {
                    return;
                }
            }

            Cell next = null;
            // With two previous placements the same step is repeated, but not when the step is
            // larger than the footprint in either axis. E.g. previous cells (6,2) then (4,2) with
            // width 2 give a step of 2, which is not larger than 2, so (8,2) is tried.
            if (_prevCells[0] != null && _prevCells[1] != null)
            {
                int diffX = _prevCells[0].X - _prevCells[1].X;
                int diffY = _prevCells[0].Y - _prevCells[1].Y;

                if (System.Math.Abs(diffX) > Entity.Spatial.OccupiedCells.Bounds.Width
                    || System.Math.Abs(diffY) > Entity.Spatial.OccupiedCells.Bounds.Height)
                {
                    next = null;
                }
                else
                {
                    next = Cell.GetCell(_prevCells[0].X + diffX, _prevCells[0].Y + diffY);
                }
            }

            if (next != null && CheckCell(next))
            {
                return;
            }
            // Fallback offsets are tried in the order +X, +Y, -X, -Y, then the four diagonals.
            // Each is scaled by the footprint size so the candidates sit right next to the origin
            // footprint; e.g. a 2 by 3 footprint at (5,5) first tries (7,5).
            Cell[] neighbourCells = { Cell.GetCell(1, 0), Cell.GetCell(0, 1), Cell.GetCell(-1, 0), Cell.GetCell(0, -1), Cell.GetCell(1, 1), Cell.GetCell(-1, 1), Cell.GetCell(-1, -1), Cell.GetCell(1, -1) };

            foreach (Cell c in neighbourCells)
            {
                if (CheckCell(Cell.GetCell(c.X * Entity.Spatial.OccupiedCells.Bounds.Width + cell.X, c.Y * Entity.Spatial.OccupiedCells.Bounds.Height + cell.Y)))
                {
                    return;
                }
            }
            //none cell is valid, well, so we cannot place it
            OnCurrentCellSet(cell, true);
            // The entity has just been moved back to the origin cell; its invalid cells are
            // redrawn and NoMatchingEnclosure is shown as the reason.
            RenewInvalidCells();
            ShowPlacementReasons(new NotPlacableReason[] { NotPlacableReason.NoMatchingEnclosure});

        }


        /// <summary>
        /// The shop button's filter relies on _placementCard, which CanPlaceAnimal sets just before
        /// this popup is shown.
        /// </summary>
        private void ShowPopupEnclosureNotFound()
        {
            NotificationConfig popupConfig = new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_yes_goto_shop"), OpenEnclosureShop,true),
                    new NotificationButton(Loca.Get("alert_button_not_now"), ClosePopup,true),
                },
                new StandardNotificationData()
                {
                    Card = _card,
                    Content = Loca.Get("no_enclosure_notification_animal"),
                    Title = Loca.Get("no_enclosure_notification_title")
                });
            _bus.Publish(new ShowPopupMessage(this, popupConfig));
		}

		/// <summary>
		/// Opens the shop filtered to enclosure cards of _placementCard's category, which is either
		/// an enclosure that fits the animal's type or the animal's own card.
		/// </summary>
		private void OpenEnclosureShop( INotification not ) {
			var windowNavigationData = new ShopWindowAction() { Filter = new CardFilter( CardType.Enclosure , _placementCard.category) };
			_bus.Publish( new Navigate( this , typeof( ShopWindow ) , NavigateAction.Show, WindowMode.RessourcesUsable , windowNavigationData , true ) );
        }

        private void ClosePopup(INotification not ) {
            not.Close();
        } 


        /// <summary>
        /// Park input is unlocked first so a lock from an earlier mode never carries over. The
        /// active tutorial's name then picks a fixed focus cell, and some tutorials lock park input
        /// again.
        /// </summary>
        private void FocusCameraInTutorial()
        {
            ParkInputComponent.Instance.Locked = false;

            if (!_tutorialManager.InTutorial)
            {
                return;
            }

            if (_tutorialManager.GetActiveTutorial().Name == "tutorial_001")
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(8, 10),this));
                ParkInputComponent.Instance.Locked = true;
                
            }
            else if (_tutorialManager.GetActiveTutorial().Name == "tutorial_002")
            {
                // Candidates are tried in order, and CheckCell also moves the entity to the first
                // valid one, which is then focused with input locked. If none is valid, nothing is
                // focused and input stays unlocked.
                Cell[] cells = { Cell.GetCell(10, 10),Cell.GetCell(12,10),Cell.GetCell(12,12),Cell.GetCell(14,12) };

                foreach (Cell c in cells)
                {
                    if (CheckCell(c))
                    {
                        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(c, this));
                        ParkInputComponent.Instance.Locked = true;
                        return;
                    }
                }
            }
            else if (_tutorialManager.GetActiveTutorial().Name == "tutorial_004")
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(0, 0), this));
                ParkInputComponent.Instance.Locked = true;
                
            }
            else if (_tutorialManager.GetActiveTutorial().Name == "tutorial_006")
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(8, 0), this));
            }

            else if (_tutorialManager.GetActiveTutorial().Name == "tutorial_007")
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new FocusMessage(Cell.GetCell(9, 3), this));
                
            }
        }

        /// <summary>
        /// Returns true on the first enclosure entity that can host the animal now. Otherwise it
        /// records the card of the first enclosure that accepts the animal's type but cannot host
        /// it, falling back to the animal's own card, and returns false.
        /// </summary>
        private bool CanPlaceAnimal(AnimalDataProvider animal)
        {
            EnclosureDataProvider matchingButNotFreeCard = null;
            if (animal != null)
            {
                foreach (GameEntity entity in animal.Owner.EntityManager.GetEntitiesOfType((GameEntityType)"enclosures"))
                {
                    EnclosureContainerModule enclosureModule = entity.GetModule<EnclosureContainerModule>();
                    if (enclosureModule.CanHost(animal.Owner))
                    {
                        return true;
                    }
                    else if (matchingButNotFreeCard == null && enclosureModule.CanHostType(animal.Owner))
                    {
                        matchingButNotFreeCard = entity.GetModule<EnclosureDataProvider>();
                    }
                }
            }
            if (matchingButNotFreeCard != null)
            {
                _placementCard = _cards.GetCard(matchingButNotFreeCard.Template.card_id);
            }
            else
            {
                _placementCard = _cards.GetCard(animal.CardId);
            }

            return false;

        }

        /// <summary>
        /// Rejects a cell where the entity would have invalid cells, or one outside 0..cell_width-1
        /// by 0..cell_height-1. On success it moves the entity there, so a true result is a side
        /// effect and not only a test.
        /// </summary>
        private bool CheckCell(Cell cell)
        {
            if (Entity.GetModule<IPlacableModule>().AnyInvalidCellsAt(cell) || cell.X >= _parkManager.ParkData.cell_width || cell.Y >= _parkManager.ParkData.cell_height || cell.X < 0 || cell.Y < 0)
            {
                return false;
            }
            OnCurrentCellSet(cell, true);
            return true;
        }

        /// <summary>
        /// Write-only; setting it moves the entity to the given cell.
        /// </summary>
        public Cell StartPosition
        {
            set
            {
                MoveTo(value);
            }
        }
    }
}
