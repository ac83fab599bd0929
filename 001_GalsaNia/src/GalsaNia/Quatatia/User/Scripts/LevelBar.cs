/*
 * Shows the current and next level numbers as text and fills the XP bar by progress within the
 * current level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.User.Scripts
{
    public class LevelBar : MonoBehaviour
    {
        public Image CurrentXpFill;
        public Text CurrentLevel;
        public Text NextLevel;

        public void UpdateLevel(ILevel level)
        {
            CurrentLevel.text = level.Level.ToString();
            NextLevel.text = (level.Level + 1).ToString();
            // Progress is measured from the current level's threshold: Xp 150, CurrentLevelXp 100
            // and NextLevelXp 200 give 50 / 100 = 0.5 fill, and any value above 1 is capped at 1.
            long currentLevelXp = level.Xp - level.CurrentLevelXp;
            long xpDifference = System.Math.Max(0, level.NextLevelXp - level.CurrentLevelXp);            
            float currentLevelPercentage = System.Convert.ToSingle(currentLevelXp) / System.Convert.ToSingle(xpDifference);
            CurrentXpFill.fillAmount = System.Math.Min(currentLevelPercentage, 1);
        }
    }
}
