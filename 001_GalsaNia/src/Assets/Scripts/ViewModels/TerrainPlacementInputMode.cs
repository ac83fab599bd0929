/*
 * Runs the same 2x2 block placement as PathPlacementInputMode, but previews, restores and commits
 * terrain ids instead of path ids. Hover, press, snapping, overlays and the server wait are all
 * inherited. Only the id lookups, the commit and the restart are replaced, and the commit has no
 * node-count check.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Entities;

namespace Assets.Scripts.ViewModels
{
    public class TerrainPlacementInputMode : PathPlacementInputMode
    {
        public TerrainPlacementInputMode(ICard card, Cell[] prevCells = null) : base(card, prevCells)
        {
            // Replaces the path id set by the base constructor with the terrain id derived from
            // the card id.
            _pathId = _pathManager.GetTerrainId(card.Id);
        }

        protected override void CommitInternal()
        {
            WaitingForServerConfirmation = true;
            if (_toAdd.Count > 0)
            {
                // Pending cells go to the terrain commit, with this mode as the receiver of the
                // server's answer.
                _pathManager.CommitTerrainChanges(_toAdd, this, false);
            }
            else
            {
                // With nothing pending, ServerCanceled ends the wait at once.
                ServerCanceled();
            }
        }

        protected override void CancelInternal()
        {
            foreach (Cell cell in _oldValues.Keys)
            {
                // Restores each block's previous terrain id, rebuilding the block from its origin
                // key.
                _pathManager.ResetTerrainPreview(PathPlacementInputMode.GetCellSet(cell), _oldValues[cell]);
            }

            ClearArrows();
            ClearInValidCells();
            HideGrid();
        }

        /// <summary>
        /// Restarts as a terrain mode so that continued placement keeps using terrain ids.
        /// </summary>
        protected override void RestartPlacement()
        {
            //Function call prevents infinite loop due to recursion of start action notification
            ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(new TerrainPlacementInputMode(_card, new Cell[] { _toAdd.FirstOrDefault(), _prevCells[0] }));
        }

        protected override void ConditionallyRemoveSet(IList<Cell> cells)
        {
            if (!cells.Any())
            {
                return;
            }

            if (!_toAdd.Contains(cells.First()))
            {
                return;
            }

            // A block is undone only if it is pending and still shows this mode's terrain id.
            if (_pathManager.GetTerrainId(cells.First()) != _pathId)
            {
                return;
            }

            foreach (Cell cell in cells)
            {
                _toAdd.Remove(cell);
            }

            _pathManager.ResetTerrainPreview(cells, _oldValues[cells.First()]);
            _oldValues.Remove(cells.First());
        }

        protected override void ConditionallyAddSet(IList<Cell> cells)
        {
            if (!cells.Any())
            {
                return;
            }

            if (_card.Count == 0)
            {
                return;
            }

            if (_toAdd.Contains(cells.First()))
            {
                return;
            }

            if (_pathManager.GetTerrainId(cells.First()) == _pathId)
            {
                return;
            }

            // Unlike the path version, no node count is refreshed here, since this CommitInternal
            // does not check it.
            _oldValues.Add(cells.First(), _pathManager.GetTerrainId(cells.First()));
            foreach (Cell cell in cells)
            {
                _toAdd.Add(cell);
            }

            _pathManager.SetTerrainPreview(cells, _pathId);
        }
    }
}
