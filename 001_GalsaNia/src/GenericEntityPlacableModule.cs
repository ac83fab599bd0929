/*
 * Works out which cells under a game entity's footprint clash with other entities or with
 * path-blocked cells. It caches the result together with the reasons for it. The cache is rebuilt
 * on every GetInvalidCells call and on each spatial move, flip or deform callback, except while
 * the entity is in the Placed state. AnyInvalidCellsAt tests a prospective cell directly without
 * touching the cache.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;

internal class GenericEntityPlacableModule : ISpatialStateListener, IPlacableModule
{
    protected readonly GameEntity _entity;

    private readonly List<Cell> _invalidCells;
    private readonly List<NotPlacableReason> _reasons;

    public GenericEntityPlacableModule(GameEntity entity)
    {
        _entity = entity;
        _invalidCells = new List<Cell>();
        _reasons = new List<NotPlacableReason>();
    }

    private void RenewInvalidCellsAndReasons()
    {
        // Only an entity being placed or moved gets its cached cells and reasons rebuilt; one
        // standing in the park keeps the previous results.
        if (_entity.CurrentState == GameEntityState.Placed) return;

        _reasons.Clear();
        _invalidCells.Clear();
        _invalidCells.AddRange(FindInvalidCells());
        if (_invalidCells.Any())
        {
            _reasons.Add(NotPlacableReason.PlaceOccupied);
        }
    }

    /// <summary>
    /// Hands out the cached lists themselves, so a caller that keeps them sees them cleared and
    /// refilled by later renewals.
    /// </summary>
    public IEnumerable<Cell> GetInvalidCells(out IEnumerable<NotPlacableReason> reasons)
    {
        RenewInvalidCellsAndReasons();
        reasons = _reasons;
        return _invalidCells;
    }

    protected virtual IEnumerable<Cell> FindInvalidCells()
    {
        return GetInvalidCells(null);
    }

    public bool AnyInvalidCellsAt(Cell cell)
    {
        return GetInvalidCells(cell).Count() > 0;
    }

    /// <summary>
    /// Shifts the whole footprint by the distance from the entity's anchor cell to pos. For
    /// example, anchor (5,5) and pos (7,4) give offsets (2,-1), so each occupied cell is tested one
    /// column right... Correction: each occupied cell is tested two columns right and one row down
    /// in Y. With pos null the offsets are 0 and the current footprint is tested.
    /// </summary>
    private IEnumerable<Cell> GetInvalidCells(Cell pos = null)
    {
        if (pos == null) pos = _entity.Spatial.Cell;
        int offsetX = pos.X - _entity.Spatial.Cell.X;
        int offsetY = pos.Y - _entity.Spatial.Cell.Y;
        var except = Enumerable.Repeat(_entity, 1);
        return _entity.Spatial.OccupiedCells.Where(
            each =>
                _entity.EntityManager.GetNonGroundEntitiesAt(each.Translated(offsetX, offsetY), true).Except(except).Any() ||
                ServiceLocator.Instance.GetService<IInstanceManager>().Own.PathManager.IsBlocked(each.Translated(offsetX, offsetY)));
    }

    public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
    {
        RenewInvalidCellsAndReasons();
    }

    public IEnumerable<Cell> GetOccupiedCells()
    {
        return _entity.Spatial.OccupiedCells;
    }
}
