/*
 * Adapts an ITimeProvider to the scrolling-message state provider. Text formats the remaining time
 * and WorldPosition places the overlay over the owner's footprint. End raises the interface's Kill
 * event through the private KillInvoker, so subscribers added via the interface receive it.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Helper;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class TimeStateProvider : IScrollingMessageStateProvider
    {
        private readonly ITimeProvider _subject;
        public TimeStateProvider(ITimeProvider subject)
        {
            _subject = subject;
        }

        event EventHandler IScrollingMessageStateProvider.Kill
        {
            add { KillInvoker += value; }
            remove { KillInvoker -= value; }
        }

        public string Text
        {
            get 
            {
                // Null is returned both when there is no completion time and once the remaining
                // seconds have reached zero.
                if (_subject.CompletionTime != null)
                {
                    //remaining seconds is > then 0 so we need to show
                    if(_subject.CompletionTime.GetRemainingSeconds() > 0)
                        return DateUtils.timeSpanString(_subject.CompletionTime.GetRemainingSeconds(), true);
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        public Cell Cell
        {
            get { return _subject.Owner.Spatial.Cell; }   
        }

        public Vector3 WorldPosition
        {
            get
            {
                if (_subject.Owner == null) //if the owner was destroyed (or isn't available at this moment), we don't display the overlay at this time
                    return Vector3.zero;
                else
                {
                    // Averages cell centres at a fixed height of 2, mapping grid Y to negative z.
                    // Cells (3,4) and (4,4) give (4, 2, -4.5).
                    var vector = new Vector3();
                    foreach (Cell cell in _subject.Owner.Spatial.OccupiedCells)
                    {
                        vector = vector + new Vector3(cell.X + 0.5f, 2f, -cell.Y - 0.5f);
                    }
                    return vector / _subject.Owner.Spatial.OccupiedCells.Count();  
                }
            }
        }
        private event EventHandler KillInvoker;

        protected virtual void OnKill()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave it null.
            EventHandler handler = KillInvoker;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void End()
        {
 	        OnKill();
        }
    }
}
