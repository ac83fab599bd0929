/*
 * Backend notification that copies the story task from its payload into the StoryTaskInfo panel in
 * ProcessData, then refreshes that panel in LateInit after base setup.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class FirstStoryTaskNotification : BackendNotification<StoryTaskNotificationData>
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
