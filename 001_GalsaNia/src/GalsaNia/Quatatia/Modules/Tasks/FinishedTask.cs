/*
 * ITask that holds only a target and settable properties. Its trigger, progress and action methods
 * do nothing, and its progress values are always zero or empty.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    using Trigger;
    using TaskIconProvider;

    public class FinishedTask : ITask
    {
        private float _target;

        public FinishedTask(float target)
        {
            _target = target;
        }

        /// <summary>
        /// Declared to satisfy the interface; nothing in this class raises them.
        /// </summary>
        public event TaskProgress OnTaskProgress;
        public event TaskFullfilled OnTaskFullfilled;

        public float Target
        {
            get { return _target; }
        }

        public void AddTrigger(ITaskTrigger trigger)
        {
        }

        public void Done()
        {
        }

        public void UpdateProgress(float newProgress)
        {
        }

        public void DoAction()
        {
        }

        public string TaskString { get; set; }

        public DoTaskAction Action { get; set; }

        public float CurrentProgress
        {
            get { return 0f; }
        }

        public string ProgressText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Settable and false until assigned; nothing in this class changes it.
        /// </summary>
        public bool IsFinished { get; set; }

        public float ProgressPercent
        {
            get { return 0f; }
        }

        public ITaskIconProvider IconProvider { get; set; }
    }
}
