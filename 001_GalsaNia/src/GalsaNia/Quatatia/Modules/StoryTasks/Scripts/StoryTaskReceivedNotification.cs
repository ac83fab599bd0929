/*
 * Backend notification for a newly received story task that copies the payload's task into
 * StoryTaskInfo in ProcessData and refreshes that panel in LateInit after base setup.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskReceivedNotification : BackendNotification<StoryTaskNotificationData>
    {
        public StoryTaskViewModel StoryTaskInfo;

        protected override void ProcessData(StoryTaskNotificationData data)
        {
            base.ProcessData(data);
            StoryTaskInfo.StoryTask = data.StoryTask;
        }

        protected override void LateInit()
        {
            base.LateInit();
            StoryTaskInfo.Refresh();
        }
    }

}
