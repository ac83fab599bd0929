using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Placement rules for an object inside an enclosure (feeder, trough, barn): it must stand on
    /// the inner cells of the enclosure it belongs to, which must take its type, and not on another
    /// unit of that enclosure.
    /// </summary>
    public class EnclosureObjectPlacementModule : IPlacableModule
    {
        private readonly GameEntity _entity;

        public EnclosureObjectPlacementModule(GameEntity entity)
        {
            _entity = entity;
        }

        public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
        {
            var invalidCells = new List<Cell>();
            var reasonList = new List<NotPlacableReason>();
            reasons = reasonList;

            GameEntity enclosure = GetEnclosureAt(0, 0);
            if (enclosure == null)
            {
                reasonList.Add(NotPlacableReason.NoEnclosure);
                invalidCells.AddRange(_entity.Spatial.OccupiedCells);
                return invalidCells;
            }

            if (!IsOwnEnclosure(enclosure))
            {
                reasonList.Add(NotPlacableReason.EnclosureObjectFromOtherEnclosure);
                invalidCells.AddRange(_entity.Spatial.OccupiedCells);
            }

            IEnumerable<NotPlacableReason> inner;
            invalidCells.AddRange(enclosure.GetModule<EnclosureContainerModule>().GetInvalidCells(_entity, out inner, false));
            reasonList.AddRange(inner);

            return invalidCells.Distinct().ToList();
        }

        /// <summary>
        /// Tests a move whose anchor lands on cell; every occupied cell is shifted by the anchor's offset.
        /// </summary>
        public bool AnyInvalidCellsAt(Cell cell)
        {
            int x = cell.X - _entity.Spatial.Cell.X;
            int y = cell.Y - _entity.Spatial.Cell.Y;

            GameEntity enclosure = GetEnclosureAt(x, y);
            if (enclosure == null || !IsOwnEnclosure(enclosure))
            {
                return true;
            }

            var container = enclosure.GetModule<EnclosureContainerModule>();
            CellSet innerCells = container.GetInnerCells();
            foreach (Cell occupied in _entity.Spatial.OccupiedCells)
            {
                Cell target = occupied.Translated(x, y);
                bool taken = _entity.EntityManager.GetNonGroundEntitiesAt(target, false)
                    .Any(each => each != _entity && !each.HasModule<EnclosureContainerModule>());
                if (taken || !innerCells.Contains(target))
                {
                    return true;
                }
            }

            return !container.CanHostType(_entity);
        }

        public IEnumerable<Cell> GetOccupiedCells()
        {
            return _entity.Spatial.OccupiedCells;
        }

        private GameEntity GetEnclosureAt(int x, int y)
        {
            return _entity.Spatial.OccupiedCells
                .SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(x, y), false))
                .FirstOrDefault(each => each.HasModule<EnclosureContainerModule>());
        }

        /// <summary>
        /// An object placed before belongs to the enclosure it stands in and may not move to another.
        /// </summary>
        private bool IsOwnEnclosure(GameEntity enclosure)
        {
            GameEntity own = _entity.GetModule<EnclosureObjectDataProvider>().EnclosureEntity;
            return own == null || own == enclosure;
        }
    }
}
