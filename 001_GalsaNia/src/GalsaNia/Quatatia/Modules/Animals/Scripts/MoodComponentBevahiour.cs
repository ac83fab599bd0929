using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Scripts
{
    /// <summary>
    /// Shows the icon of an animal's mood level: of MoodIcons only the one at the level's index is
    /// active; a level without an icon shows none.
    /// </summary>
    public class MoodComponentBevahiour : MonoBehaviour
    {
        public GameObject[] MoodIcons;

        private int _moodLevel;

        public int MoodLevel
        {
            get { return _moodLevel; }
            set
            {
                _moodLevel = value;
                for (int i = 0; i < MoodIcons.Length; i++)
                {
                    MoodIcons[i].SetActive(i == _moodLevel);
                }
            }
        }
    }
}
