/*
 * Fetches highscores through HighscoreService and caches the latest result for each HighscoreType.
 * The Retrieve methods only forward requests. The completion handlers, attached in InitializeSelf
 * and removed in DeInitializeSelf, store each result and publish a HighscoreRetrievedMessage
 * naming the type. Consumers then read the cache with GetHighScoreResult<T>, using the matching
 * entry type. Errors are only logged and leave any earlier cached result in place.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Highscores.Messages;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Highscores.DataTransfer;
using GalsaNia.Core.Utils;

namespace GalsaNia.Quatatia.Modules.Highscores
{
    public class HighscoreManager : InitializableService, IHighscoreManager
    {
        private HighscoreService _service;
        /// <summary>
        /// One slot per type; a newer result replaces the older one, whether it came from a
        /// top-only, animal or category request.
        /// </summary>
        private Dictionary<HighscoreType, IHighscoreResult> _highscores;

        public HighscoreManager(IMessageBus bus, HighscoreService service) : base(bus) {
            _service = service;
            _highscores = new Dictionary<HighscoreType, IHighscoreResult>();
        }

        public override int PriorityNum
        {
            get
            {
                return 0;
            }
        }

        public HighScoreResult<T> GetHighScoreResult<T>(HighscoreType type)
        {
            // The dictionary indexer throws KeyNotFoundException if this type has not been
            // retrieved yet. The cast throws if T does not match the stored entry type; for
            // example, Level holds VOHighscoreLevelEntry results.
            return (HighScoreResult<T>)_highscores[type];
        }

        public void RetrieveHighscore(bool topOnly)
        {
            _service.GetHighscore(topOnly);
        }

        public void RetrieveBreedingHighscore(bool topOnly,int animalId)
        {
           // The service takes the id first, so the arguments are swapped when forwarding.
           _service.GetBreedingHighscore(animalId,topOnly);
        }

        public void RetrieveAchievementHighscore(bool topOnly)
        {
            _service.GetAchievementHighscore(topOnly);
        }

        public void RetrieveProductHighscore(bool topOnly, int category)
        {
            // Category goes first here as well, the reverse of this method's parameters.
            _service.GetProductCategoryHighscore(category, topOnly);
        }

        protected override void InitializeSelf()
        {
            // Results that complete while these handlers are not attached are not cached by this
            // class.
            _service.getHighscore.OnComplete += getHighscore_onComplete;
            _service.getHighscore.OnError += getHighscore_onError;

            _service.getAchievementHighscore.OnComplete += getAchievementHighscore_onComplete;
            _service.getAchievementHighscore.OnError += getAchievementHighscore_onError;
            
            _service.getBreedingHighscore.OnComplete += getBreedingHighscore_onComplete;
            _service.getBreedingHighscore.OnError += getBreedingHighscore_onError;

            _service.getProductCategoryHighscore.OnComplete += getProductCategoryHighscore_onComplete;
            _service.getProductCategoryHighscore.OnError += getProductCategoryHighscore_onError;

            // Set only after all four request types are wired.
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _service.getHighscore.OnComplete -= getHighscore_onComplete;
            _service.getHighscore.OnError -= getHighscore_onError;

            _service.getAchievementHighscore.OnComplete -= getAchievementHighscore_onComplete;
            _service.getAchievementHighscore.OnError -= getAchievementHighscore_onError;

            _service.getBreedingHighscore.OnComplete -= getBreedingHighscore_onComplete;
            _service.getBreedingHighscore.OnError -= getBreedingHighscore_onError;

            _service.getProductCategoryHighscore.OnComplete -= getProductCategoryHighscore_onComplete;
            _service.getProductCategoryHighscore.OnError -= getProductCategoryHighscore_onError;

            // The cache is kept after de-initialization; only the handlers are removed.
            IsInitializedSelf = false;
        }

        private void getHighscore_onComplete(HighScoreResult<VOHighscoreLevelEntry> result) {
            // Stored before the message is published, so listeners reading the cache on that
            // message see the new result.
            _highscores[HighscoreType.Level] = result;
            _bus.Publish(new HighscoreRetrievedMessage(this, HighscoreType.Level));
        }

        private void getHighscore_onError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing getHighscore: " + error.message, LogLevel.Error);	
        }

        private void getAchievementHighscore_onComplete(HighScoreResult<VOHighscoreEntry> result)
        {
            _highscores[HighscoreType.Achievement] = result;
            _bus.Publish(new HighscoreRetrievedMessage(this, HighscoreType.Achievement));
        }

        private void getAchievementHighscore_onError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing getAchievementHighscore_onComplete: " + error.message, LogLevel.Error);	
        }

        private void getBreedingHighscore_onComplete(HighScoreResult<VOHighscoreBreedingEntry> result) {
            _highscores[HighscoreType.Breeding] = result;
            _bus.Publish(new HighscoreRetrievedMessage(this, HighscoreType.Breeding));
        }

        private void getBreedingHighscore_onError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing getBreedingHighscore: " + error.message, LogLevel.Error);	
        }

        private void getProductCategoryHighscore_onComplete(HighScoreResult<VOHighscoreProductEntry> result)
        {
            // Product results from every category share this single slot.
            _highscores[HighscoreType.Product] = result;
            _bus.Publish(new HighscoreRetrievedMessage(this, HighscoreType.Product));
        }

        private void getProductCategoryHighscore_onError(GalsaNia.Core.WebServices.WebError error)
        {
            Logger.Log("[Error:r]Error executing getProductCategoryHighscore: " + error.message, LogLevel.Error);	
        }
    }
}
