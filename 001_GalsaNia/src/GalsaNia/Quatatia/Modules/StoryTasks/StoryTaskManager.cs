/*
 * Keeps the player's story tasks and subtask progress on the client and in step with the server.
 * InitializeSelf hooks the service's call events, then builds state from the cached start-data
 * response: task and subtask definitions, plus user subtasks that each get an evaluator from the
 * task factory. When an evaluator reports a subtask fulfilled, the manager asks the server to
 * evaluate it. The reply updates progress or completes the subtask; when the whole story task is
 * done, it also publishes XP and rewards and refreshes the balance and notifications. Level-ups
 * and backend notifications add or complete tasks, and the window reads unlocked tasks and sends
 * read flags through this class.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public class StoryTaskManager : InitializableService, IStoryTaskManager
    {
        /// <summary>
        /// Notification type codes that the constructor registers handlers for.
        /// </summary>
        private const int EN_NOTIFICATION_TYPE_NEW_STORYTASK = 160; 
        private const int EN_NOTIFICATION_TYPE_STORY_TASK_DONE = 161; 

        private StoryTaskService _service;
        private ITaskFactory _taskFactory;
        private IBackendNotificationManager _notifications;
        private IPaymentManager _payment;
        private IBalanceProvider _balance;
        /// <summary>
        /// Definitions from the last task-info response; lookups by id go through GetStoryTask.
        /// </summary>
        private List<IStoryTask> _storyTasks;
        private List<IStorySubTask> _storySubTasks;
        /// <summary>
        /// The player's subtasks, each linked to its definition and an evaluator; replaced by a new
        /// list on every task-info response and added to by AddUserSubTask.
        /// </summary>
        private List<VOUserStorySubTask> _userSubTasks;
        private StartDataManager _startDataManager;

        /// <summary>
        /// Level-up messages and both notification types are hooked here at construction, while the
        /// web call events are hooked in InitializeSelf. The balance provider comes from the global
        /// service locator, not from a constructor parameter.
        /// </summary>
        public StoryTaskManager(IMessageBus messageBus, StoryTaskService taskService, IBackendNotificationManager notifications, ITaskFactory taskFactory, IPaymentManager payment, StartDataManager startDataManager) : base(messageBus)
        {
            messageBus.Subscribe<LevelUp>(onLevelUp); 
            _service = taskService;
            _taskFactory = taskFactory;
            _notifications = notifications;
            _payment = payment;
            _balance = ServiceLocator.Instance.GetService<IBalanceProvider>();
            _startDataManager = startDataManager;
            notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_NEW_STORYTASK, OnStoryTaskReceived);
            notifications.AddNotificationHandler(EN_NOTIFICATION_TYPE_STORY_TASK_DONE, OnStoryTaskDone);         
        }

        override public int PriorityNum
        {
            get { return 1; }
        }

        /// <summary>
        /// Does not wait for a web call: it feeds the cached start-data response into the same
        /// completion handler a live getStoryTasksInfo call uses, and that handler sets
        /// IsInitializedSelf.
        /// </summary>
        override protected void InitializeSelf()
        {
            _service.getStoryTasksInfo.OnComplete += getStoryTasksInfo_OnComplete;
            _service.getStoryTasksInfo.OnError += getStoryTasksInfo_OnError;
            _service.evaluateUserStorySubTask.OnComplete += assumeStorySubTaskFinished_OnComplete;
            _service.evaluateUserStorySubTask.OnError += evaluateUserStorySubTask_OnError;
            _service.storyTaskRead.OnComplete += storyTaskRead_OnComplete;
            _service.storyTaskRead.OnError += storyTaskRead_OnError;
            
            getStoryTasksInfo_OnComplete(_startDataManager.CachedResponse.Tasks_getStoryTasksInfo);
        }

        /// <summary>
        /// Undoes every hook made in InitializeSelf, then detaches and finishes each subtask's
        /// evaluator; subtasks without one are skipped.
        /// </summary>
        override protected void DeInitializeSelf()
        {
            _service.getStoryTasksInfo.OnComplete -= getStoryTasksInfo_OnComplete;
            _service.getStoryTasksInfo.OnError -= getStoryTasksInfo_OnError;
            _service.evaluateUserStorySubTask.OnComplete -= assumeStorySubTaskFinished_OnComplete;
            _service.evaluateUserStorySubTask.OnError -= evaluateUserStorySubTask_OnError;
            _service.storyTaskRead.OnComplete -= storyTaskRead_OnComplete;
            _service.storyTaskRead.OnError -= storyTaskRead_OnError;
            if (_userSubTasks != null)
            {
                foreach (var subTask in _userSubTasks)
                {
                    if (subTask.TaskEvaluator == null)
                    {
                        continue;
                    }
                    subTask.TaskEvaluator.OnTaskFullfilled -= OnStorySubTaskDone;
                    subTask.TaskEvaluator.Done();
                }
            }
        }

        /// <summary>
        /// Only queues the server call. Local read flags are set by the caller, and
        /// StoryTaskReadMessage is published when the reply arrives.
        /// </summary>
        public void StoryTaskRead(int storyTaskId)
        {
            _service.StoryTaskRead(storyTaskId);
        }

        /// <summary>
        /// Evaluator callback that finds the subtask by evaluator reference. It asks the server to
        /// evaluate the subtask unless it is already marked fulfilled, so a signal after
        /// WasFullfilled is set sends nothing.
        /// </summary>
        public void OnStorySubTaskDone(object sender, TaskEventArgs e)
        {
            VOUserStorySubTask task = _userSubTasks.Find(task2 => task2.TaskEvaluator == e.Task);
            if (!task.WasFullfilled)
            {
                _service.EvaluateUserStorySubTask(task.Id);
            }
        }

        /// <summary>
        /// Same rule as StoryTaskInfo.Read, applied across all subtasks: true if any unfulfilled
        /// subtask is unread, and false before any data has loaded.
        /// </summary>
        public bool HasNewStoryTasks()
        {
            if (_userSubTasks != null)
            {
                foreach (var userSub in _userSubTasks)
                {
                    if (!userSub.WasFullfilled && !userSub.Read)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the distinct story tasks that have at least one user subtask and pairs each one
        /// with its subtasks. Example: subtasks for tasks 7, 3 and 7, at levels 4 and 2, yield task
        /// 3 and then task 7. Each call builds new StoryTaskInfo objects, so results from separate
        /// calls are different instances.
        /// </summary>
        public IEnumerable<StoryTaskInfo> GetUnlockedTasks()
        {
            var unlockedTasks = new List<StoryTaskInfo>();
            var unlockedStoryTasks = new List<IStoryTask>();
            foreach (var userSub in _userSubTasks)
            {
                var storyTask = GetStoryTask(userSub.StorySubTask.StoryTaskId);
                if (!unlockedStoryTasks.Contains(storyTask))
                {
                    unlockedStoryTasks.Add(storyTask);
                }
            }
            // List.Sort is not stable, so tasks with equal Level can come out in any order.
            unlockedStoryTasks.Sort(StoryTaskLevelSort);
            foreach (var storyTask in unlockedStoryTasks)
            {
                var info = new StoryTaskInfo();
                info.Task = storyTask;
                info.SubTasks = GetUserStorySubTasks(storyTask.Id);
                unlockedTasks.Add(info);
            }
            return unlockedTasks;
        }

        private int StoryTaskLevelSort(IStoryTask task1, IStoryTask task2)
        {
            return task1.Level.CompareTo(task2.Level);
        }

        public IEnumerable<IStoryTask> GetStoryTasks()
        {
            return _storyTasks;
        }

        /// <summary>
        /// Filters by StoryTaskId and keeps list order; an unknown id gives an empty list.
        /// </summary>
        private IEnumerable<VOUserStorySubTask> GetUserStorySubTasks(int id)
        {
            var subTasks = new List<VOUserStorySubTask>();
            foreach (var userSub in _userSubTasks)
            {
                if (userSub.StorySubTask.StoryTaskId == id)
                {
                    subTasks.Add(userSub);
                }
            }

            return subTasks;
        }

        private IStoryTask GetStoryTask(int id)
        {
            return _storyTasks.Find(task => task.Id == id);
        }

        private IStorySubTask GetStorySubTask(int id)
        {
            return _storySubTasks.FirstOrDefault(task => task.Id == id);
        }

        /// <summary>
        /// Looks the task up among unlocked tasks only and applies the same all-finished test as
        /// StoryTaskInfo.IsFullfilled.
        /// </summary>
        public bool IsStoryTaskDone(int id)
        {
            var storyTask = GetUnlockedTasks().FirstOrDefault(each => each.Task.Id == id);
            return storyTask.SubTasks.All(each => each.IsFinished());
        }


        public IEnumerable<VOUserStorySubTask> GetUserStorySubTasks()
        {
            return _userSubTasks;
        }

        private VOUserStorySubTask GetUserStorySubTask(int id)
        {
            return _userSubTasks.Find(task => task.Id == id);
        }

        /// <summary>
        /// Adds the user subtasks of every newly unlocked story task in the message; the
        /// definitions must already be loaded for AddUserSubTask to resolve them.
        /// </summary>
        void onLevelUp(LevelUp message)
        {
            foreach (var newTask in message.NewStoryTasks)
            {
                foreach (var subTask in newTask.UserSubTasks)
                {
                    AddUserSubTask(subTask);
                }
            }
        }

        /// <summary>
        /// Replaces all state in this order: task definitions, then each subtask definition's link
        /// to its story task, then the user subtasks. For each user subtask, any granted XP is
        /// published and any rewards are applied to the balance. IsInitializedSelf is set and
        /// StoryTasksReceivedMessage is published only after all of this.
        /// </summary>
        private void getStoryTasksInfo_OnComplete(GetStoryTasksInfoResponse response)
        {
            _storyTasks = response.story_tasks.Cast<IStoryTask>().ToList();
            _storySubTasks = response.story_sub_tasks.Cast<IStorySubTask>().ToList();
            _userSubTasks = new List<VOUserStorySubTask>();
            foreach (var subTask in _storySubTasks)
            {
                subTask.StoryTask = GetStoryTask(subTask.StoryTaskId);
            }
            // Definitions have to be loaded before this loop, because AddUserSubTask resolves each
            // user subtask's definition by id.
            foreach (var userSub in response.user_sub_tasks)
            {
                AddUserSubTask(userSub);
                if (userSub.granted_xp != null)
                {
                    _bus.Publish(new XpReceivedMessage(this, userSub.granted_xp));
                }
                if (userSub.rewards != null)
                {
                    _balance.UpdateBalance(new BalanceChange(userSub.rewards.BalanceGain, userSub.rewards.BalancePremiumGain));
                }
            }

            IsInitializedSelf = true;
            _bus.Publish(new StoryTasksReceivedMessage(this));
        }

        /// <summary>
        /// Links the definition and creates an evaluator from the definition's Task string, the
        /// saved count and the saved progress. It listens for fulfilment only while the subtask is
        /// unfinished. When the definition is not progress dependent, the stored progress is pushed
        /// into the new evaluator.
        /// </summary>
        private void AddUserSubTask(VOUserStorySubTask userSub)
        {
            userSub.StorySubTask = GetStorySubTask(userSub.StorySubTaskId);
            var task = _taskFactory.CreateTask(userSub.StorySubTask.Task, userSub.Count, userSub.Progress);
            userSub.TaskEvaluator = task;
            if (!userSub.IsFinished())
            {
                task.OnTaskFullfilled += OnStorySubTaskDone;        
            }
            _userSubTasks.Add(userSub);
            if (!userSub.StorySubTask.ProgressDependent)
            {
                userSub.TaskEvaluator.UpdateProgress(userSub.Progress);
            }
        }

        /// <summary>
        /// Handles the server's evaluation reply and ignores a null one. A finished subtask gets
        /// its completion date, progress set to target, a finished evaluator and a
        /// StorySubTaskDoneMessage; otherwise the server's progress is copied to both the subtask
        /// and its evaluator. In either case, a finished story task then triggers the reward step.
        /// </summary>
        private void assumeStorySubTaskFinished_OnComplete(EvaluateUserStorySubTaskResponse response)
        {          
            if (response == null)
            {
                return;
            }
            Logger.Log("[StoryTaskManager] assumeStorySubTaskFinished_OnComplete");

            var storySubTask = GetUserStorySubTask(response.UserStorySubTaskId);
            if (response.SubTaskDone)
            {     
                Logger.Log("[StoryTaskManager] storySubTask finished");
                storySubTask.CompleteDate = response.Completed;
                storySubTask.Progress = storySubTask.Target;
                storySubTask.TaskEvaluator.Done();
                _bus.Publish(new StorySubTaskDoneMessage(this, storySubTask));
            }
            else
            {
                storySubTask.Progress = response.Progress;
                storySubTask.TaskEvaluator.UpdateProgress(response.Progress);
            }

            if (response.StoryTaskDone)
            {
                StoryTaskFullfilled(response);
            }
        }


        /// <summary>
        /// Publishes XP and parsed rewards when they are present, then asks payment for a new
        /// balance and the notification manager for new notifications.
        /// </summary>
        private void StoryTaskFullfilled(EvaluateUserStorySubTaskResponse response)
        {
            Logger.Log("[StoryTaskManager] StoryTaskFullfilled");
            if (response.GrantedXp != null)
            {
                _bus.Publish(new XpReceivedMessage(this, response.GrantedXp));
            }

            if (response.RewardData.ParsedRewards != null)
            {
                _bus.Publish(new RewardsReceivedMessage(this, response.RewardData.ParsedRewards));
            }

            _payment.RefreshBalance();
            _notifications.RefreshNotifications();
        }

        /// <summary>
        /// Handles the new-story-task notification. It reads story_task_id, builds a StoryTaskInfo
        /// from local data, announces the task on the bus and returns the popup config. Task id 1
        /// gets the first-task popup type and every other id gets the regular one, each with a
        /// single OK button.
        /// </summary>
        private NotificationConfig OnStoryTaskReceived(VOBackendNotification notification)
        {
            // int.Parse throws when the text is not a number.
            int taskId = int.Parse(notification.Params["story_task_id"].ToString());
            StoryTaskInfo newStoryTask = new StoryTaskInfo();
            newStoryTask.Task = GetStoryTask(taskId);
            newStoryTask.SubTasks = GetUserStorySubTasks(taskId);
            _bus.Publish(new StoryTaskReceivedMessage(this, newStoryTask.Task));

            if (taskId == 1)
            {
                return new NotificationConfig(typeof(FirstStoryTaskNotification),
                                              new NotificationButton[] { new NotificationButton("     " + Loca.Get("alert_button_ok") + "     ", null, true, null, "button_ok") }, 
                                              new StoryTaskNotificationData() { StoryTask = newStoryTask, Id = notification.Id, Priority = PopupPriority.PRIORITY_NEW_TASKS });
            }
            return new NotificationConfig(typeof(StoryTaskReceivedNotification),
                                                      new NotificationButton[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") },
                                                      new StoryTaskNotificationData() { StoryTask = newStoryTask, Id = notification.Id, Priority = PopupPriority.PRIORITY_NEW_TASKS });
        }
        
        /// <summary>
        /// Marks every local subtask of the task fulfilled, with the device's current time as
        /// completion date, before announcing StoryTaskDoneMessage; Read and HasNewStoryTasks then
        /// stop counting those subtasks as unread. The popup uses the task priority rather than the
        /// new-task one.
        /// </summary>
        private NotificationConfig OnStoryTaskDone(VOBackendNotification notification)
        {
            int taskId = int.Parse(notification.Params["story_task_id"].ToString());
            StoryTaskInfo doneStoryTask = new StoryTaskInfo();
            doneStoryTask.Task = GetStoryTask(taskId);
            doneStoryTask.SubTasks = GetUserStorySubTasks(taskId); 

            foreach (var userSub in doneStoryTask.SubTasks)
            {
                userSub.WasFullfilled = true;
                userSub.CompleteDate = System.DateTime.Now;
            }
            
            _bus.Publish(new StoryTaskDoneMessage(this, doneStoryTask.Task));
            return new NotificationConfig(typeof(StoryTaskDoneNotification), 
                                          new NotificationButton[]{new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok")}, 
                                          new StoryTaskNotificationData() {StoryTask = doneStoryTask, Id = notification.Id, Priority = PopupPriority.PRIORITY_TASKS});
        }

        /// <summary>
        /// Errors are only logged here; no state is changed.
        /// </summary>
        private void evaluateUserStorySubTask_OnError(WebError error)
        {
            Logger.Log("[StoryTasks]evaluateUserStorySubTask failed: " + error.message,LogLevel.ERROR);
        }

        private void getStoryTasksInfo_OnError(WebError error)
        {
            Logger.Log("[StoryTasks]getStoryTasksInfo failed: " + error.message,LogLevel.ERROR);
        }

        /// <summary>
        /// Publishes the read message only for a non-null reply, carrying the id that the reply
        /// contains.
        /// </summary>
        private void storyTaskRead_OnComplete(StoryTaskReadResponse result)
        {
            if (result != null)
            {
                _bus.Publish(new StoryTaskReadMessage(this, result.StoryTaskId));
            }
        }
        
        private void storyTaskRead_OnError(WebError error)                     
        {                                                        
           Logger.Log("[StoryTasks]storyTaskRead failed: " + error.message,LogLevel.ERROR);                                                            
        }
    }

    /// <summary>
    /// Notification payload that carries a StoryTaskInfo to the story task popup types built above.
    /// </summary>
    public class StoryTaskNotificationData : BackendNotificationData
    {
        public StoryTaskInfo StoryTask { get; set; }
    }
}
