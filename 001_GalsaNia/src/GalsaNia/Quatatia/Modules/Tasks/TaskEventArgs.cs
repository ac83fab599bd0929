/*
 * Event arguments carrying an ITask; Task passes itself with its progress and fulfilment events.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(ITask task)
        {
            this.Task = task;
        }

        public ITask Task { get; set; }
    }
}
