/*
 * Builds tasks from colon-separated task strings by asking the registered task handlers in order;
 * the last segment gives the numeric target. Handlers arrive either directly or through a
 * RegisterTaskHandlerMessage on the bus. Each created task keeps its string and gets an action
 * that parses the string again later to find a handler's task action. Icon providers are requested
 * from the handlers.
 */
using System;
using System.Collections.Generic;

using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class TaskFactory : ITaskFactory
    {

        private IMessageBus _bus;
        private List<ITaskHandler> _taskHandlers;

        public TaskFactory(IMessageBus bus)
        {
            _bus = bus;
            _taskHandlers = new List<ITaskHandler>(); 
            bus.Subscribe<RegisterTaskHandlerMessage>(RegisterTaskHandlerFromMessage);
        }

        private void RegisterTaskHandlerFromMessage(RegisterTaskHandlerMessage msg)
        {
            // The message sender must be an ITaskHandler; any other sender makes the cast throw.
            ITaskHandler taskHandler = (ITaskHandler)msg.Sender;
            _taskHandlers.Add(taskHandler);
        }

        public void RegisterTaskHandler(ITaskHandler handler)
        {
            _taskHandlers.Add(handler);
        }

        public ITask CreateFinishedTask(string task)
        {
            string[] param = task.Split(':');
            float target = ExtractTarget(param);
            return new FinishedTask(target);
        }

        public ITask CreateTask(string task, float startCount, float startProgress)
        {
            ITask newTask = null;
            string[] param = task.Split(':');
            string taskType = param[0];
            // For example build:12:3 gives type build and target 3.
            float target = ExtractTarget(param);

            foreach (ITaskHandler th in _taskHandlers)
            {
                // The first handler that returns a task wins; later handlers are not asked to
                // create it.
                newTask = th.CreateTask(taskType, param, startCount, startProgress, target);
                if (newTask != null)
                {
                    th.CreateImageProvider(newTask, taskType, param);
                    break;
                }
            }

            if (newTask != null)
            {
                newTask.TaskString = task;
                newTask.Action = CreateTaskAction;
                // Offers the task to every handler, including the one that created it.
                CreateImageProvider(newTask);
            }
            return newTask;
        }

        private void CreateTaskAction(ITask iTask)
        {
            Actions.ITaskAction action = null;
            string t = iTask.TaskString;
            // The action is resolved when it runs, so handlers registered after the task was
            // created can still supply it.
            string[] param = t.Split(':');
            string taskType = param[0];
            foreach (ITaskHandler th in _taskHandlers)
            {
                action = th.CreateTaskAction(taskType, param);
                if (action != null)
                    break;
            }
            if (action != null)
            {
                action.Do();
            }
        }

        private float ExtractTarget(string[] param)
        {
            // A last segment that is not a number makes float.Parse throw, and parsing follows the
            // current culture.
            return param.Length > 0 ? float.Parse(param[param.Length-1]) : 0;
        }

        private void CreateImageProvider(ITask iTask)
        {
            string t = iTask.TaskString;
            string[] param = t.Split(':');
            string taskType = param[0];
            foreach (ITaskHandler th in _taskHandlers)
            {
                th.CreateImageProvider(iTask,taskType,param);
            }          
        }
    }
}
