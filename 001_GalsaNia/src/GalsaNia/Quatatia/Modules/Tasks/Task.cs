/*
 * Base task that tracks numeric progress toward a target offset by a start count and announces
 * progress and fulfilment through events. Triggers added with AddTrigger call back into OnTrigger,
 * which asks Evaluate for a new value. The default adds one per trigger, and subclasses can return
 * an absolute value instead. UpdateProgress sets progress directly, and Done detaches every
 * trigger.
 */
using System;
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class Task : ITask
    {
        public event TaskProgress OnTaskProgress;
        public event TaskFullfilled OnTaskFullfilled;

        private float _target;
        private float _startCount;
        private float _currentProgress;
        private List<ITaskTrigger> _triggerList;

        public string TaskString { get; set; }

        public Task(float target, float startCount, float startProgress)
        {
            _target = target;
            IsFinished = false;
            _startCount = startCount;
            // Progress is stored absolute, including the start count; e.g. target 5, start count 3
            // and start progress 1 give 4, ProgressText 1/5, and fulfilment at 8.
            _currentProgress = startCount + startProgress;
            _triggerList = new List<ITaskTrigger>();
        }

        public string ProgressText
        {
            get { return (_currentProgress - _startCount) + "/" + _target; }
        }
        public float Target { get { return _target; } }

        /// <summary>
        /// Progress less the start count, as ProgressText shows it, divided by the target; a zero
        /// target gives infinity or NaN.
        /// </summary>
        public float ProgressPercent { get { return (CurrentProgress - _startCount) / Target; } }

        public DoTaskAction Action { get; set; }

        public float CurrentProgress
        {
            get { return _currentProgress; }
        }

        public bool IsFinished { get; set; }

        public ITaskIconProvider IconProvider { get; set; }

        public void AddTrigger(ITaskTrigger trigger)
        {
            // Overwrites the trigger's callback, so a trigger reports only to the task that added
            // it last.
            trigger.OnTrigger = OnTrigger;
            _triggerList.Add(trigger);
        }

        public void Done()
        {            
            foreach (ITaskTrigger trigger in _triggerList)
            {
                if (trigger == null)
                    continue;
                trigger.Remove();
            }
            _triggerList.Clear();
        }

        private void OnTrigger()
        {
            float newProgress = Evaluate();
            // Progress only rises here; a lower evaluated value is ignored.
            if (newProgress > _currentProgress)
            {
                _currentProgress = newProgress;
                FireProgress();
            }
            // Fulfilment fires once per finish, since FireFulfilled sets IsFinished, and it
            // compares the evaluated value rather than the stored progress.
            if (!IsFinished && newProgress >= _target+_startCount)
            {
                FireFulfilled();
            }
        }

        protected virtual float Evaluate()
        {
            return _currentProgress + 1;
        }

        public void UpdateProgress(float newProgress)
        {
            // Unlike OnTrigger, this accepts lower values, clears IsFinished, and fires fulfilment
            // on every call at or above the threshold.
            IsFinished = false;
            if (newProgress != _currentProgress)
            {
                _currentProgress = newProgress;
                FireProgress();
            }
            
            if (_currentProgress >= _target + _startCount)
            {
                FireFulfilled();
            }
        }

        private void FireFulfilled()
        {
            // Set before the event so handlers already see the task as finished.
            IsFinished = true;
            if (OnTaskFullfilled != null)
                OnTaskFullfilled(this, new TaskEventArgs(this));
        }

        private void FireProgress()
        {
            if (OnTaskProgress != null)
                OnTaskProgress(this, new TaskEventArgs(this));
        }

        public void DoAction()
        {
            if (Action != null)
            {
                Action(this);
            }
        }
    }
}
