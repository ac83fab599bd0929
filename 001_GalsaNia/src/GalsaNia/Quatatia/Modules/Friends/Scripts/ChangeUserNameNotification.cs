/*
 * Popup with a title, content text, a text input and a reward list. Init asks ActionRewardService
 * for the rewards of action 1. When the response arrives, a ListProvider that is created on first
 * use fills RewardList. ProcessData copies the title, content and close callback from the data.
 * OnInputChanged runs from ProcessData, LateInit and any outside caller, and it keeps every button
 * under ButtonGroup disabled while the trimmed input is empty.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.ActionReward;
using GalsaNia.Quatatia.Modules.ActionReward.DataTransfer;
using GalsaNia.Quatatia.Modules.Rewards;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class ChangeUserNameNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public Text InputLabel;
        public Text Content;
        public InputField Input;

        public ListConfig RewardList;

        private ListProvider<VOReward, RewardViewModel> _rewardContentProvider;
        private ActionRewardService _actionRewardService;

        protected override void Init()
        {
            base.Init();
            _actionRewardService = ServiceLocator.Instance.GetService<ActionRewardService>();
            // The handler is attached before the request is sent, so the response cannot arrive
            // before anyone listens for it.
            _actionRewardService.getRewardsForAction.OnComplete += getRewardsForAction_OnComplete;
            // The rewards come back through getRewardsForAction_OnComplete, not as a return value.
            _actionRewardService.GetRewardsForAction(1);
        }

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            Content.text = data.Content;

            _onClose = data.OnClose;

            OnInputChanged();
        }

        protected override void LateInit()
        {
            base.LateInit();
            OnInputChanged();
        }

        public void OnInputChanged()
        {
            foreach (Button buttons in ButtonGroup.GetComponentsInChildren<Button>())
            {
                // Trim makes whitespace-only input count as empty. For example, "  " disables all
                // buttons, while " a " enables them.
                buttons.interactable = !string.IsNullOrEmpty(Input.text.Trim());
            }
        }

        private void getRewardsForAction_OnComplete(GetRewardsForActionResponse response)
        {
            // If no RewardList is assigned, the response is dropped.
            if (RewardList != null)
            {
                // The provider is built once and reused, so later responses only replace its data.
                if (_rewardContentProvider == null)
                {
                    _rewardContentProvider =
                        new ListProvider<VOReward, RewardViewModel>(RewardList)
                        {
                            UpdateDelegate = UpdateReward
                        };
                }

                _rewardContentProvider.UpdateData(response.ParsedRewards);
            }
        }
        private void UpdateReward(RewardViewModel vm, VOReward data)
        {
            vm.Reward = data;
        }

    }

}
