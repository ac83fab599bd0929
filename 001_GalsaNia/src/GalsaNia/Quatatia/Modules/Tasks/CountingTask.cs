/*
 * Task whose progress comes from an injected ITaskProgress: each trigger re-reads an absolute
 * value through Evaluate instead of adding one per trigger.
 */
namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class CountingTask : Task
    {
        private ITaskProgress _progressor;

        public CountingTask(float target, float startCount, float startProgress, ITaskProgress progressor)
            : base(target, startCount, startProgress)
        {
            _progressor = progressor;
        }

        protected override float Evaluate()
        {
            return _progressor.CalcProgress();
        }
    }
}
