/*
 * Binds one highscore row to an IHighscoreFieldProvider. Setting the provider redraws rank, name
 * and score and switches between the own-player and other-player markers, while null hides the
 * row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Highscores.Scripts
{
    public class HighscoreEntryViewModel : ViewModelBehavior
    {
        public Text Rank;
        public Text Name;
        public Text Score;
        
        public GameObject OwnPlayer;
        public GameObject OtherPlayer;

        private IHighscoreFieldProvider _highscoreFieldProvider;

        /// <summary>
        /// Read only during Refresh, so it must be set before HighscoreFieldProvider to take
        /// effect.
        /// </summary>
        public bool isOwn;

        public IHighscoreFieldProvider HighscoreFieldProvider
        {
            get { return _highscoreFieldProvider; }
            set
            {
                _highscoreFieldProvider = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            // Null is the reset state that ResetCard gives recycled cards.
            if (_highscoreFieldProvider == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);

                Rank.text = _highscoreFieldProvider.RankText;
                Name.text = _highscoreFieldProvider.NameText;
                Score.text = _highscoreFieldProvider.ScoreText;

                OwnPlayer.SetActive(isOwn);
                OtherPlayer.SetActive(!isOwn);
            }
        }
    }
}
