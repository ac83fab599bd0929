/*
 * Input mode for placing an employee on a job or on walkable ground. Start freezes the employee's
 * agent, remembers its cell and shows the grid, validity markers and arrows. Clicks and selections
 * pick an assignment module or ground and publish the Confirm and Cancel buttons over the message
 * bus. Commit assigns to the chosen module or sends the employee to the chosen ground. Cancel
 * returns the employee to the start cell. Both hide the markers and let the agent move again, and
 * MoveTo keeps the employee inside the park bounds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Employees.Assignment;


namespace GalsaNia.Quatatia.Modules.Employees
{
    public class EmployeeAssignmentInputMode : MoveEntityInputMode
    {
        private EmployeeDataProvider _employee;
        private Cell _startPosition;
        /// <summary>
        /// Module that accepted the employee in the last selection. It is cleared at every click
        /// and selection.
        /// </summary>
        private IWorkerAssignmentModule _selectedAssignment;
        private IInstanceManager _instanceManager;
        /// <summary>
        /// Path ground picked by clicking an empty cell. Commit uses it only when no assignment is
        /// selected.
        /// </summary>
        private GameEntity _selectedGround;
        /// <summary>
        /// OnClicked sets this just before calling OnEntitySelected so that the selection does not
        /// move the employee. OnEntitySelected resets it at its end.
        /// </summary>
        private bool _clicked = false;

        public EmployeeAssignmentInputMode(EmployeeDataProvider employee, bool drag, IInstanceManager instanceManager)
                                           :base(employee.Owner, drag)
        {
            _employee = employee;
            _instanceManager = instanceManager;
        }

        public override void Start()
        {
            base.Start();
            ShowGrid();
            RenewInvalidCells();
            RenewArrows();
            // Recorded after base.Start so that Cancel and PostStart can return the employee here.
            // Agent movement stays off until Cancel or Commit.
            _startPosition = _employee.Owner.Spatial.Cell;
            _employee.Owner.GetModule<AgentModule>().MayMove = false;
        }

        protected override void PostStart()
        {
            _employee.Owner.Spatial.MoveTo(_startPosition);
        }

        protected override void CancelInternal()
        {
            _started = false;
            ClearInValidCells();
            ClearArrows();
            HideGrid();
            _employee.Owner.Spatial.MoveTo(_startPosition);
            _employee.Owner.GetModule<AgentModule>().MayMove = true;
        }

        protected override void CommitInternal()
        {
            _started = false;
            ClearInValidCells();
            ClearArrows();
            HideGrid();

            //assign employee (and move)
            if(_selectedAssignment != null)
            {
                _selectedAssignment.Assign(_employee.Data);
            }
            else if(_selectedGround != null)
            {
                // An employee that already has a job is unassigned with the ground cell as its
                // destination. Otherwise it is simply moved there.
                if(_employee.Data.Assignment != null)
                    _employee.Data.Assignment.Unassign(_employee.Data, _selectedGround.Spatial.Cell);
                else
                    _employee.Owner.Spatial.MoveTo(_selectedGround.Spatial.Cell);
            }

            // Movement is re-enabled only while the employee still has an Owner.
            if(_employee.Owner != null)
                _employee.Owner.GetModule<AgentModule>().MayMove = true;
        }

        public override void OnClicked(Cell cell)
        {
            base.OnClicked(cell);

            _selectedAssignment = null;

            var availableButtons = PlacementButtonTypes.Cancel;

            // Ground is looked up on even coordinates, so cell (5,8) maps to (4,8) and (7,3) maps
            // to (6,2).
            var groundEntity = _instanceManager.Own.EntityManager.GetGroundEntity(Cell.GetCell(cell.X - (cell.X % 2) , cell.Y - (cell.Y % 2)));
            // Only ground with a PathUnblockerModule counts as a target and enables Confirm. Any
            // other ground is dropped.
            if(groundEntity != null && groundEntity.HasModule<PathUnblockerModule>())
            {
                availableButtons |= PlacementButtonTypes.Confirm;
            }
            else
            {
                groundEntity = null;
            }

            //look for assignments first
            var entities = _instanceManager.Own.EntityManager.GetNonGroundEntitiesAt(cell, true);
            // Entities on the cell take precedence over ground. The first one is handled as a
            // selection without moving the employee.
            if(entities.Count() > 0)
            {
                _clicked = true;
                OnEntitySelected(entities.First());
            }
            else
            {
                _selectedGround = groundEntity;
                _bus.Publish(new SetPlacementButtonActiveMessage(this, availableButtons));
            }

            // This publishes the button state again, based on the employee's current cell, after
            // the messages above.
            RenewInvalidCells();
        }

        public override void OnEntitySelected(GameEntity entity)
        {
            if(entity == null)
                return;

            Logger.Log("Entity Selected", LogLevel.DEBUG);
            base.OnEntitySelected(entity);

            _selectedAssignment = null;
            _selectedGround = null;
            // Starts with only Cancel. Confirm is added once a module accepts.
            _bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Cancel));

            var target = entity.Spatial.Cell;

            //check if it is a valid assignment target
            var modules = entity.GetModules<IWorkerAssignmentModule>();
            HasJobResultType cause = null;
            IWorkerAssignmentModule lastCheckedModule = null;
            // The first module returning Accept becomes the target, and its preview cell becomes
            // the destination. Otherwise the last rejection is kept. If A rejects and B accepts, B
            // is chosen and nothing is shown. If both reject, B's cause is visualised.
            foreach(var module in modules)
            {
                UnityEngine.Debug.Log(module);
                var tmpCause = module.CouldAccept(_employee);
                if(tmpCause == HasJobResultType.Accept)
                {
                    _selectedAssignment = module;
                    _bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Confirm | PlacementButtonTypes.Cancel));
                    target = module.GetPreviewCell();
                    cause = null;
                    lastCheckedModule = null;
                    break;
                }
                cause = tmpCause;
                lastCheckedModule = module;
            }
            if(lastCheckedModule != null)
            {
                lastCheckedModule.VisualiseCause(cause, _employee);
            }

            if(!_clicked)
                MoveTo(target);

            _clicked = false;
        }

        /// <summary>
        /// Clamps the target so the employee's bounds stay inside the park rectangle from (cell_x,
        /// cell_y) to (cell_x + cell_width, cell_y + cell_height), offset by the coordinates of
        /// Cell.GetCell(0, 0).
        /// </summary>
        protected override void MoveTo(Cell moveTarget)
        {
            var cell = _parkManager.ParkData;
            
            var minX = cell.cell_x;
            var minY = cell.cell_y;
            var maxX = cell.cell_width +  cell.cell_x ;
            var maxY = cell.cell_height + cell.cell_y ;

            var modifyer = Cell.GetCell(0, 0);

            // For example, with that offset at zero, a park x range of 10 to 30 and a width of 2,
            // a target X of 29 becomes 28, because 29 + 2 exceeds 30.
            int x = (moveTarget.X + Entity.Spatial.OccupiedCells.Bounds.Width  + modifyer.X <= maxX) ?
                    moveTarget.X : (maxX - Entity.Spatial.OccupiedCells.Bounds.Width  - modifyer.X);

            int y = (moveTarget.Y + Entity.Spatial.OccupiedCells.Bounds.Height + modifyer.Y <= maxY) ? 
                    moveTarget.Y : (maxY - Entity.Spatial.OccupiedCells.Bounds.Height  - modifyer.Y);

            // The minimum is applied last, so it wins when the park is narrower than the employee.
            x =  (x + modifyer.X >= minX) ? x : (minX - modifyer.X );
            y = ( y + modifyer.Y >= minY) ? y : (minY - modifyer.Y );

            moveTarget = Cell.GetCell(x, y);
            Logger.Log("MoveTo: " + moveTarget.ToString(), LogLevel.DEBUG);
            _entity.Spatial.MoveTo(moveTarget);
            RenewInvalidCells();
            RenewArrows();
        }

        public override void SetDown(bool down, Cell cell)
        {
            base.SetDown(down, cell);
            UnityEngine.Debug.Log("SetDown");
            // A press is handled as a click on that cell.
            OnClicked(cell);
        }

        protected override void RenewInvalidCells()
        {
            bool isValidAssignment = false;
            // Uses the ground under the employee's cell, snapped to even coordinates as in
            // OnClicked.
            GameEntity entityBelow = _instanceManager.Own.EntityManager.GetGroundEntity(Cell.GetCell(
                _entity.Spatial.Cell.X - (_entity.Spatial.Cell.X % 2) , _entity.Spatial.Cell.Y - (_entity.Spatial.Cell.Y % 2)));

            // Only the first entity on the cell is tested, the same one OnClicked selects.
            var assignment = _entity.EntityManager.GetNonGroundEntitiesAt(_entity.Spatial.Cell, true).FirstOrDefault();
            if(assignment != null)
            {
                var modules = assignment.GetModules<IWorkerAssignmentModule>();
                foreach(var module in modules)
                {

                    var tmpCause = module.CouldAccept(_employee);
                    if(tmpCause == HasJobResultType.Accept)
                    {
                        isValidAssignment = true;
                        break;
                    }
                }
            }
            // A cell is valid when an entity there accepts the employee or the ground below is a
            // path.
            bool isOnGround = isValidAssignment || (entityBelow != null && entityBelow.HasModule<PathUnblockerModule>());


            //valid cells messages
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            if(isOnGround)
            {
                // Each branch also publishes an empty set for the other kind, which clears stale
                // markers.
                bus.Publish(new ShowValidCellsMessage(this, OccupiedCells));
                bus.Publish(new ShowInvalidCellsMessage(this, Enumerable.Empty<Cell>()));
            }
            else
            {
                bus.Publish(new ShowInvalidCellsMessage(this, OccupiedCells));
                bus.Publish(new ShowValidCellsMessage(this, Enumerable.Empty<Cell>()));
            }
            ShowPlacementButtons(!isOnGround);
        }

        override protected void ShowPlacementButtons(bool invalid)
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            if(invalid)
            {
                bus.Publish(new SetPlacementButtonActiveMessage(this, PlacementButtonTypes.Cancel));
            }
            else
            {
                bus.Publish(new SetPlacementButtonActiveMessage(this,
                                                                PlacementButtonTypes.Confirm |
                                                                PlacementButtonTypes.Cancel));
            }
        }

        public override void RenewArrows()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowMoveArrowsMessage(this, OccupiedCells));
        }

        public override bool IsHotZone(Cell cell)
        {
            // A squared distance of exactly 4 still counts, so a cell two steps away in a line (4)
            // is hot but one at (2,1) (5) is not.
            return _entity.Spatial.Cell.DistanceSqr(cell) <= 4.01d;
        }

        public override IEnumerable<Cell> OccupiedCells
        {
            get
            {
               // Reports only the employee's current cell, which the markers and arrows use.
               return new Cell[] {_entity.Spatial.Cell};
            }
        }
    }
}
