/*
 * Fills the park summary and trophy panels from game services that the caller passes in.
 * RefreshParkStatistics counts entities by type and reads named statistic values, then pushes each
 * number into its own StatisticSlot and localized label. Buildings that carry a MarketEntityModule
 * are counted once as markets and taken out of the building total. RefreshAchievements walks every
 * AchievementQuality value, fills one trophy slot per quality and writes the localized sum. The
 * two methods share no state and can be called in either order.
 */
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Market;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts
{
    public class AchievementStatistics : ViewModelBehavior
    {
        public StatisticSlot Buildings;
        public StatisticSlot Animals;
        public StatisticSlot Decorations;
        public StatisticSlot Markets;
        public StatisticSlot Workers;
        public StatisticSlot Customers;
        public StatisticSlot Friends;
        public StatisticSlot StarsCollected;

        public Text Level;
        public Text ParkSize;
        public Text TrophyCount;

        /// <summary>
        /// One slot per AchievementQuality value, indexed in the order Enum.GetValues returns them
        /// (sorted by underlying value); fewer slots than enum values makes RefreshAchievements
        /// throw IndexOutOfRangeException.
        /// </summary>
        public StatisticSlot[] trophies;

        public void RefreshParkStatistics(IStatistics statistic, IEntityManager entities, IUserLevelProvider user)
        {
            var buildings = entities.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
            var animals = entities.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
            var decorations = entities.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);

            float zoo_visitors = statistic.GetStatValue("visitors_at_once");
            float zoo_stars_friend = statistic.GetStatValue("friend_stars");
            float zoo_friends_count = statistic.GetStatValue("friend_invites");
            // Workers shows apprentice and expert hires added together.
            float employees_hired_count = statistic.GetStatValue("employees_apprentice_hired")
                                        + statistic.GetStatValue("employees_expert_hired");
            float market_count = 0;
            // A market is a building entity with a MarketEntityModule, so markets are counted from
            // the building list rather than queried separately.
            foreach (var building in buildings)
            {
                if (building.HasModule<MarketEntityModule>())
                    market_count++;
            }

            // Markets are subtracted so they are not shown twice, e.g. 12 building entities with 3
            // markets show 9 buildings and 3 markets.
            Buildings.Refresh(buildings.Count() - market_count);
            Animals.Refresh(animals.Count());
            Decorations.Refresh(decorations.Count());
            Markets.Refresh(market_count);
            Workers.Refresh(employees_hired_count);
            Customers.Refresh(zoo_visitors);
            StarsCollected.Refresh(zoo_stars_friend);
            Friends.Refresh(zoo_friends_count);

            // Appending string.Empty turns the numeric level into the text for the "rank"
            // placeholder.
            Level.text = Loca.Get("statistics_level_label", "rank", user.Level.Level + string.Empty);
            ParkSize.text = Loca.Get("statistics_farm_label", "farmsize", statistic.GetStatValue("zoo_extensions") + string.Empty);
        }

        public void RefreshAchievements(IAchievementManager _achievements)
        {
            int qualityID = 0;
            int sum = 0;
            foreach (AchievementQuality quality in System.Enum.GetValues(typeof(AchievementQuality)))
            {
                // The slot index advances with each quality, so the first enum value fills
                // trophies[0], the next trophies[1], and so on.
                trophies[qualityID++].Refresh(_achievements.GetUserAchievements(quality).Count());
                sum += _achievements.GetUserAchievements(quality).Count();
            }

            // The total is the sum over all qualities, e.g. 2, 5 and 1 achievements give the
            // localized label followed by " 8".
            TrophyCount.text = Loca.Get("statistics_sum") + " " + sum;
        }

    }
}
