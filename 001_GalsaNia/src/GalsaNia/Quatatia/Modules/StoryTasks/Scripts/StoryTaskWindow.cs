/*
 * Shows the player's unlocked story tasks as a paged swipe list, with a detail panel for the
 * selected task, and marks tasks as read once they are shown. Init hides the detail panel, builds
 * the list provider with its update, reset and add callbacks, then loads the unlocked tasks from
 * the manager. SpecialInit later pushes that data into the list and chooses a task to select. A
 * task is selected when a list entry is clicked, when the list is first filled, or when the page
 * changes; a page change selects its first task, or its last task on the last page, at the end of
 * the frame. Entries laid out off the current page are drawn at 0.3 alpha and collected, so their
 * transparency can be switched as a group. The two tab handlers open the tips or system log window
 * through the message bus.
 */
using GalsaNia.Core.Messages;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.SystemLog.Scripts;
using GalsaNia.Quatatia.Modules.Tips.Scripts;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskWindow : BaseWindow
    {
        /// <summary>
        /// Detail panel that stays hidden until a task is chosen; its StoryTask also decides which
        /// list entry renders as selected in UpdateStoryTask.
        /// </summary>
        public StoryTaskViewModel StoryTaskDetail;

        /// <summary>
        /// Layout and paging configuration for the swipe list; the provider is built with it and is
        /// handed back to it in FillTaskList.
        /// </summary>
        public SwipeListConfig StoryTasksConfig;

        /// <summary>
        /// Toggle group shared by every list entry, so the entry toggles act as one radio group.
        /// </summary>
        public UnityEngine.UI.ToggleGroup TaskGroup;

        /// <summary>
        /// Built on the first RefreshTasks and then kept; the null guard there stops the callbacks
        /// and the page-change handler from being attached twice.
        /// </summary>
        private SwipeListContentProvider<StoryTaskSelectionViewModel, StoryTaskInfo> _storyTaskProvider;

        private IStoryTaskManager _manager;

                /// <summary>
                /// A copy of the manager's unlocked tasks taken in RefreshTasks; FillTaskList shows
                /// this copy, so tasks unlocked later appear only after RefreshTasks runs again.
                /// </summary>
                private IEnumerable<StoryTaskInfo> _unlockedTasks;

        /// <summary>
        /// Entries on pages other than the current one, gathered by UpdateStoryTask and
        /// ResetStoryTask, cleared on each page change and used by SetCanvasGroups.
        /// </summary>
        private List<StoryTaskSelectionViewModel> _transparentViewModels;

        /// <summary>
        /// Task to focus when the list is filled; while it is null, FillTaskList picks one, and
        /// FindData compares list data against it.
        /// </summary>
        private StoryTaskInfo _lastSelectedTask;

        /// <summary>
        /// Order matters: the provider and the unlocked-task copy must exist before SpecialInit
        /// calls FillTaskList. The transparent-entry list is created last, which is why PageChanged
        /// checks it for null.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            StoryTaskDetail.gameObject.SetActive(false);
            RefreshTasks();
            _transparentViewModels = new List<StoryTaskSelectionViewModel>();
        }

        public override void SpecialInit()
        {
            base.SpecialInit();
         FillTaskList();
        }

        protected override void LateInit()
        {
            base.LateInit();
        }

        protected override void DeInit()
        {
            base.DeInit();
        }

        protected override void registerServices()
        {
            base.registerServices();
            // The manager is looked up through the base window's service locator; RefreshTasks and
            // every read call depend on it.
            _manager = _serviceLocator.GetService<IStoryTaskManager>();
        }

        /// <summary>
        /// Click handler for a list entry. Entries without a task, such as ones emptied by
        /// ResetStoryTask, are ignored. The read call goes to the manager only while the entry
        /// reports the task unread, and the entry is then marked read, so a second click sends
        /// nothing.
        /// </summary>
        public void StoryTaskSelected(StoryTaskSelectionViewModel vm)
        {
            if (vm == null || vm.StoryTask == null)
            {
                return;
            }
            StoryTaskDetail.gameObject.SetActive(true);
            StoryTaskDetail.StoryTask = vm.StoryTask;
            if (!vm.Read)
            {
                _manager.StoryTaskRead(vm.StoryTask.Task.Id);
                vm.Read = true;
            }
        }

        /// <summary>
        /// Creates the provider on the first call only, then reloads the unlocked tasks; the new
        /// data is not shown until FillTaskList runs.
        /// </summary>
        private void RefreshTasks()
        {
            if (_storyTaskProvider == null)
            {
                _storyTaskProvider = new SwipeListContentProvider<StoryTaskSelectionViewModel, StoryTaskInfo>(StoryTasksConfig);
                _storyTaskProvider.UpdateDelegate = UpdateStoryTask;
                _storyTaskProvider.ResetDelegate = ResetStoryTask;
                _storyTaskProvider.AddDelegate = AddStoryTask;
                _storyTaskProvider.OnSubsetChanged += PageChanged;
            }
            _unlockedTasks = _manager.GetUnlockedTasks();
        }

        /// <summary>
        /// Raised by the provider when the visible page changes. Example: with 3 pages, moving to
        /// index 2 (2+1 == 3) selects the last task on that page, while any earlier page selects
        /// its first task. The selection goes through WaitAndSelectTask, which runs at the end of
        /// the frame rather than inside the event.
        /// </summary>
        private void PageChanged(object sender, System.EventArgs e)
        {
            if (_transparentViewModels != null)
            {
                _transparentViewModels.Clear();
            }
            var tasksToDisplay = _storyTaskProvider.GetSubset(_storyTaskProvider.CurrentPageIndex);
            if (tasksToDisplay.Count() > 0)
            {
                if (_storyTaskProvider.CurrentPageIndex+1 == _storyTaskProvider.PageCount)
                {
                    StartCoroutine(WaitAndSelectTask(tasksToDisplay.Last()));
                }
                else
                {
                    StartCoroutine(WaitAndSelectTask(tasksToDisplay.First()));
                }
            }
        }

        private IEnumerator WaitAndSelectTask(StoryTaskInfo data)
        {
            yield return new WaitForEndOfFrame();
            SelectTask(data);
        }

        /// <summary>
        /// Puts the task into the detail panel and marks it read once; the StoryTaskInfo setter
        /// flags every subtask. It then switches on the current page's entry whose task has the
        /// same id, comparing ids rather than references.
        /// </summary>
        private void SelectTask(StoryTaskInfo task)
        {
            StoryTaskDetail.StoryTask = task;
            if (!task.Read)
            {
                _manager.StoryTaskRead(task.Task.Id);
                task.Read = true;
            }
            var viewModels = _storyTaskProvider.GetComponentsForCurrentPage();
            foreach (var viewModel in viewModels)
            {
                if (viewModel.StoryTask != null && viewModel.StoryTask.Task.Id == task.Task.Id)
                {
                    viewModel.Selected = true;
                }
            }
        }

         /// <summary>
         /// Pushes the copied tasks into the provider and config, then decides which task to focus.
         /// With no earlier choice, it takes the unfinished task with the highest Level; ties keep
         /// the first one seen, because only a strictly greater level replaces it. Example:
         /// unfinished levels 2, 5, 5 pick the first level-5 task. If no task is unfinished, the
         /// list jumps to its last page and nothing is selected here.
         /// </summary>
         private void FillTaskList()
        {
            _storyTaskProvider.UpdateData(_unlockedTasks);
            StoryTasksConfig.UpdateDataProvider(_storyTaskProvider);

                    if (_lastSelectedTask == null)
                    {
                     StoryTaskInfo firstOpenTask = null;
                     foreach (var task in _unlockedTasks.Where(each => !each.IsFullfilled()))
                     {
                      if (firstOpenTask == null || task.Task.Level > firstOpenTask.Task.Level)
                      {
                       firstOpenTask = task;
                      } 
                     }
                     _lastSelectedTask = firstOpenTask;
                    }
                    
                    if (_lastSelectedTask != null)
                    {
                     // JumpToItem finds the task's page through FindData; SelectTask then runs at
                     // once, not at the end of the frame as it does on page changes.
                     _storyTaskProvider.JumpToItem(FindData);
                     SelectTask(_lastSelectedTask);
                    }
                    else
                    {
                        _storyTaskProvider.JumpToPage(_storyTaskProvider.PageCount - 1);
                    }  
        }

        /// <summary>
        /// Does the same detail and read steps as SelectTask, but only after six end-of-frame
        /// waits, and it marks no list entry as selected.
        /// </summary>
        private IEnumerator DelayedSelectTask(StoryTaskInfo task)
        {
            int i = 0;
            while (i < 6)
            {
                yield return new WaitForEndOfFrame();
                i++;
            }
            StoryTaskDetail.StoryTask = task;
            if (!task.Read)
            {
                _manager.StoryTaskRead(task.Task.Id);
                task.Read = true;
            }
        }
        
        /// <summary>
        /// Predicate for JumpToItem that matches by task id and reads _lastSelectedTask, so it is
        /// passed only when that field is set.
        /// </summary>
        public bool FindData(StoryTaskInfo data)
        {
            return data.Task.Id == _lastSelectedTask.Task.Id;
        }

        
        /// <summary>
        /// Provider callback that binds a task to an entry. Selection compares the entry's task
        /// with the detail panel's task by reference, so it matches only objects from the same
        /// copy. index is compared with CurrentPageIndex, so entries off the current page get 0.3
        /// alpha and are kept for SetCanvasGroups.
        /// </summary>
        private void UpdateStoryTask(StoryTaskSelectionViewModel comp, StoryTaskInfo data, int index)
        {
            comp.StoryTask = data;
            comp.Selected = StoryTaskDetail.StoryTask == data;
            float alpha = index == _storyTaskProvider.CurrentPageIndex ? 1f : 0.3f;
            comp.CanvasGroup.alpha = alpha;
            if (alpha == 0.3f)
            {
                _transparentViewModels.Add(comp);
            }
        }
        
        /// <summary>
        /// Runs for each newly created entry component and joins its toggle to TaskGroup.
        /// </summary>
        private void AddStoryTask(StoryTaskSelectionViewModel comp, int index)
        {
            comp.Toggle.group = TaskGroup;
        }
        
        /// <summary>
        /// Empties an entry that has no task and applies the same per-page alpha rule as
        /// UpdateStoryTask.
        /// </summary>
        private void ResetStoryTask(StoryTaskSelectionViewModel comp, int index)
        {
            comp.StoryTask = null;
            float alpha = index == _storyTaskProvider.CurrentPageIndex ? 1f : 0.3f;
            comp.CanvasGroup.alpha = alpha;
            if (alpha == 0.3f)
            {
                _transparentViewModels.Add(comp);
            }
        }

        /// <summary>
        /// Sets every collected off-page entry to 0.3 alpha when transparent is true and to fully
        /// opaque otherwise; entries on the current page are left as they are.
        /// </summary>
        public void SetCanvasGroups(bool transparent)
        {
            foreach (var viewModel in _transparentViewModels)
            {
                viewModel.CanvasGroup.alpha = transparent ? 0.3f : 1f;
            }   
        }

        /// <summary>
        /// Acts only when the toggle turns on, so the switch-off call from a tab change does
        /// nothing; the tips window opens fully modal.
        /// </summary>
        public void OnTipsTabClicked(UnityEngine.UI.Toggle t)
        {
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this, typeof(TipWindow), NavigateAction.Show, WindowMode.FullyModal));                
            }
        }
        
        public void OnSystemLogTabClicked(UnityEngine.UI.Toggle t)
        {
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this, typeof(SystemLogWindow), NavigateAction.Show, WindowMode.FullyModal));                
            }
        }
    }
}
