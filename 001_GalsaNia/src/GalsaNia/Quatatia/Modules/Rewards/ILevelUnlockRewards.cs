/*
 * Data contract for a level-up, carrying old and new level numbers plus a VOCard list and a
 * LevelupRewardData list.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public interface ILevelUnlockRewards
    {
        List<VOCard> Cards { get; set; }
        int NewLevel { get; set; }
        int OldLevel { get; set; }
        List<LevelupRewardData> Rewards { get; set; }
    }
}
