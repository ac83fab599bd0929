/*
 * Detail panel for one story task, showing a title, advisor text with the username, an advisor
 * portrait, a subtask list and a reward list. Before OnAwake, assigning StoryTask only stores it,
 * and the first Refresh in OnAwake picks it up. After that, each assignment re-renders the panel.
 * Refresh hides the whole GameObject when there is no task. Otherwise it fills the optional
 * widgets, rebuilds both lists through lazily created providers and resets the scroll position.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Scripts.UI;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class StoryTaskViewModel : ViewModelBehavior
    {
        public Text StoryTaskTitle;
        public Text Text;
        public ListConfig RewardListConfig;
        public ListConfig TaskListConfig;
        public Image Advisor;
        /// <summary>
        /// True selects the large "advisor_" sprite names; false selects the "icon_advisor_" ones.
        /// </summary>
        public bool UseBigAdvisor;

        public ScrollRect ContentScrollRect;

        /// <summary>
        /// Set only after the first Refresh in OnAwake; until then the StoryTask setter skips
        /// rendering.
        /// </summary>
        private bool _awoken;

        private StoryTaskInfo _storyTask;
        private ListProvider<VOReward, RewardViewModel> _rewardListProvider;
        private ListProvider<VOUserStorySubTask, StorySubTaskViewModel> _subTaskListProvider;

        private IUserManager _userManager;
        private ITutorialManager _tutorial;

        public StoryTaskInfo StoryTask
        {
            get { return _storyTask; }
            set
            {
                _storyTask = value;
                if (_awoken)
                {
                    Refresh();
                }
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            Refresh();
            _awoken = true;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _userManager = _serviceLocator.GetService<IUserManager>();
            _tutorial = _serviceLocator.GetService<ITutorialManager>();
        }

        /// <summary>
        /// Public so that the notifications can re-render the panel after assigning StoryTask.
        /// </summary>
        public void Refresh()
        {
            if (StoryTask == null)
            {
                if (StoryTaskTitle != null)
                {
                    StoryTaskTitle.text = string.Empty;
                }
                // With no task, the panel deactivates its own GameObject.
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            if (StoryTaskTitle != null)
            {
                StoryTaskTitle.text = Loca.Get("story_task_" + StoryTask.Task.Name + "_title");
            }
            if (Text != null)
            {
                // Without a user manager, the username placeholder is filled with an empty string.
                string username = _userManager != null ? _userManager.User.Username : string.Empty;
                Text.text = StoryTask.IsFullfilled() ? Loca.Get("story_task_" + StoryTask.Task.Name + "_finished", "username", username) :
                                                       Loca.Get("story_task_" + StoryTask.Task.Name + "_introduction", "username", username);
            }
            if (Advisor != null)
            {
                // A Character of exactly "advisor" picks the male images; any other value picks
                // the female ones.
                bool male = StoryTask.Task.Character == "advisor";
                string advisorImageName;
                if (UseBigAdvisor)
                {
                    if (StoryTask.IsFullfilled())
                    {
                        advisorImageName = male ? "advisor_male" : "advisor_female";
                    }
                    else
                    {
                        advisorImageName = male ? "advisor_male" : "advisor_female";
                    }
                }
                else
                {
                    advisorImageName = male ? "icon_advisor_male" : "icon_advisor_female";
                }
                // A missing asset under Resources/Sprites/Icons leaves the sprite null.
                Advisor.sprite = Resources.Load<Sprite>("Sprites/Icons/" + advisorImageName);
            }

            // TaskListConfig is used without a null check, whereas the reward list is optional.
            RefreshSubTasks();

            if (RewardListConfig != null)
            {
                RefreshRewards();
            }
            RepositionScrollRect ();

        }

        private void RepositionScrollRect()
        {
            if (ContentScrollRect != null)                
            {
                RectTransform t1 = ContentScrollRect.content.transform as RectTransform;
                // Content goes back to anchored y 0 while x is kept, so each newly shown task
                // starts from the same scroll offset.
                t1.anchoredPosition = 
                    new Vector2(t1.anchoredPosition.x, 0);
                ContentScrollRect.velocity = new Vector2(0, -10);
            }

        }
            
        /// <summary>
        /// Ignores clicks during any tutorial step, unlike StorySubTaskViewModel, which allows
        /// steps that keep buttons active.
        /// </summary>
        [Obsolete("Now done in StorySubtaskViewModel")]
        public void OnSubTaskClicked(GameObject go)
        {
            if (_tutorial.InTutorial)
            {
                return;
            }

            IViewModel vm = go.GetComponent<Binder>().GetViewModel();
            var subTask = vm as StorySubTaskViewModel;
            if (subTask.SubTask.TaskEvaluator != null)
            {
                subTask.SubTask.TaskEvaluator.DoAction();
            }
        }

        private void RefreshSubTasks()
        {
            if (_subTaskListProvider == null)
            {
                _subTaskListProvider = new ListProvider<VOUserStorySubTask, StorySubTaskViewModel>(TaskListConfig)
                    {
                        UpdateDelegate = UpdateSubTask,
                    };
            }

            // The provider calls UpdateSubTask for each row, and each assignment makes that row
            // re-render itself.
            _subTaskListProvider.UpdateData(StoryTask.SubTasks);
        }

        private void RefreshRewards()
        {
            if (_rewardListProvider == null)
            {
                _rewardListProvider = new ListProvider<VOReward, RewardViewModel>(RewardListConfig)
                    {
                        UpdateDelegate = UpdateReward
                    };
            }
            var rewards = new List<VOReward>();
            // XP always comes first, even when Xp is 0. Then come the task's own rewards, minus
            // StoredMoney and UserTask, so rewards of types StoredMoney and Xp give a list of the
            // leading XP entry plus that Xp reward.
            rewards.Add(new IntReward { Type = RewardType.Xp, Value = StoryTask.Task.Xp });
            if (StoryTask.Task.Rewards != null)
            {
                foreach (var reward in StoryTask.Task.Rewards)
                {
                    if (reward.Type != RewardType.StoredMoney && reward.Type != RewardType.UserTask)
                    {
                        rewards.Add(reward);
                    }
                }
            }
            _rewardListProvider.UpdateData(rewards);
        }


        private void UpdateReward(RewardViewModel comp, VOReward data)
        {
            comp.Reward = data;
        }

        private void UpdateSubTask(StorySubTaskViewModel vm, VOUserStorySubTask data)
        {
            vm.SubTask = data;
        }
    }

}
