/*
 * Holds the player's level state, starting at level 1 with zero XP and zero thresholds, and merges
 * updates from any ILevel source.
 */
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.User
{
    public class UserLevel : ILevel
    {
        private int _level;
        private long _xp;
        private long _currentLevelXp;
        private long _nextLevelXp;

        public UserLevel()
        {
            _level = 1;
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }
        public long Xp
        {
            get { return _xp; }
            set { _xp = value; }
        }
        public long CurrentLevelXp
        {
            get { return _currentLevelXp; }
            set { _currentLevelXp = value; }
        }
        public long NextLevelXp
        {
            get { return _nextLevelXp; }
            set { _nextLevelXp = value; }
        }

        /// <summary>
        /// Level and Xp are always overwritten, but each threshold only moves upward: with
        /// CurrentLevelXp 100, an update carrying 80 or the -1 that ReceivedXp gives for a missing
        /// threshold leaves 100 in place.
        /// </summary>
        public void Update(ILevel level)
        {
            Level = level.Level;
            Xp = level.Xp;
            if (level.CurrentLevelXp > CurrentLevelXp)
            {
                CurrentLevelXp = level.CurrentLevelXp;
            }
            if (level.NextLevelXp > NextLevelXp)
            {
                NextLevelXp = level.NextLevelXp;
            }
        }
    }
}
