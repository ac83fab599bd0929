/*
 * Handles one mini-task slot of the task bar: setting Task shows or hides the slot and fills its
 * label, icon and tutorial button ids from the user mini-task. The label joins the localized task
 * text with the task's progress text. Clicking the description runs the task's action unless an
 * active tutorial step blocks buttons.
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Scripts;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    public class MiniTaskViewModel : MonoBehaviour, IViewModel
    {
        public GameObject TaskInfo;
        public Text TaskLabel;
        public Image Icon;
        public TutorialButton TutButton;
        public TutorialButton TutButtonDesc;
        public ParticleSystem Pulse;
        public Toggle Toggle;

        private IUserMiniTask _task;

        public MiniTaskViewModel() : base()
        { }

        private void Update()
        {
            // Deactivates the pulse object once its particles have died, so the bar's periodic
            // SetActive(true) starts again from an inactive object.
            if (!Pulse.IsAlive() && Pulse.gameObject.activeSelf)
            {
                Pulse.gameObject.SetActive(false);
            }
        }

        public void RefreshLabel()
        {
            if(_task != null)
                TaskLabel.text = TaskUtils.GetTaskText(_task.TaskTemplate.Name, _task.Task) + " " + _task.Task.ProgressText;
        }

        private void Refresh()
        {
            if (this.gameObject == null)
                return;

            if (_task == null)
            {
                this.gameObject.SetActive(false);

                // With no task the tutorial ids revert to fixed generic names. A task replaces
                // them with names carrying its template name, e.g. template cow gives
                // MiniTask_cow.
                if(TutButton != null)
                    TutButton.Id = "MiniTask";
                if(TutButtonDesc != null)
                    TutButtonDesc.Id = "MiniTaskDesc";       
            }
            else
            {
                RefreshLabel();

                this.gameObject.SetActive(true);
                
                if (Icon != null)
                    Icon.sprite = TaskUtils.GetMiniTaskIcon(_task.TaskTemplate);

                if(TutButton != null)
                    TutButton.Id = "MiniTask_" + Task.TaskTemplate.Name;

                if(TutButtonDesc != null)
                    TutButtonDesc.Id = "MiniTaskDesc_" + Task.TaskTemplate.Name;
            }
        }

        public bool TaskInfoVisible
        {
            get
            {
                return TaskInfo.activeSelf;
            }

            set
            {
                // Without a task the info panel is always hidden, whatever value is requested.
                if (_task != null)
                {
                    TaskInfo.SetActive(value);
                    RefreshLabel();
                }
                else
                    TaskInfo.SetActive(false);
            }
        }

        public void OnDescriptionClicked()
        {
            // The action runs outside a tutorial, or inside one only when the current step keeps
            // buttons active.
            if (!ServiceLocator.Instance.GetService<ITutorialManager>().InTutorial || ServiceLocator.Instance.GetService<ITutorialManager>().GetActiveTutorial().CurrentStep.KeepButtonsActive)
                _task.Task.DoAction();
        }

        public IUserMiniTask Task
        {
            get
            {
                return _task;
            }
            set
            {
                _task = value;
                Refresh();
            }
        }
    }
}
