/*
 * Shows the rewards of the next level before the player reaches it. ProcessData fills the labels
 * and the reward config straight from the notification data, and closing cleans up that config.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpPreviewNotification : AbstractNotification<LevelUpPreviewNotificationData>
    {
        public LevelUpConfig Config;

        /// <summary>
        /// Does nothing until notification data is set; otherwise the config's CleanUp runs before
        /// the base close.
        /// </summary>
        public override void Close()
        {
            if (_notificationData != null)
            {
                Config.CleanUp();
                base.Close();
            }
        }

        protected override void ProcessData(LevelUpPreviewNotificationData data)
        {
            Config.TitleLabel.text = Loca.Get("level_up_preview_head");
            // needed_xp is the XP still missing, floored at 1. For example, NextLevelXp 500 and Xp
            // 480 give 20, while Xp 500 gives 1 rather than 0.
            Config.NextLevelLabel.text = Loca.Get("level_up_preview_title", "new_level", data.PreviewRewards.NewLevel.ToString(), "needed_xp", Mathf.Max(data.LevelInfo.NextLevelXp - data.LevelInfo.Xp, 1f).FormatNumber());
            Config.ContentLabel.text = Loca.Get("level_up_preview_new_cards_msg");
            Config.RewardsLabel.text = Loca.Get("level_up_preview_gratification");

            Config.Init(data.PreviewRewards.Cards.Cast<ICard>(), PrepareRewards(data), false);
        }

        /// <summary>
        /// Flattens every preview entry into one list: the entry's rewards when present, plus its
        /// money as an IntReward when positive. Premium is not added here. An entry with Money 100
        /// and no rewards yields a single Money IntReward of 100.
        /// </summary>
        protected virtual IEnumerable<VOReward> PrepareRewards(LevelUpPreviewNotificationData data)
        {
            var rewards = new List<VOReward>();

            foreach (var r in data.PreviewRewards.Rewards)
            {
                if (r.Rewards != null)
                {
                    rewards.AddRange(r.Rewards);
                }

                if (r.Money > 0)
                {
                    rewards.Add(new IntReward
                    {
                        Type = RewardType.Money,
                        Value = r.Money
                    });
                }
            }

            return rewards;
        }
    }
}
