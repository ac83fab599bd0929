/*
 * Decides whether an animal entity may be placed, and where. It checks its footprint against the
 * enclosures in the park. GetInvalidCells gathers the blocked cells and the reasons for the
 * current position: no enclosure underneath, the animal being needed for a running breeding in its
 * old enclosure, no enclosure anywhere able to host it, and whatever the enclosure underneath
 * reports. AnyInvalidCellsAt answers the same question for a candidate anchor cell by shifting the
 * whole footprint there. GetOccupiedCells exposes the footprint that both checks test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Park;

internal class AnimalPlacementModule : IPlacableModule
{
    /// <summary>
    /// The animal being placed; its Spatial footprint and EntityManager drive every check.
    /// </summary>
    readonly GameEntity _entity;

    public AnimalPlacementModule(GameEntity entity)
    {
        _entity = entity;
    }

    public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons) {
        var invalidCells = new List<Cell>();
        reasons = new List<NotPlacableReason>();
        // The out parameter is always created as a List here, so this cast is what lets later
        // steps append reasons to it.
        var resultList = (List<NotPlacableReason>)reasons;

        //Check for enclosure at or below
        var testEntity = _entity.Spatial.OccupiedCells
            .SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each, false)).FirstOrDefault(each => each.HasModule<EnclosureContainerModule>());

        // Without an enclosure under any footprint cell, the whole footprint is marked invalid;
        // the checks below still run so that every reason is reported.
        if (testEntity == null)
        {
            resultList.Add(NotPlacableReason.NoEnclosure);
            invalidCells.AddRange(_entity.Spatial.OccupiedCells);
        }

        var dp = _entity.GetModule<AnimalDataProvider>();
        //Animal can't be removed from another enclosure if it is needed for breeding
        if (dp.EnclosureEntity != null && dp.EnclosureEntity != testEntity)
        {
            var imods = dp.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectBreedingModule>();
            // Moving the animal to a different enclosure is blocked if any breeding module in its
            // current enclosure has a breeding that names this animal's Id as male or female.
            if (imods.Any(mod => mod.CurrentBreeding != null && (mod.CurrentBreeding.MaleId == dp.Id || mod.CurrentBreeding.FemaleId == dp.Id) ) )
            {
                resultList.Add(NotPlacableReason.NeededForBreeding);
                invalidCells.AddRange(_entity.Spatial.OccupiedCells);
            }
        }

        //Check for any enclosure to place in
        if (!_entity.EntityManager.GetEntitiesOfRendererLayer("GameObject").SelectMany(each => each.GetModules<EnclosureContainerModule>()).Any(each => each.CanHost(_entity)))
        {
            resultList.Add(NotPlacableReason.NoMatchingEnclosure);
            invalidCells.AddRange(_entity.Spatial.OccupiedCells);
        }

        // The enclosure found under the footprint adds its own invalid cells and reasons; the out
        // parameter is passed as false there.
        if (testEntity != null)
        {
            IEnumerable<NotPlacableReason> inner;
            invalidCells.AddRange(testEntity.GetModule<EnclosureContainerModule>().GetInvalidCells(_entity, out inner, false));
            resultList.AddRange(inner);
        }

        // Several checks can add the same footprint cells, so duplicates are removed; the reasons
        // list is not de-duplicated.
        invalidCells = invalidCells.Distinct().ToList();
        return invalidCells;
    }

    /// <summary>
    /// Returns true if placing the entity with its anchor at the given cell is not allowed.
    /// </summary>
    public bool AnyInvalidCellsAt(Cell cell) {

        // The offset from the current anchor shifts each footprint cell, e.g. anchor (3,4) and
        // candidate (5,4) give x=2, y=0, so footprint cell (3,5) is tested at (5,5).
        var x = cell.X - _entity.Spatial.Cell.X;
        var y = cell.Y - _entity.Spatial.Cell.Y;

        var enclosure = _entity.Spatial.OccupiedCells
            .SelectMany(each => _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(x, y), false)).FirstOrDefault(each => each.HasModule<EnclosureContainerModule>());

        if (enclosure == null)
            return true;
            
        //Is there anything else than enclosures at this cell
        foreach (var c in _entity.Spatial.OccupiedCells)
        {
            // Any other non-enclosure entity on the shifted cell counts as a blocker; the animal
            // itself is excluded so it does not block its own move.
            var test =
                _entity.EntityManager.GetNonGroundEntitiesAt(c.Translated(x, y), false)
                    .Where(each => !each.HasModule<EnclosureContainerModule>())
                    .Except(Enumerable.Repeat(_entity, 1));

            var path =
                ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager.IsBlocked(c.Translated(x, y));

            // Every shifted cell must lie within the inner cells of the first enclosure found, not
            // just on some enclosure.
            var notInside = !enclosure.GetModule<EnclosureContainerModule>().GetInnerCells().Contains(c.Translated(x, y));

            if (test.Any() || path || notInside)
            {
                return true;
            }

        }



        if (!enclosure.GetModule<EnclosureContainerModule>().CanHost(_entity))
        {
            return true;
        }

        return false;
    }

    public IEnumerable<Cell> GetOccupiedCells()
    {
        return _entity.Spatial.OccupiedCells;
    }
}
