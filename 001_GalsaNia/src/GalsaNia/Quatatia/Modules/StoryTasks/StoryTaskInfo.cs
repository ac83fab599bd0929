/*
 * Groups one story task with the player's subtasks for it and derives the task's completion and
 * read state from those subtasks.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.StoryTasks 
{
    public class StoryTaskInfo
    {
        public IStoryTask Task { get; set; }

        public IEnumerable<VOUserStorySubTask> SubTasks { get; set; }

        /// <summary>
        /// True only when every subtask reports IsFinished; an empty subtask list counts as
        /// fulfilled.
        /// </summary>
        public bool IsFullfilled()
        {
            var done = true;
            foreach (var subtask in SubTasks)
            {
                if (!subtask.IsFinished())
                {
                    done = false;
                    break;
                }
            }
            return done;
        }

        /// <summary>
        /// Read unless some subtask is both unfulfilled and unread, so fulfilled subtasks never
        /// make a task unread. Setting the value writes it to all subtasks, fulfilled or not.
        /// </summary>
        public bool Read
        {
            get 
            {
                foreach (var subTask in SubTasks)
                {
                    if (!subTask.WasFullfilled && !subTask.Read)
                    {
                        return false;
                    }
                }
                return true;
            }
            set 
            {
                foreach (var subtask in SubTasks)
                {
                    subtask.Read = value;
                }
            }
        }
    }
}
