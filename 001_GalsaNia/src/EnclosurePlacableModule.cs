/*
 * Decides which cells make an enclosure's footprint unplaceable by swapping the base module's rule
 * for a more lenient one. Cells that the path manager blocks still count, but animals, enclosure
 * objects and agents standing inside the footprint do not.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Park;

internal class EnclosurePlacableModule : GenericEntityPlacableModule
{
    public EnclosurePlacableModule(GameEntity entity) : base(entity)
    {
    }

    /// <summary>
    /// A current footprint cell is invalid when it is path-blocked or holds some other non-ground
    /// entity that has none of the three listed modules. For example, a cell holding only an animal
    /// passes, and one holding a bench without those modules fails.
    /// </summary>
    protected override IEnumerable<Cell> FindInvalidCells()
    {
        return _entity.Spatial.OccupiedCells.Where(
            each =>
                PathManager.IsBlocked(each) || _entity.EntityManager.GetNonGroundEntitiesAt(each, false).Where(
                    eachInner => !eachInner.HasModule(typeof(AnimalPlacementModule)) &&
                                !eachInner.HasModule(typeof(EnclosureObjectDataProvider)) &&
                                !eachInner.HasModule(typeof(AgentModule))).Except(Enumerable.Repeat(_entity, 1)).Any());
    }

    private IPathManager PathManager
    {
        get { return ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager; }
    }
}
