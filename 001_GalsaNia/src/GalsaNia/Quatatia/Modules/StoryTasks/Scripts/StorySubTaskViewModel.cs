/*
 * Renders one story subtask row: localized task text, progress, a check mark and an icon. Clicking
 * the row runs the subtask's action. Every assignment to SubTask re-renders the row through
 * Refresh. Refresh calls SetIcon, which picks either a card image or a named sprite depending on
 * the kind of icon provider the evaluator has. Clicks are ignored while a tutorial runs, unless
 * its current step keeps buttons active.
 */
using System;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StorySubTaskViewModel : ViewModelBehavior, IPointerClickHandler
    {
        public Text Text;
        public Text Progress;
        /// <summary>
        /// Dark green, applied to both texts only once the subtask is finished.
        /// </summary>
        public Color FinishedColor = new Color(0f, 0.5f, 0f);
        public RectTransform Check;
        public Image Border;

        public Image TaskIcon;
        public CardImage TaskSprite;

        private VOUserStorySubTask _subTask;

        private void Refresh()
        {
            if (SubTask == null)
            {
                return;
            }
            Text.text = SubTask.TaskEvaluator == null ? string.Empty : TaskUtils.GetTaskText(SubTask.StorySubTask.Name, SubTask.TaskEvaluator);
            // A finished subtask shows target over target, so a target of 5 reads "5/5", instead
            // of the evaluator's own progress text. Without an evaluator, both texts are empty.
            Progress.text = SubTask.TaskEvaluator == null ? string.Empty : SubTask.IsFinished() ? SubTask.TaskEvaluator.Target + "/" + SubTask.TaskEvaluator.Target : SubTask.TaskEvaluator.ProgressText;

            if (SubTask.IsFinished())
            {
                Text.color = FinishedColor;
                Progress.color = FinishedColor;
            }

            Check.gameObject.SetActive(SubTask.IsFinished());
            if (Border != null)
            {
                // Border is optional; when present it is visible only for subtasks that have an
                // evaluator.
                Border.gameObject.SetActive(SubTask.TaskEvaluator != null);
            }

            if (SubTask.TaskEvaluator != null && SubTask.TaskEvaluator.IconProvider != null)
            {
                SetIcon();
            }
            else if (SubTask.TaskEvaluator != null)
            {
                // An evaluator without an icon provider leaves the icon widgets untouched and only
                // logs a warning.
                Logger.Log("[StorySubTaskViewModel] Missing Iconprovider for task: " + SubTask.StorySubTask.Name + "/" + SubTask.StorySubTask.Task + "\nHandler:" + SubTask.TaskEvaluator.GetType(),  LogLevel.Warning);
            }
        }


        private void SetIcon()
        {
            ICard _card = null;
            ITaskIconProvider iconProvider = SubTask.TaskEvaluator.IconProvider;

            // Card-image providers show the CardImage and hide the sprite icon. Any other provider
            // has its icon name looked up through IconUtils.
            if (iconProvider is TaskCardImageProvider)
            {
                _card = (iconProvider as TaskCardImageProvider).GetTaskCard();
                TaskSprite.gameObject.SetActive(true);
                TaskIcon.gameObject.SetActive(false);
                TaskSprite.Card = _card;
            }
            else
            {
                TaskSprite.gameObject.SetActive(false);
                TaskIcon.gameObject.SetActive(true);
                Sprite sprite = null;
                string iconName = SubTask.TaskEvaluator.IconProvider.GetIconName();
                sprite = IconUtils.GetIcon(iconName);

                if (sprite == null)
                {
                    Logger.Log("[StorySubTaskViewModel] Missing sprite for task: " + iconName, LogLevel.Warning);
                }
                // A missing sprite is still assigned after the warning, which clears the icon.
                TaskIcon.sprite = sprite;
            }
        }   


        public void SearchForShopCard(CardImage cardImage)
        {
        }
        #region getter / setter properties

        /// <summary>
        /// A null value is stored but leaves the display as it was, because Refresh returns early.
        /// </summary>
        public VOUserStorySubTask SubTask
        {
            get { return _subTask; }
            set
            {
                _subTask = value;
                Refresh();
            }
        }

        #endregion getter / setter properties

        #region IPointerClick

        public void OnPointerClick(PointerEventData eventData)
        {
            // Outside a tutorial, or in a tutorial step that keeps buttons active, the click is
            // passed on to the evaluator.
            if (!_serviceLocator.GetService<ITutorialManager>().InTutorial ||
                _serviceLocator.GetService<ITutorialManager>().GetActiveTutorial().CurrentStep.KeepButtonsActive)
            {
                // Subtasks without an evaluator ignore clicks.
                if (SubTask.TaskEvaluator != null)
                {
                    SubTask.TaskEvaluator.DoAction();
                }
            }
        }

        #endregion IPointerClick
    }

}
