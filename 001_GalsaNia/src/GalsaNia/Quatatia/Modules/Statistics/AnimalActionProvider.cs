/*
 * Keeps per-animal counters for breeding, growing, selling and breeding at each level from 1 to
 * 10. InitializeSelf subscribes to the getAnimalActions completion and replays the cached start
 * data; each completion replaces the whole map, and the first one marks the service initialized. A
 * BRED progress raises both the level-specific key and the plain "breed" key. AnimalActions builds
 * the key names, and AnimalAction keeps its own id under "animal_id" inside the same dictionary.
 */
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Statistics
{
    public class AnimalActionProvider : ActionProvider<AnimalAction>
    {
        /// <summary>
        /// CreateAction prefills the keys for breeding levels 1 through this value.
        /// </summary>
        private const int MAX_BREEDING_ACTION_LEVEL = 10;

        private readonly IFactoryManager _factoryManager;

        private readonly StartDataManager _startDataManager;

        public AnimalActionProvider(IMessageBus bus, UserService userService, Quatatia.Modules.Statistics.IStatistics statistics, IFactoryManager factoryManager, StartDataManager startDataManager)
            : base(bus, userService, statistics)
        {
            _factoryManager = factoryManager;

            _startDataManager = startDataManager;
        }

        protected override void InitializeSelf()
        {
            _userService.getAnimalActions.OnComplete += getAnimalActions_OnComplete;
            // Seeds the counters from the cached start-data response, when one is cached, so the
            // provider is ready before any server call completes.
            if (_startDataManager.CachedResponse != null)
                getAnimalActions_OnComplete(_startDataManager.CachedResponse.User_getAnimalActions);
        }

        protected override void DeInitializeSelf()
        {
            // Removes the handler added in InitializeSelf.
            _userService.getAnimalActions.OnComplete -= getAnimalActions_OnComplete;
        }

        /// <summary>
        /// True when any loaded animal entry has the key, so an empty map returns false even for
        /// "breed"; "animal_id" is also a key of every entry.
        /// </summary>
        public override bool ProvidesAction(string action)
        {
            foreach (AnimalAction aa in _actions.Values)
            {
                if (aa.ContainsKey(action))
                    return true;
            }
            return false;

        }


        public override void ProgressAction(string action, object data, int progress)
        {

            // Any action name other than BRED or SOLD reaches InternalProgressAction with id 0.
            int animalId = 0;
            switch (action)
            {
                case AnimalActions.BRED:
                    // For BRED the data must be a BreedingActionData; another type throws
                    // InvalidCastException.
                    BreedingActionData breedingData = (BreedingActionData)data;
                    animalId = breedingData.AnimalId;

                    // For example breeding level 3 for animal 12 with progress 1: with no entry
                    // yet, this call creates one with "breed_level3" at 1 and "breed" at 0, and
                    // the call below raises "breed" to 1.
                    InternalProgressAction(AnimalActions.GetBreedingActionForLevel(breedingData.Level), breedingData.AnimalId, progress);
                    break;
                case AnimalActions.SOLD:
                    // For SOLD the data is the boxed animal id.
                    animalId = (int)data;
                    break;
            }

            InternalProgressAction(action, animalId, progress);
        }


        /// <summary>
        /// Prefills breed, grown, sold and breed_level1 to breed_level10, plus animal_id, so later
        /// += calls find every key.
        /// </summary>
        protected override AnimalAction CreateAction(string action, int id, int progress)
        {
            AnimalAction newAction = new AnimalAction { AnimalId = id };

            newAction[AnimalActions.BRED] = (action == AnimalActions.BRED) ? progress : 0;
            newAction[AnimalActions.GROWN] = (action == AnimalActions.GROWN) ? progress : 0;
            newAction[AnimalActions.SOLD] = (action == AnimalActions.SOLD) ? progress : 0;

            for (int i = 1; i <= MAX_BREEDING_ACTION_LEVEL; i++)
            {
                string animalAction = AnimalActions.GetBreedingActionForLevel(i);

                newAction[animalAction] = (action == animalAction) ? progress : 0;
            }

            return newAction;
        }


        void getAnimalActions_OnComplete(List<AnimalAction> response)
        {
            // The server list replaces all local counts; a repeated AnimalId in the response makes
            // Add throw ArgumentException.
            _actions.Clear();
            foreach (AnimalAction aa in response)
            {
                _actions.Add(aa.AnimalId, aa);
            }

            // Only the first completion sets the flag; later ones just reload the data.
            if (!IsInitialized)
                IsInitializedSelf = true;

        }
    }

    public static class AnimalActions
    {
        public const string BRED = "breed";
        public const string GROWN = "grown";
        public const string SOLD = "sold";

        private const string BREEDING_ACTION_LEVEL_BASE = "breed_level";

        /// <summary>
        /// The level is appended directly, e.g. 3 gives "breed_level3".
        /// </summary>
        public static string GetBreedingActionForLevel(int level)
        {
            return BREEDING_ACTION_LEVEL_BASE + level;
        }
    }

    public class AnimalAction : BaseAction
    {
        /// <summary>
        /// Stored as the "animal_id" entry, so it sits among the counters and shows up in key
        /// checks.
        /// </summary>
        public int AnimalId
        {
            get { return this["animal_id"]; }
            set { this["animal_id"] = value; }
        }
    }

    public class GetAnimalActionsResponse : List<AnimalAction>
    {
    }
}
