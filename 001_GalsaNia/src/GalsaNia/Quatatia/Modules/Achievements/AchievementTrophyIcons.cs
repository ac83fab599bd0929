/*
 * Maps a quality to a resource path through its integer value, so quality 2 gives
 * "Achievements/icon_trophy_2".
 */
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public static class AchievementTrophyIcons
    {
        private static Dictionary<int, Sprite> _sprites = new Dictionary<int, Sprite>();

        public static string Get(AchievementQuality quality)
        {
            return "Achievements/icon_trophy_" + (int) quality;
        }
    }
}
