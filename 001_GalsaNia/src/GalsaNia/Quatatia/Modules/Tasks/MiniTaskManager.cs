/*
 * Keeps the player's active mini tasks in step with the task web service and the message bus. On
 * initialize it hooks the service callbacks and replays the cached start-up data: templates go
 * into _tasks first, then user tasks are built from them, and only after that does the service
 * mark itself initialized. Each user task gets a live task object whose fulfilled event asks the
 * server to evaluate it. A done result grants XP, removes the task, may show a popup, publishes a
 * done message and adds any follow-up tasks. Every tenth sim tick a new task is requested while
 * fewer than MAX_TASKS are held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Galsania.Quatatia.Modules.StartData;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class MiniTaskManager : InitializableService, IMiniTaskManager, ITutorialActionExecuter
	{
		/// <summary>
		/// Checked only in GenerateTasks, where a generate request goes out only while fewer than
		/// this many user tasks are held; tasks added from responses or messages are not capped by
		/// it.
		/// </summary>
		private const int MAX_TASKS = 5;
		private TaskService _taskService;
		/// <summary>
		/// Counts sim ticks since the last generate attempt; between ticks it stays in 0..9.
		/// </summary>
		private int _ticks;

		/// <summary>
		/// Returns enumerable of user tasks.
		/// </summary>
		public IEnumerable<IUserMiniTask> GetUserTasks()
		{
			// Returns the live list itself, which is null until the first user-task response is
			// handled and is replaced by a new list on each later one.
			return _userTasks;
		}

		/// <summary>
		/// Each entry's Task has ProgressMiniTask and AssumeMiniTaskDone attached in AddUserTask,
		/// and they are detached again in DeInitializeSelf.
		/// </summary>
		private List<IUserMiniTask> _userTasks;
		/// <summary>
		/// Templates looked up by id in AddUserTask, so this list must be filled before any user
		/// task is added.
		/// </summary>
		private List<IMiniTask> _tasks;
		private IUserLevelProvider _userManager;
		private ITaskFactory _taskManager;
		private ISettingsManager _settings;
		private ITutorialManager _tutorialManager;
		private IAchievementManager _achievementManager;
		private ICardManager _cards;
	    private StartDataManager _startDataManager;
		
		public MiniTaskManager(TaskService taskService, ITaskFactory taskManager, IFactoryManager factoryManager, IUserLevelProvider userManager, 
			IMessageBus bus, ISettingsManager settings, ITutorialManager tutorialManager, IAchievementManager achievementManager, ICardManager cards, StartDataManager startDataManager)
			: base(bus)
		{
		    _startDataManager = startDataManager;
			_taskService = taskService;
			_userManager = userManager;
			_settings = settings;
			_tutorialManager = tutorialManager;
			_achievementManager = achievementManager;
		    _cards = cards;
			_taskManager = taskManager;
		}
		public override int PriorityNum
		{
			get
			{
				return 1;
			}
		}
		protected override void InitializeSelf()
		{
            // Handlers are attached before the cached replay below, so later server responses
            // reach the same methods.
            _taskService.getTasks.OnComplete += getTasks_OnComplete;
			_taskService.getUserTasksAndProgress.OnComplete += getUserTasksAndProgress_OnComplete;
			_taskService.evaluateUserTask.OnComplete += evaluateUserTask_OnComplete;
            _taskService.evaluateUserTask.OnError += evaluateUserTask_OnError;
			_taskService.generateTask.OnComplete += generateTask_OnComplete;
			_taskService.generateTask.OnError += generateTask_OnError;

			if (_tutorialManager != null)
			{
				// Lets a tutorial step trigger task generation through ExecuteAction.
				_tutorialManager.RegisterActionExecuter(this, FulfilledActionType.GenerateTasks);
			}

            AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimTick));
            AddSubscribtionForCleanup(_bus.Subscribe<UserTaskGeneratedMessage>(OnTaskGenerated));

		    // Feeds the cached start-up response in place of a request; because the service is not
		    // yet initialized, this chains into building the user tasks from the cache.
		    getTasks_OnComplete(_startDataManager.CachedResponse.Tasks_getTasks);
		}

		protected override void DeInitializeSelf()
		{
			_taskService.getTasks.OnComplete -= getTasks_OnComplete;
			_taskService.getUserTasksAndProgress.OnComplete -= getUserTasksAndProgress_OnComplete;
			_taskService.evaluateUserTask.OnComplete -= evaluateUserTask_OnComplete;
            _taskService.evaluateUserTask.OnError -= evaluateUserTask_OnError;
			_taskService.generateTask.OnComplete -= generateTask_OnComplete;
			_taskService.generateTask.OnError -= generateTask_OnError;

			if (_tutorialManager != null)
			{
				_tutorialManager.DeregisterActionExecuter(this, FulfilledActionType.GenerateTasks);
			}

			// The list is null if deinitialization happens before user tasks arrived; otherwise
			// every live task is unhooked and ended with Done.
			if (_userTasks != null)
			{
				foreach (var utask in _userTasks)
				{
					utask.Task.OnTaskProgress -= ProgressMiniTask;
					utask.Task.OnTaskFullfilled -= AssumeMiniTaskDone;
					utask.Task.Done();
				}
			}
		}

		public void ExecuteAction(TutorialFulfilledAction action)
		{
			if (action.Type == FulfilledActionType.GenerateTasks)
			{
				// int.Parse throws on a non-numeric Value, and GenerateTasks sends at most one
				// generate request per call.
				GenerateTasks(int.Parse(action.Value));
			}
		}

		private IMiniTask GetTask(int id)
		{
			// Returns null when no template has the id.
			return _tasks.Find(task => task.Id == id);
		}

		private IUserMiniTask GetUserTask(int id)
		{
			return _userTasks.Find(task => task.Id == id);
		}

		private void RemoveUserTask(IUserMiniTask task)
		{
			_userTasks.Remove(task);
		}

		private void RefreshTasks()
		{
			_taskService.GetTasks();
		}

		private void AssumeMiniTaskDone (object sender, TaskEventArgs e)
		{
			var userTask = _userTasks.Find(miniTask => miniTask.Task == e.Task);
			// The Evaluating flag keeps repeated fulfilled events from sending a second evaluation
			// while one is pending; it is cleared by the evaluation response or, for all tasks, by
			// the error handler.
			if (userTask != null && !userTask.Evaluating)
			{
				userTask.Evaluating = true;
				_taskService.EvaluateUserTask(userTask.Id);
			}
		}

		private void ProgressMiniTask (object sender, TaskEventArgs e)
		{
			// Find yields null when the task is no longer tracked, and that null is published as
			// is.
			var userTask = _userTasks.Find(miniTask => miniTask.Task == e.Task);
			_bus.Publish(new UpdateMiniTaskMessage(this, userTask));
		}

		private void GenerateTasks(int count)
		{
			if(_userTasks.Count < MAX_TASKS)
				_taskService.GenerateTask();
		}

		private void OnSimTick(SimTickMessage msg)
		{
			// Example: ticks one to nine only count; the tenth resets the counter to 0 and
			// attempts one generation.
			_ticks++;
			if (_ticks >= 10) {
				_ticks = 0;
				GenerateTasks (1);			
			}
		}

		private void OnTaskGenerated(UserTaskGeneratedMessage msg)
		{
			AddUserTask(msg.Task);
			_bus.Publish(new MiniTasksReceivedMessage(this));
		}

		private void getTasks_OnComplete(GetTasksResponse response)
		{
			// Replaces the templates on every response; only before initialization does it go on
			// to build user tasks from the cache, so a later refresh leaves _userTasks untouched.
			_tasks = response.Cast<IMiniTask>().ToList();
            if (!IsInitialized)
            {
                // we had to wait for _tasks to finish here due to asynchronous code.
                getUserTasksAndProgress_OnComplete(_startDataManager.CachedResponse.Tasks_UserTasksAndProgress);         
            }
		}
		
		private void CreateUserTasks(List<UserTaskAndProgress> tasks)
		{
				// Tasks the server already reports as done are never tracked: their XP is granted
				// and a done message is published at once, while the rest are added with their
				// saved progress.
				foreach (var task in tasks)
				{
					if (task.TaskDone)
					{
						_userManager.GrantedXp(task.GrantedXp);
						_bus.Publish(new MiniTaskDoneMessage(this, task.UserTask));
					}
					else
					{
						AddUserTask(task.UserTask, task.Progress);
					}
				}
		}

		/// <summary>
		/// Picks the unfinished achievement whose ':'-separated task string shares the longest
		/// leading run of parameters with the mini task's string. The run must be at least
		/// minimalCheckedParamIndex long. A tie in length goes to the one with higher
		/// CurrentProgress, and for equal progress between two build or two buildnew tasks to the
		/// lower card min-level. It returns null if nothing qualifies. Example: "build:a:3" needs a
		/// run of 2, so "build:a:5" qualifies with 2, while "build:b:3" stops after 1 and is
		/// skipped.
		/// </summary>
		public IUserAchievement GetAchievementForMiniTask(IUserMiniTask miniTask)
		{
			var achievements = _achievementManager.GetUserAchievements();
			string[] miniTaskParams = miniTask.Task.TaskString.Split(":".ToCharArray());
			// Both first parameters are matched as removetrash so that they line up with
			// achievements using that name.
			if (miniTaskParams[0] == "trash" || miniTaskParams[0] == "emptycans")
				miniTaskParams[0] = "removetrash";
			IUserAchievement previosVersionAchievement = null;
			int maxCheckedParamIndex = 0;
			// A mini task with more than two parameters must match at least two of them, while
			// shorter ones need only the first.
			int minimalCheckedParamIndex = (miniTaskParams.Length > 2) ? 2 : 1;
			foreach (var each in achievements.Where(each => !each.IsFinished()))
			{
				string[] achievementTaskParams = each.Task.TaskString.Split(":".ToCharArray());
			    for(int i = 0; i < achievementTaskParams.Length; i++)
					if (miniTaskParams.Length > i && achievementTaskParams[i] == miniTaskParams[i])
					{
						if( (i+1) > maxCheckedParamIndex && (i+1) >= minimalCheckedParamIndex)
						{
							maxCheckedParamIndex = i + 1;
							previosVersionAchievement = each;
						}
						// if the param index matching is the said and there was new achievement with higher progress. 
						else if(previosVersionAchievement != null && (i+1) == maxCheckedParamIndex && (i+1) >= minimalCheckedParamIndex 
						        && each.Task.CurrentProgress > previosVersionAchievement.Task.CurrentProgress)
						{
							previosVersionAchievement = each;
						}							
						else if(previosVersionAchievement != null && (i+1) == maxCheckedParamIndex && (i+1) >= minimalCheckedParamIndex 
						        && each.Task.CurrentProgress == previosVersionAchievement.Task.CurrentProgress) 
						{
							string[] prevAchiTask = previosVersionAchievement.Task.TaskString.Split(":".ToCharArray());
							string[] currAchiTask = each.Task.TaskString.Split(":".ToCharArray());
							//Choose the achievement with lower min-level
							if((currAchiTask[0].Equals("build") && prevAchiTask[0].Equals("build")) || (currAchiTask[0].Equals("buildnew") && prevAchiTask[0].Equals("buildnew")))
							if(GetTaskCategoryMinMinLevel(currAchiTask) < GetTaskCategoryMinMinLevel(prevAchiTask))
								previosVersionAchievement = each;
							
						}
					}
					else
						break;
			}
			return previosVersionAchievement;
		}
		
		/// <summary>
		/// Parses taskParams[2] as a card category and returns the lowest Price.MinLevel among the
		/// cards in that category. It expects at least three parameters. It falls back to 9999 when
		/// the parameter is not an integer or no card matches, and since the result never exceeds
		/// 9999, such a task never wins the tie.
		/// </summary>
		private int GetTaskCategoryMinMinLevel(string[] taskParams)
		{
			var cardType = CardUtils.ConvertToCardType(taskParams[1]);
			
			int minMinLevel = 9999;
			int category;
			bool parsed = Int32.TryParse(taskParams[2], out category);
			if(parsed)
			{
				IEnumerable<ICard> cards = _cards.GetCards().Where(each => each.category == category);				
				                          
				foreach(var card in cards)
				{					
					if(card.Price.MinLevel < minMinLevel)
						minMinLevel = card.Price.MinLevel;					
				}
			}	
			return minMinLevel;
		}
		
		/// <summary>
		/// The template for TaskId must already be in _tasks, since its Task is read right away.
		/// When the factory returns null, the user task is dropped without being tracked or hooked.
		/// </summary>
		private void AddUserTask(VOUserMiniTask userTask, float progress = 0)
		{
			IUserMiniTask result = userTask; 
			result.TaskTemplate = GetTask(userTask.TaskId);
		    var task = _taskManager.CreateTask(result.TaskTemplate.Task, result.ServerCount, progress);
            if (task != null)
            {
                task.OnTaskFullfilled += AssumeMiniTaskDone;
                task.OnTaskProgress += ProgressMiniTask;
                result.Task = task;
                _userTasks.Add(result);
            }
		}
		
		private void evaluateUserTask_OnComplete(EvaluateUserTaskResponse response)
		{
			// Responses for ids no longer tracked, such as tasks already removed, are ignored.
			var userTask = GetUserTask(response.UserTaskId);
			if (userTask == null)
			{
				return;
			}
			if (response.TaskDone)
			{
				_userManager.GrantedXp(response.GrantedXp);
				userTask.Task.Done();
				RemoveUserTask(userTask);
			
				// The popup is shown only while the Miniquests bit is clear in the filter level;
				// the done message below is published either way.
				if ((_settings.Settings.PopupNotificationFilterLevel & GalsaNia.Quatatia.Modules.Settings.NotificationFilter.Miniquests) == 0)
				{
					var achievement = GetAchievementForMiniTask(userTask);
	
					var additionalData = new List<PopupDisplayData>() {
						new PopupDisplayData {
							Value = response.GrantedXp.XpGranted + "",
							ValueType = PopupDisplayData.ValueTypes.Xp,
							Description = Services.Loca.Get("popup_achievement_granted_xp", "xp", ""),
						},
					};
	
					_bus.Publish(new ShowPopupMessage(this,
						new NotificationConfig( 
						typeof(RewardNotification),
						new NotificationButton[] {
						new NotificationButton(
						"   " + Loca.Get("alert_button_ok") + "   ",
						null,
						true,
						null,
						"button_ok" 
						)
						}
						,
						new
						StandardNotificationData
						{
						Title = Loca.Get("popup_taks_done_title"),
						SubTitle = Loca.Get("popup_taks_done_text"),
						Content = TaskUtils.GetTaskText(userTask.TaskTemplate.Name, userTask.Task),
						AdditionalData = additionalData,
						Icon = TaskUtils.ConflateIconName(userTask.TaskTemplate.GetBigSpriteName())
						}
						)
						)
						);
				}

				_bus.Publish(new MiniTaskDoneMessage(this, userTask));
				//Check if generated new tasks with completed one
				if (response.newTasks != null && response.newTasks.Count > 0)
				{
					// Follow-up tasks from the evaluation take the same path as generated ones:
					// each is added, then one received message is published.
					this.generateTask_OnComplete(response.newTasks);
				}	
			}
			else
			{
				// When the task is not done, the server's progress is pushed into the live task,
				// which stays tracked.
				userTask.Task.UpdateProgress(response.Progress);	
			}
			if (userTask != null)
			{
				// Clearing the flag lets a later fulfilled event request evaluation again.
				userTask.Evaluating = false;
			}
		
		}
		/// <summary>
		/// The error carries no task id, so every task's pending flag is cleared.
		/// </summary>
		private void evaluateUserTask_OnError(WebError error)
		{
			Logger.Log ("[Tasks]Error trying to evaluate task: " + error.message, LogLevel.Error);
			if (_userTasks != null)
			{
				foreach (var utask in _userTasks)
				{
					utask.Evaluating = false;
				}
			}
		}

		private void getUserTasksAndProgress_OnComplete(List<UserTaskAndProgress> response)
		{
			// A fresh list replaces the old one, but tasks in the old list keep their event
			// handlers attached.
			_userTasks = new List<IUserMiniTask>();
			CreateUserTasks(response);
			_bus.Publish(new MiniTasksReceivedMessage(this));
            if (!IsInitialized)
            {
                // is now signaling itself as initialized, manually, because tasks need to be fetched first to avoid nullpointer
                IsInitializedSelf = true;
            }

		}

		private void generateTask_OnError (WebError error)
		{
			Logger.Log ("[Tasks]GenerateTask failed: " + error.message, LogLevel.Error);
		}

		private void generateTask_OnComplete (List<VOUserMiniTask> response)
		{
			// A null response is ignored; otherwise every task is added and one received message
			// is published.
			if (response != null)
			{
				foreach (var userTask in response)
				{
					AddUserTask(userTask);
				}
				_bus.Publish(new MiniTasksReceivedMessage(this));
			}
		}
	}
}
