/*
 * Supplies a scrolling message for a production building. Its text is the remaining time of the
 * module's next finishing slot, and its position is the centre of the building's occupied cells.
 * Calling End raises the Kill event for subscribers.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
	public class ProductionModuleTimeStateProvider : IScrollingMessageStateProvider{
		private readonly ProductionEntityModule _subject;

	    public ProductionModuleTimeStateProvider(ProductionEntityModule subject)
		{
			_subject = subject;
		}

        event EventHandler IScrollingMessageStateProvider.Kill
        {
            add { KillInvoker += value; }
            remove { KillInvoker -= value; }
        }

        private event EventHandler KillInvoker;

	    public string Text {
	        // Shows nothing while the module has no next finishing slot.
	        get { return _subject.NextFinishingSlot != null ? DateUtils.timeSpanString(_subject.NextFinishingSlot.CompletionTime.GetRemainingSeconds()) : string.Empty; }
	    }

	    public Cell Cell {
	        get { return _subject.Owner.Spatial.Cell; }
	    }

		public Vector3 WorldPosition {
            get
            {
                var worldPosition = new Vector3();
                foreach (var cell in _subject.Owner.Spatial.OccupiedCells)
                {
                    // Each cell adds its centre, with grid Y mapped to negative world Z, and
                    // averaging gives the footprint centre: cells (0,0) and (1,0) give (1, 0,
                    // -0.5).
                    worldPosition += new Vector3(cell.X + 0.5f, 0, -cell.Y - 0.5f);
                }
                worldPosition /= _subject.Owner.Spatial.OccupiedCells.Count();
                return worldPosition;
            }
	    }

        protected virtual void OnKill()
        {
            var handler = KillInvoker;
            if (handler != null) handler(this, EventArgs.Empty);
        }

	    public void End()
	    {
	        OnKill();
	    }
	}
}
