/*
 * Builds an enclosure's fence from pieces supplied by the visual source by walking the entity's
 * inner rim cells. Rebuild clears the children, picks the rim cell with the smallest X (then Y)
 * and starts the walk at X+1 of that cell, heading in -X. At each step BuildupFrom tries an edge,
 * then an outer corner, then an inner corner; each placed piece removes the cells it covers and
 * recurses from where it ends. The walk stops once the set is empty or no piece fits. Flip, state
 * and deform messages for this entity trigger a rebuild, and their tokens are disposed in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

[RequireComponent(typeof(VisualGameEntityBinding))]
public class EnclosureInstanceRenderComponent : MonoBehaviour
{
    private VisualGameEntityBinding _entityBinding;
    private IEnclosureVisualSource _visualSource;
    /// <summary>
    /// Passed unchanged to every GetEdge, GetOuterCorner and GetInnerCorner call.
    /// </summary>
    public int Level;

    private List<MessageSubscriptionToken> _tokens;
    /// <summary>
    /// Static: fetched from the service locator by the first instance to start and reused by all
    /// later ones.
    /// </summary>
    private static IMessageBus _bus;

    public void Start()
    {
        this._entityBinding = this.GetComponent<VisualGameEntityBinding>();
        this._visualSource = this.GetComponentInParent<IEnclosureVisualSource>();
        this._tokens = new List<MessageSubscriptionToken>();

        if (_bus == null)
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        }
        // These handlers receive the messages for every entity and act only on this binding's
        // entity.
        this._tokens.Add(_bus.Subscribe<EntityFlippedMessage>(this.OnEntityFlipped));
        this._tokens.Add(_bus.Subscribe<EntityStateChangedMessage>(this.OnEntityStateChanged));
        this._tokens.Add(_bus.Subscribe<EntityDeformedMessage>(this.OnEntityDeformed));

        // Renderers are collected after Rebuild so they include the freshly created pieces, and
        // then set to 0.65 alpha.
        this.Rebuild();
        this._entityBinding.Renderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        this._entityBinding.SetRenderersAlphaValue(0.65f);
    }

    private void OnEntityFlipped(EntityFlippedMessage msg)
    {
        if (msg.Entity == this._entityBinding.Entity)
        {
            this.Rebuild();
        }
    }

    private void OnEntityStateChanged(EntityStateChangedMessage msg)
    {
        if (msg.Entity == this._entityBinding.Entity)
        {
            this.Rebuild();

            // For Flying only the alpha changes, to 0.75, and each renderer's RGB is kept; null
            // entries are skipped, which for Unity objects includes destroyed ones.
            if (msg.Entity.CurrentState == GameEntityState.Flying)
            {
                foreach (var renderer in this._entityBinding.Renderers)
                {
                    if (renderer != null)
                    {
                        renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.75f);
                    }
                }
            }
        }
    }

    private void OnEntityDeformed(EntityDeformedMessage msg)
    {
        if (msg.Entity == this._entityBinding.Entity)
        {
            this.Rebuild();
        }
    }

    private void OnDestroy()
    {
        // _tokens is created in Start, so it is null when the object is destroyed before Start
        // ran.
        if (_tokens == null)
        {
            return;
        }
        this._tokens.ForEach(t => t.Dispose());
        this._tokens.Clear();
    }

    private void Rebuild()
    {
        this.transform.DestroyChildren();

        // The walk begins beside the rim cell with the lowest X and, among those, the lowest Y, so
        // the first piece is placed at that corner of the rim.
        var rimCells = this._entityBinding.Entity.Spatial.LocalCells.GetInnerRimCells();
        var firstCell =
            rimCells.OrderBy(each => each.X)
                .ThenBy(each => each.Y)
                .First();

        rimCells = this.BuildupFrom(rimCells, Cell.GetCell(firstCell.X + 1, firstCell.Y), -1, 0);
        this._entityBinding.RenewVisualParts();

        // The breeding sign is reattached after every rebuild; passing false keeps its local
        // position, rotation and scale relative to this transform instead of its world pose.
        this._visualSource.GetBreedingSign().transform.SetParent(this.transform, false);
    }

    /// <summary>
    /// All three tries use the same cell and direction, in this order. A try returns the set
    /// unchanged when its cells are not all present. After a piece succeeds and recurses, the later
    /// tries still run at the original cell against the reduced set.
    /// </summary>
    private CellSet BuildupFrom(CellSet rimCells, Cell cell, int dx, int dy)
    {
        rimCells = this.ConditionallyAppendEdgeAndContinue(rimCells, cell, dx, dy);
        rimCells = this.ConditionallyAppendOuterCornerAndContinue(rimCells, cell, dx, dy);
        rimCells = this.ConditionallyAppendInnerCornerAndContinue(rimCells, cell, dx, dy);
        return rimCells;
    }

    private CellSet ConditionallyAppendInnerCornerAndContinue(CellSet rimCells, Cell cell, int dx, int dy)
    {
        if (!rimCells.Any())
        {
            return rimCells;
        }

        // An inner corner needs the two cells ahead (cell+d and cell+2d) and the two that follow
        // from cell+2d after turning right. With d=(-1,0), right is (0,-1), so from (5,5) the
        // check covers (4,5), (3,5), (3,4) and (3,3).
        var removableCorner1 = new[]
        {
            Cell.GetCell(cell.X + dx, cell.Y + dy),
            Cell.GetCell(cell.X + 2 * dx, cell.Y + 2 * dy),
            Cell.GetCell(cell.X + 2 * dx + GetRightRotatedDx(dx, dy), cell.Y + 2 * dy + GetRightRotatedDy(dx, dy)),
            Cell.GetCell(cell.X + 2 * dx + 2 * GetRightRotatedDx(dx, dy), cell.Y + 2 * dy + 2 * GetRightRotatedDy(dx, dy))
        };

        if (removableCorner1.Any(each => !rimCells.Contains(each)))
        {
            return rimCells;

        }

        // The starting cell is removed along with the four checked cells, though it is not part of
        // the check.
        rimCells.Remove(cell);
        foreach (var each in removableCorner1)
        {
            rimCells.Remove(each);
        }

        var innerCorner = _visualSource.GetInnerCorner(dx, dy, Level);
        innerCorner.transform.parent = this.transform;
        innerCorner.transform.localPosition = new Vector3(cell.X, 0, -cell.Y);

        // Continues from cell+2d+3r in the right-rotated direction; in the example above that is
        // (3,2), heading (0,-1).
        return
            this.BuildupFrom(
                rimCells,
                Cell.GetCell(cell.X + 2 * dx + 3 * GetRightRotatedDx(dx, dy), cell.Y + 2 * dy + 3 * GetRightRotatedDy(dx, dy)),
                GetRightRotatedDx(dx, dy),
                GetRightRotatedDy(dx, dy));
    }

    private CellSet ConditionallyAppendOuterCornerAndContinue(CellSet rimCells, Cell cell, int dx, int dy)
    {
        if (!rimCells.Any())
        {
            return rimCells;
        }

        // An outer corner needs only the next cell ahead and the cell to the left of it, and the
        // direction then turns left: left of (-1,0) is (0,1), and left of (0,1) is (1,0).
        var removableCorner0 = new[]
        {
            Cell.GetCell(cell.X + dx, cell.Y + dy),
            Cell.GetCell(cell.X + dx + GetLeftRotatedDx(dx, dy), cell.Y + dy + GetLeftRotatedDy(dx, dy))
        };

        if (removableCorner0.Any(each => !rimCells.Contains(each)))
        {
            return rimCells;
        }

        rimCells.Remove(cell);
        foreach (var each in removableCorner0)
        {
            rimCells.Remove(each);
        }

        var outerCorner = _visualSource.GetOuterCorner(dx, dy, Level);
        outerCorner.transform.parent = this.transform;

        outerCorner.transform.localPosition = new Vector3(cell.X, 0, -cell.Y);

        // Continues from cell+d+2·left, heading left. Worked start: with the first rim cell at
        // (0,0), the walk begins at (1,0) heading (-1,0). The edge test fails because (-1,0) lies
        // left of the rim. If (0,0) and (0,1) are rim cells, this corner removes (1,0), (0,0) and
        // (0,1) and goes on from (0,2) heading (0,1).
        return
            this.BuildupFrom(
                rimCells,
                Cell.GetCell(cell.X + dx + 2 * GetLeftRotatedDx(dx, dy), cell.Y + dy + 2 * GetLeftRotatedDy(dx, dy)),
                GetLeftRotatedDx(dx, dy),
                GetLeftRotatedDy(dx, dy));
    }

    private CellSet ConditionallyAppendEdgeAndContinue(CellSet rimCells, Cell cell, int dx, int dy, bool inner = false)
    {
        if (!rimCells.Any())
        {
            return rimCells;
        }

        // An edge spans four cells in a straight line, from cell through cell+3d, and all four
        // must still be in the set.
        for (var i = 0; i <= 3; i++)
        {
            if (!rimCells.Contains(Cell.GetCell(cell.X + dx * i, cell.Y + dy* i)))
            {
                return rimCells;
            }
        }

        for (var i = 0; i <= 3; i++)
        {
            rimCells.Remove(Cell.GetCell(cell.X + dx * i, cell.Y + dy * i));
        }

        var edge = _visualSource.GetEdge(dx, dy, Level);
        edge.transform.parent = this.transform;
        // Each piece sits at the cell where its try started; grid Y maps to negative local Z.
        edge.transform.localPosition = new Vector3(cell.X, 0, -cell.Y);

        // The next step starts at cell+4d, directly after the removed run, and keeps the same
        // direction.
        return BuildupFrom(rimCells, Cell.GetCell(cell.X + dx*4, cell.Y + dy*4), dx, dy);
    }

    /// <summary>
    /// These helpers turn a direction a quarter turn: left maps (dx,dy) to (dy,-dx) and right maps
    /// it to (-dy,dx). For a non-axis input such as (1,1), both components come out 0.
    /// </summary>
    private static int GetLeftRotatedDx(int dx, int dy)
    {
        return dx == 0 ? dy : 0;
    }

    private static int GetRightRotatedDx(int dx, int dy)
    {
        return dx == 0 ? -dy : 0;
    }

    private static int GetLeftRotatedDy(int dx, int dy)
    {
        return dy == 0 ? -dx : 0;
    }

    private static int GetRightRotatedDy(int dx, int dy)
    {
        return dy == 0 ? dx : 0;
    }
}
