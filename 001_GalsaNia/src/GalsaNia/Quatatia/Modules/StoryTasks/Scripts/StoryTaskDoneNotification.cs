/*
 * Backend notification for a finished story task. ProcessData copies the payload's task into
 * StoryTaskInfo. LateInit rewinds and replays the optional ShowAnimation from its first frame,
 * then refreshes the panel.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskDoneNotification : BackendNotification<StoryTaskNotificationData>
    {
        public StoryTaskViewModel StoryTaskInfo;
        public Animation ShowAnimation;

        protected override void ProcessData(StoryTaskNotificationData data)
        {
            base.ProcessData(data);
            StoryTaskInfo.StoryTask = data.StoryTask;
        }

        protected override void LateInit()
        {
            base.LateInit();
            if (ShowAnimation != null)
            {
                ShowAnimation.Rewind();
                ShowAnimation.Play();
            }
            StoryTaskInfo.Refresh();
        }
    }

}
