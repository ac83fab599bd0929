/*
 * Sends highscore requests to the remote service registered under the name "Highscore". In the
 * constructor, each of the four UpJsonCall fields is bound to one remote method name and typed to
 * the entry class its result holds. Every public method follows the same path: it creates a
 * message from RemoteServices, lets the matching call write its arguments into it, then queues it
 * with that call. The result therefore arrives later through the call object, not as a return
 * value.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Highscores.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class HighscoreService : BaseService
    {
        public UpJsonCall<HighScoreResult<VOHighscoreLevelEntry>> getHighscore;
        public UpJsonCall<HighScoreResult<VOHighscoreBreedingEntry>> getBreedingHighscore;
        public UpJsonCall<HighScoreResult<VOHighscoreProductEntry>> getProductCategoryHighscore;
        public UpJsonCall<HighScoreResult<VOHighscoreEntry>> getAchievementHighscore;

        /// <summary>
        /// The call fields are created only here, so they exist before any Get method can run.
        /// </summary>
        public HighscoreService(IRemoteServices remoting) : base(remoting, "Highscore")
        {
            getHighscore = new UpJsonCall<HighScoreResult<VOHighscoreLevelEntry>>(this, "getHighscore");
            getBreedingHighscore = new UpJsonCall<HighScoreResult<VOHighscoreBreedingEntry>>(this, "getBreedingHighscore");
            getProductCategoryHighscore = new UpJsonCall<HighScoreResult<VOHighscoreProductEntry>>(this, "getProductCategoryHighscore");
            getAchievementHighscore = new UpJsonCall<HighScoreResult<VOHighscoreEntry>>(this, "getAchievementHighscore");
        }

        /// <summary>
        /// topOnly is the only argument; the highscore window passes true only when Top 100 is on
        /// and friends are off.
        /// </summary>
        public void GetHighscore(bool topOnly)
        {
            WebMessage message = RemoteServices.CreateMessage();
            getHighscore.PrepareMessage(message, topOnly);
            RemoteServices.QueueMessage(getHighscore, message);
        }

        public void GetBreedingHighscore(int animalId, bool topOnly)
        {
            WebMessage message = RemoteServices.CreateMessage();
            getBreedingHighscore.PrepareMessage(message, animalId, topOnly);
            RemoteServices.QueueMessage(getBreedingHighscore, message);
        }

        public void GetProductCategoryHighscore(int category, bool topOnly)
        {
            WebMessage message = RemoteServices.CreateMessage();
            // Category and topOnly are passed in order after the message.
            getProductCategoryHighscore.PrepareMessage(message, category, topOnly);
            RemoteServices.QueueMessage(getProductCategoryHighscore, message);
        }

        public void GetAchievementHighscore(bool topOnly)
        {
            WebMessage message = RemoteServices.CreateMessage();
            getAchievementHighscore.PrepareMessage(message, topOnly);
            RemoteServices.QueueMessage(getAchievementHighscore, message);
        }
    }
}
