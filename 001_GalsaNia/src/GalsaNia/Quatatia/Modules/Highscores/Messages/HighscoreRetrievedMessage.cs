/*
 * Message saying that a highscore result of the given type has arrived; the window uses this type
 * to read the manager's cached result and rebuild its list.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Highscores.Messages
{
    public class HighscoreRetrievedMessage : MessageBase
    {
        private HighscoreType _highscoreType;

        public HighscoreRetrievedMessage(object sender, HighscoreType highscoreType) : base(sender)
        {
            HighscoreType = highscoreType;
        }

        public HighscoreType HighscoreType
        {
            get { return _highscoreType; }
            set { _highscoreType = value; }
        }
    }
}
