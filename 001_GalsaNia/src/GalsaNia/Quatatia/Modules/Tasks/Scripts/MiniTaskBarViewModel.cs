/*
 * Drives the mini-task bar by filling a fixed set of child MiniTaskViewModel slots from the
 * mini-task manager's user tasks. Bus events keep the slots current. Messages for received and
 * finished tasks rebuild the slot assignment, while an update message only relabels the matching
 * slot. A frame timer periodically turns on the pulse effect of interactable slots while the
 * overlay is hidden.
 */
using System;
using System.Linq;

using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    public class MiniTaskBarViewModel : ViewModelBehavior
    {
        public GameObject Prefab;
        public VerticalLayoutGroup Table;
        public GameObject Visual;
        public GameObject Overlay;

        private IMiniTaskManager _taskManager;
        private MiniTaskViewModel[] miniTasks;

        /// <summary>
        /// Starting at 55 against the 60-second threshold makes the first pulse come about five
        /// seconds after start.
        /// </summary>
        private float _pulseTimer = 55f;

        public MiniTaskBarViewModel()
            : base()
        {


        }

        public override void OnAwake()
        {
            base.OnAwake();
            _bus.Subscribe<MiniTasksReceivedMessage>(OnMiniTasksReceived);
            _bus.Subscribe<UpdateMiniTaskMessage>(OnTaskChanged);
            _bus.Subscribe<MiniTaskDoneMessage>(OnTaskDone);
            _pulseTimer = 55f;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _taskManager = _serviceLocator.GetService<IMiniTaskManager>();
            // Needs _taskManager from the line above, so the assignment must stay first.
            RefreshTasks();
        }

        private void Update()
        {
            _pulseTimer += Time.deltaTime;
            // While the overlay is active the timer keeps growing, so the pulse fires on the first
            // frame after the overlay closes.
            if (miniTasks != null && _pulseTimer >= 60f && !Overlay.activeSelf)
            {
                foreach(var task in miniTasks)
                {
                    if (task.Toggle.IsInteractable())
                    {
                            task.Pulse.gameObject.SetActive(true);
                    }
                }
                _pulseTimer = 0f;
            }
        }

        public void OnTaskDescriptionClicked(GameObject go)
        {
            IViewModel viewModel = go.GetComponent<Binder>().GetViewModel();
            MiniTaskViewModel t = viewModel as MiniTaskViewModel;
            if (t.Task.Task != null)
            {
                t.Task.Task.DoAction();
            }
        }

        private void OnMiniTasksReceived(MiniTasksReceivedMessage message)
        {
            RefreshTasks();
        }

        private void RefreshTasks()
        {
            var taskList = _taskManager.GetUserTasks();
            if (taskList == null)
                return;

            // Inactive children must be included, because MiniTaskViewModel deactivates a slot
            // when its task is set to null.
            miniTasks = Table.GetComponentsInChildren<MiniTaskViewModel>(true);

            for (int i = 0; i < miniTasks.Length; i++)
            {
                // Tasks fill slots in list order. Slots beyond the list are cleared, and tasks
                // beyond the slot count are not shown.
                if (i < taskList.Count())
                {
                    miniTasks[i].Task = taskList.ElementAt(i);
                }
                else
                    miniTasks[i].Task = null;
            }

            Visual.SetActive((taskList.Count() > 0));
        }

        private void OnTaskChanged(UpdateMiniTaskMessage message)
        {
            if (Table != null)
            {
                MiniTaskViewModel[] miniTasks = Table.GetComponentsInChildren<MiniTaskViewModel>(true);
                foreach (var task in miniTasks)
                {
                    // Slots are matched by the reference of the wrapped ITask, and only the first
                    // match is relabelled.
                    if (task.Task != null && message.Task != null && task.Task.Task == message.Task.Task)
                    {
                        task.RefreshLabel();
                        break;
                    }
                }
            }
        }

        private void OnTaskDone(MiniTaskDoneMessage message)
        {
            MiniTaskViewModel[] miniTasks = Table.GetComponentsInChildren<MiniTaskViewModel>(true);
            foreach (var task in miniTasks)
            {
                if (task.Task != null && task.Task.Task == message.Task.Task)
                {
                    task.Task = null;
                    break;
                }
            }
            // The matching slot is cleared first, then all slots are reassigned from the manager's
            // current list.
            RefreshTasks();
        }
    }
}
