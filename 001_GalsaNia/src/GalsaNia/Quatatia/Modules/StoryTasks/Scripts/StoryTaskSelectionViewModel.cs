/*
 * One row of the story task list, showing a title, level and completion date, a fulfilled icon, a
 * "new" badge and a selection toggle. Setting StoryTask re-renders the row, and a null task
 * switches it to the empty state. The badge is resynced every frame from the task's Read flag.
 * Turning the toggle on sends StoryTaskSelected up the hierarchy.
 */
using System;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskSelectionViewModel : ViewModelBehavior
    {
        public Text StoryTaskTitle;
        public Text StoryTaskInfo;
        public Image StoryTaskFullfilledIcon;
        public Toggle Toggle;

        public Image NewIcon;

        public GameObject ActiveState;
        public GameObject EmptyState;

        public CanvasGroup CanvasGroup;

        private StoryTaskInfo _storyTask;

        public StoryTaskInfo StoryTask
        {
            get { return _storyTask; }
            set
            {
                _storyTask = value;
                Refresh();
            }
        }

        /// <summary>
        /// Write-only; it drives the toggle directly.
        /// </summary>
        public bool Selected{ set { Toggle.isOn = value; } }

        public override void OnAwake()
        {
            base.OnAwake();
            Refresh();
        }

        private void Update()
        {
            RefreshRead();
        }

        public void ToggleValueChanged(bool active)
        {
            if (active)
            {
                // SendMessageUpwards calls StoryTaskSelected on components of this object and of
                // every parent.
                gameObject.SendMessageUpwards("StoryTaskSelected", this);
            }
        }

        private void Refresh()
        {
            if (StoryTask == null)
            {
                if (StoryTaskTitle != null)
                {
                    StoryTaskTitle.text = string.Empty;
                }
                ActiveState.SetActive(false);
                EmptyState.SetActive(true);
                return;
            }

            EmptyState.SetActive(false);
            ActiveState.SetActive(true);
            StoryTaskTitle.text = Loca.Get("story_task_" + StoryTask.Task.Name + "_title");
            if (StoryTask.IsFullfilled())
            {
                // The search starts from DateTime's minimum value and keeps the latest subtask
                // CompleteDate, which is then shown as dd.MM.yyyy.
                DateTime completeDate = new DateTime();
                foreach (var subTask in StoryTask.SubTasks)
                {
                    if (subTask.CompleteDate > completeDate)
                    {
                        completeDate = subTask.CompleteDate;
                    }
                }

                StoryTaskInfo.text = Loca.Get("story_task_view_model_level", "level", StoryTask.Task.Level + string.Empty) + " - " +
                                     Loca.Get("story_task_view_model_task_done_at", "date", string.Format("{0:dd.MM.yyyy}", completeDate));
                StoryTaskFullfilledIcon.gameObject.SetActive(true);
            }
            else
            {
                StoryTaskInfo.text = Loca.Get("story_task_view_model_level", "level", StoryTask.Task.Level + string.Empty);
                StoryTaskFullfilledIcon.gameObject.SetActive(false);
            }

            RefreshRead();
        }

        /// <summary>
        /// Both accessors go through StoryTask, so a task must be assigned before this is used.
        /// </summary>
        public bool Read
        {
            get { return StoryTask.Read; }
            set
            {
                StoryTask.Read = value;
                RefreshRead();
            }
        }

        private void RefreshRead()
        {
            // ActiveState is checked first, so an empty row, whose ActiveState Refresh switches
            // off, never reads StoryTask. The badge is toggled only when its state differs from
            // the Read flag.
            if (ActiveState.activeSelf && StoryTask.Read && NewIcon.gameObject.activeSelf)
            {
                NewIcon.gameObject.SetActive(false);
            }
            else if(ActiveState.activeSelf && !StoryTask.Read && !NewIcon.gameObject.activeSelf)
            {
                NewIcon.gameObject.SetActive(true);
            }
        }
    }
}
