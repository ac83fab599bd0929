/*
 * Shows the player's unlocked story tasks in a paged swipe list next to a detail panel. Init
 * fetches the unlocked tasks from the story task manager and creates the list provider. LateInit
 * then fills the list and picks the unfulfilled task with the highest level, jumping to its page,
 * or jumps to the last page when no task qualifies. Clicking a row, changing page and the initial
 * pick each put a task into StoryTaskDetail and report it to the manager as read the first time it
 * is seen. RefreshTasks reads _manager, so registerServices must have run before Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    /// <summary>
    /// This window displays a list of all story tasks with details on
    /// the selected story task.
    /// </summary>
    public class AdvisorWindow : BaseWindow
    {
        /// <summary>
        /// Detail panel for the current selection; UpdateStoryTask compares each bound row against
        /// its StoryTask to decide which toggle is on.
        /// </summary>
        public StoryTaskViewModel StoryTaskDetail;
        public SwipeListConfig SwipeListConfig;

        /// <summary>
        /// Created once in RefreshTasks; binds StoryTaskInfo items onto pooled row view models one
        /// page at a time.
        /// </summary>
        private SwipeListContentProvider<StoryTaskSelectionViewModel, StoryTaskInfo> _storyTaskProvider;

        private IStoryTaskManager _manager;

        /// <summary>
        /// Filled in RefreshTasks and enumerated twice in FillTaskList, once by the provider and
        /// once by the highest-level search.
        /// </summary>
        private IEnumerable<StoryTaskInfo> _unlockedTasks;
        /// <summary>
        /// Compared by reference in FindData, so only this exact instance counts as a match.
        /// </summary>
        private StoryTaskInfo _highestTask;

        protected override void Init()
        {
            base.Init();

            RefreshTasks();
        }

        protected override void LateInit()
        {
            base.LateInit();

            FillTaskList();
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IStoryTaskManager>();
        }

        /// <summary>
        /// Expects a row whose Binder holds a StoryTaskSelectionViewModel; the as-cast gives null
        /// for any other view model, so only such rows may call this.
        /// </summary>
        public void OnStoryTaskSelected(GameObject go)
        {
            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var task = vm as StoryTaskSelectionViewModel;

            StoryTaskDetail.StoryTask = task.StoryTask;
            task.Selected = true;
            // The manager is told only on the first view; after that the Read flag short-circuits
            // the call.
            if (!task.Read)
            {
                _manager.StoryTaskRead(task.StoryTask.Task.Id);
                task.Read = true;
            }

        }

        private void RefreshTasks()
        {
            // The guard keeps repeated calls from creating a second provider and subscribing
            // PageChanged twice.
            if (_storyTaskProvider == null)
            {
                _storyTaskProvider = new SwipeListContentProvider<StoryTaskSelectionViewModel, StoryTaskInfo>(SwipeListConfig)
                    {
                        UpdateDelegate = UpdateStoryTask,
                        ResetDelegate = ResetStoryTask,
                    };
                _storyTaskProvider.OnSubsetChanged += PageChanged;
            }
            _unlockedTasks = _manager.GetUnlockedTasks();
        }

        private void PageChanged(object sender, EventArgs e)
        {
            var taskList = _storyTaskProvider.GetSubset(_storyTaskProvider.CurrentPageIndex);
            // An empty page selects nothing; otherwise the first task on the new page becomes the
            // selection.
            if (taskList.Count() > 0)
            {
                StartCoroutine(SelectTask(taskList.First()));
            }
        }

        /// <summary>
        /// The detail panel updates at once, but the row toggle is set only after four end-of-frame
        /// waits, so that the swipe list has built the new page's rows before they are searched.
        /// </summary>
        private IEnumerator SelectTask(StoryTaskInfo task)
        {
            StoryTaskDetail.StoryTask = task;
            if (!task.Read)
            {
                _manager.StoryTaskRead(task.Task.Id);
                task.Read = true;
            }

            for (int i = 0; i < 4; i++)
            {
                yield return new WaitForEndOfFrame();
            }

            bool found = false;
            IEnumerable<StoryTaskSelectionViewModel> vms = SwipeListConfig.ContentWrapper.GetCurrentVerticalPage().GetComponentsInChildren<StoryTaskSelectionViewModel>();
            foreach (StoryTaskSelectionViewModel vm in vms)
            {
                if (vm.StoryTask != null && vm.StoryTask.Task.Id == task.Task.Id)
                {
                    found = true;
                    vm.Selected = true;
                    break;
                }
            }
            if (found)
            {
                // This second pass over every row under SwipeListConfig runs only when the current
                // page already held a matching row.
                vms = SwipeListConfig.GetComponentsInChildren<StoryTaskSelectionViewModel>();
                foreach (StoryTaskSelectionViewModel vm in vms)
                {
                    if (vm.StoryTask != null && vm.StoryTask.Task.Id == task.Task.Id)
                    {
                        vm.Selected = true;
                        break;
                    }
                }
            }

        }

        private void FillTaskList()
        {
            _storyTaskProvider.UpdateData(_unlockedTasks);
            SwipeListConfig.UpdateDataProvider(_storyTaskProvider);

            _highestTask = null;
            // Strict > keeps the first task met at the top level: with unfulfilled levels 3, 5, 5,
            // the first level-5 task wins.
            var loopList = _unlockedTasks.Where(each => !each.IsFullfilled());
            foreach (var task in loopList)
            {
                if (_highestTask == null || task.Task.Level > _highestTask.Task.Level)
                {
                    _highestTask = task;
                }
            }

            if (_highestTask != null)
            {
                // FindData acts as the match predicate, so the list scrolls to the page holding
                // _highestTask.
                _storyTaskProvider.JumpToItem(FindData);
                StartCoroutine(SelectTask(_highestTask));
            }
            else
            {
                // Reached when every unlocked task is fulfilled or none is unlocked.
                _storyTaskProvider.JumpToPage(_storyTaskProvider.PageCount - 1);
            }
        }

        private IEnumerator DelayedSelectTask(StoryTaskInfo task)
        {
            for (int i = 0; i < 6; i++)
            {
                yield return new WaitForEndOfFrame();
            }

            StoryTaskDetail.StoryTask = task;
            if (!task.Read)
            {
                _manager.StoryTaskRead(task.Task.Id);
                task.Read = true;
            }
        }

        public bool FindData(StoryTaskInfo data)
        {
            return data == _highestTask;
        }

        /// <summary>
        /// Runs whenever the provider binds a row; only the row holding the same instance as the
        /// detail panel gets its toggle on.
        /// </summary>
        private void UpdateStoryTask(StoryTaskSelectionViewModel comp, StoryTaskInfo data, int index)
        {
            comp.StoryTask = data;
            comp.Selected = StoryTaskDetail.StoryTask == data;
        }

        private void ResetStoryTask(StoryTaskSelectionViewModel comp, int index)
        {
            // A null task switches the row to its empty state.
            comp.StoryTask = null;
        }

        public void ShowTips ()
        {
            // Opens the tip window as a fully modal window through the message bus.
            _bus.Publish(new Core.Messages.Navigate(this, typeof(Tips.Scripts.TipWindow), NavigateAction.Show, WindowMode.FullyModal, null, false));
        }

        public void ShowSystemLog()
        {
            _bus.Publish(new Core.Messages.Navigate(this, typeof(SystemLog.Scripts.SystemLogWindow), NavigateAction.Show, WindowMode.FullyModal, null, false));

        }


    }
}
