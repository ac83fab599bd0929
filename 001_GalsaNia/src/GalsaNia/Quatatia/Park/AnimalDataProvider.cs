/*
 * Models one zoo animal as a park-object data provider. It holds the server-backed animal record
 * and its template, lowers food, care and happiness on simulation ticks, and turns pins,
 * context-menu buttons and keeper jobs into batched server actions. AdvanceSimulation applies the
 * decay and UpdateSimulation shows or hides pins. Pin commits, menu clicks and DoJob lead into
 * HandleNeed or into sell, grow and product-collection requests queued on the execution batch
 * manager. ActionDone then handles the server replies by updating statistics, effects and the
 * newly-created timer. The EnclosureEntity setter keeps the enclosure link two-way, and the
 * enclosure's breeding state decides which menu buttons appear and whether removal can be
 * cancelled.
 */
namespace GalsaNia.Quatatia.Park
{
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Game.Entities.Modules;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Input;
    using GalsaNia.Quatatia.Input.ContextMenu;
    using GalsaNia.Quatatia.Input.Scripts;
    using GalsaNia.Quatatia.Modules.Breeding;
    using GalsaNia.Quatatia.Modules.Breeding.Scripts;
    using GalsaNia.Quatatia.Modules.Effects;
    using GalsaNia.Quatatia.Modules.Effects.Messages;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Jobs;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Modules.Statistics;
    using GalsaNia.Quatatia.Modules.Statistics.Messages;
    using GalsaNia.Quatatia.Modules.Tasks;
    using GalsaNia.Quatatia.Modules.Tutorial;
    using GalsaNia.Quatatia.Park.EntityModules;
    using GalsaNia.Quatatia.Park.Payment;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.Payment.Scripts;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.ValueObjects;
    using Galsania.Quatatia.Info;
    using Galsania.Quatatia.Input.Scripts;
    using Galsania.Quatatia.WebServices.DataTransfer;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// <para>The animal data provider.</para>
    /// </summary>
    public class AnimalDataProvider : ParkObjectDataProvider<VOAnimalsTemplate, VOAnimal>, IEnclosureObjectModule, IDisposable, IContextMenuGenderProvider, ICanCancelEntityRemoval, Galsania.Quatatia.Payment.ISellable, IContextMenuButtonProvider, IContextMenuProvider, ISimulationListener, IPinActionHandler, IEntityClickedModule, IVisualStateProvider, GalsaNia.Quatatia.Modules.Effects.ITimeProvider, IJobProvider, IFriendJobProvider, IInfoProvider
    {
        /// <summary>
        /// The food Need type
        /// </summary>
        public const string NEED_FOOD = "food";

        /// <summary>
        /// The care Need type
        /// </summary>
        public const string NEED_CARE = "care";

        /// <summary>
        /// The food pin
        /// </summary>
        public const string PIN_FOOD = "feed";

        /// <summary>
        /// The care pin
        /// </summary>
        public const string PIN_CARE = "care";

        /// <summary>
        /// Statistic key raised by the server-reported animal count when a handleManyAnimalCare
        /// batch finishes; the constructor also registers it as a task stat under the name clean.
        /// </summary>
        public const string STAT_CLEAN = "animals_cleaned";

        /// <summary>
        /// Statistic key raised by the server-reported animal count when a handleManyAnimalFood
        /// batch finishes; the constructor registers it as a task stat keyed by the feed pin name.
        /// </summary>
        public const string STAT_FEED = "animals_fed";

        /// <summary>
        /// The Animal's Enclosure's backing field
        /// </summary>
        private GameEntity _enclosureEntity;

        /// <summary>
        /// The statistics
        /// </summary>
        private IStatistics _statistics;

        /// <summary>
        /// The temp gender
        /// </summary>
        private AnimalGender _tempGender;

        /// <summary>
        /// <para>The instance count.</para>
        /// </summary>
        public static int InstanceCount;

        /// <summary>
        /// work that has to be done to clean or feed this animal
        /// </summary>
        private float _workToDo = 100;

        #region depedencies

        /// <summary>
        /// <para>The game constants service.</para>
        /// </summary>
        private IGameConstants _gameConstants;

        /// <summary>
        /// <para>The message bus.</para>
        /// </summary>
        private IMessageBus _messageBus;

        /// <summary>
        /// <para>The product manager.</para>
        /// </summary>
        private IProductManager _productManager;

        /// <summary>
        /// <para>The time text.</para>
        /// </summary>
        private GalsaNia.Quatatia.Modules.Effects.TimeStateProvider _timeText;

        /// <summary>
        /// <para>The happiness level thresholds.</para>
        /// </summary>
        private float[] _happinessLevelThresholds;

        /// <summary>
        /// <para>The payment service.</para>
        /// </summary>
        private ParkPaymentService _paymentService;

        /// <summary>
        /// <para>The payment manager.</para>
        /// </summary>
        private IPaymentManager _paymentManager;

        /// <summary>
        /// <para>The tutorial manager.</para>
        /// </summary>
        private ITutorialManager _tutorialManager;

        #endregion dependencies

        /// <summary>
        /// Set only in ActionDone when the server confirms createAnimal. While true,
        /// UpdateSimulation holds back pin updates until twenty real seconds have passed or one of
        /// two tutorial steps is active. It starts false, so animals built from existing data
        /// update their pins at once.
        /// </summary>
        private bool _newlyCreated;

        /// <summary>
        /// Time.realtimeSinceStartup captured when createAnimal is confirmed; UpdateSimulation
        /// compares it with the current real time to end the pin grace period.
        /// </summary>
        private float _creationTime;

        /// <summary>
        /// <para>The disposed.</para>
        /// </summary>
        [NonSerialized]
        private bool _disposed;

        #region Constructor, Destructor

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="AnimalDataProvider"/> class.</para>
        /// </summary>
        /// <param name='owner'>
        /// <para>Owner.</para>
        /// </param>
        /// <param name='template'>
        /// <para>Template.</para>
        /// </param>
        /// <param name='animal'>
        /// <para>Animal.</para>
        /// </param>
        /// <param name="executionBatchManager">
        /// <para>Execution batch manager.</para>
        /// </param>
        public AnimalDataProvider(GameEntity owner, VOAnimalsTemplate template, VOAnimal animal, ExecutionBatchManager executionBatchManager)
            : base(owner, template, animal, GameEntityTypeZoo.ANIMALS, executionBatchManager)
        {
            // Action names stored on the inherited fields for removal, update and creation;
            // ActionDone also matches createAnimal to start the pin grace period.
            removalAction = "removeAnimal";
            updateAction = "updateAnimal";
            createAction = "createAnimal";
            // Each dependency is fetched once from the service locator and none is checked for
            // null, so every listed service must be registered before any animal is constructed.
            this._statistics = ServiceLocator.Instance.GetService<IStatistics>();
            this._gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
            this._messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            this._productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
            _paymentService = ServiceLocator.Instance.GetService<ParkPaymentService>();
            _tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();
            // AddTaskStat runs on every construction, not once per species; the feed stat is
            // registered under the food pin name.
            var stats = ServiceLocator.Instance.GetService<IStatistics>();
            stats.AddTaskStat(new TaskStat("clean", STAT_CLEAN));
            stats.AddTaskStat(new TaskStat(PIN_FOOD, STAT_FEED));
            // Live-instance counter. Only the finalizer decrements it, so the figure falls after
            // garbage collection, not on Dispose.
            InstanceCount++;
            // The default sound key starts as the template's object type. If that type contains
            // baby, every _baby substring is removed, so a baby uses the same sound key as its
            // adult form; the placement sound copies the result.
            this._defaultSound = template.game_object_type;
            _newlyCreated = false;
            _creationTime = 0;
            if (this._defaultSound.Contains("baby"))
            {
                this._defaultSound = this._defaultSound.Replace("_baby", string.Empty);
            }

            _placementSound = _defaultSound;
            // Five thresholds are read from the constants animal_happiness_maximum_level_1 through
            // _5. GetHappinessLevel walks them in index order, and GetHappinessThreshold indexes
            // them by a level from 1 to 5.
            this._happinessLevelThresholds = new float[5];
            for (int i = 0; i < this._happinessLevelThresholds.Length; i++)
            {
                this._happinessLevelThresholds[i] = this._gameConstants.GetNumber("animal_happiness_maximum_level_" + (i + 1));
            }
        }

        /// <summary>
        /// <para>Gets the is baby.</para>
        /// </summary>
        /// <returns>
        /// <para>The is baby.</para>
        /// </returns>
        bool IContextMenuGenderProvider.IsBaby()
        {
            // Explicit interface implementation that forwards to the IsBaby property, which is
            // true while an adult timer is pending.
            return this.IsBaby;
        }

        /// <summary>
        /// <para>Adds the creation data.</para>
        /// </summary>
        /// <param name='list'>
        /// <para>List.</para>
        /// </param>
        protected override void AddCreationData(Dictionary<string, object> list)
        {
            // The default inits
            base.AddCreationData(list);
            // Gender falls back to the temporary gender from SetTempGender while the record has
            // none, so creation sends that choice. enclosure_id is null when the animal sits in no
            // enclosure.
            list.Add("gender", this.Gender.TypeString);
            list.Add("enclosure_id", this._enclosureEntity == null ? null : this._enclosureEntity.GetModule<EnclosureDataProvider>().Id);
        }

        /// <summary>
        /// <para>Adds the update data.</para>
        /// </summary>
        /// <param name='list'>
        /// <para>List.</para>
        /// </param>
        protected override void AddUpdateData(Dictionary<string, object> list)
        {
            // The default inits
            base.AddUpdateData(list);

            // Updates resend only the enclosure link, so moving between enclosures reaches the
            // server; gender is sent only at creation.
            list.Add("enclosure_id", this._enclosureEntity == null ? null : this._enclosureEntity.GetModule<EnclosureDataProvider>().Id);
        }

        #endregion Constructor, Destructor

        #region Need System

        /// <summary>
        /// <para>Advances the simulation.</para>
        /// </summary>
        /// <param name="state">
        /// <para>The state.</para>
        /// </param>
        public void AdvanceSimulation(Simulation.ParkState state)
        {
            // The level is sampled before any decay so handleMoodChange can tell whether a
            // threshold was crossed this tick.
            int oldHappinessLevel = this.GetHappinessLevel();

            // Each need drops by its template rate times the park's animal_need_modifier and is
            // clamped at zero. Example: current_food 30, need_food 5, modifier 2 gives 20; any
            // drop past zero leaves 0.
            this.data.current_food = Math.Max(0, this.data.current_food - template.need_food * state.ParkStateData.animal_need_modifier);
            // GetCurrentHappinessDecay reads current_happiness before this line stores the new
            // value, so the decay factor comes from the pre-tick level.
            this.data.current_happiness = Math.Max(0, this.data.current_happiness - this.GetCurrentHappinessDecay() * state.ParkStateData.animal_need_modifier);
            this.data.current_care = Math.Max(0, this.data.current_care - template.need_care * state.ParkStateData.animal_need_modifier);
            // Publishes MoodChanged only on a level change, but always refreshes the context menu
            // so its need bars show the new food and care values.
            this.handleMoodChange(oldHappinessLevel, this.GetHappinessLevel());
        }

        /// <summary>
        /// <para>Gets the happiness level.</para>
        /// </summary>
        /// <returns>
        /// <para>The happiness level.</para>
        /// </returns>
        public int GetHappinessLevel()
        {
            // Result is the 1-based index of the first threshold that happiness lies strictly
            // below, or 5 if none. Example: thresholds 20, 40, 60, 80, 100 and happiness 45 give
            // level 3; happiness 100 matches none and stays at 5.
            int level = 5;
            for (int i = 0; i < this._happinessLevelThresholds.Length; i++)
            {
                if (this.data.current_happiness < this._happinessLevelThresholds[i])
                {
                    level = i + 1;
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// <para>Gets the happiness threshold.</para>
        /// </summary>
        /// <returns>
        /// <para>The happiness threshold.</para>
        /// </returns>
        /// <param name='level'>
        /// <para>Level.</para>
        /// </param>
        public float GetHappinessThreshold(int level)
        {
            // Level is 1-based, so 0 or any value above the threshold count throws
            // IndexOutOfRangeException.
            return this._happinessLevelThresholds[level - 1];
        }

        /// <summary>
        /// <para>Gets the current happiness decay.</para>
        /// </summary>
        /// <returns>
        /// <para>The current happiness decay.</para>
        /// </returns>
        public float GetCurrentHappinessDecay()
        {
            // Decay equals the template's base rate times a per-level factor looked up by key. For
            // example, level 2 reads animal_happiness_decay_factor_level_2, so each mood level can
            // decay at its own speed.
            return this.Template.happiness_decay * this._gameConstants.GetNumber("animal_happiness_decay_factor_level_" + this.GetHappinessLevel());
        }

        private void handleMoodChange(int oldHappinessLevel, int newHappinessLevel)
        {
            // MoodChanged carries both levels and the owner's cell so listeners can react at the
            // animal's position.
            if (oldHappinessLevel != newHappinessLevel)
            {
                this._messageBus.Publish<MoodChanged>(new MoodChanged(this, oldHappinessLevel, newHappinessLevel, Owner.Spatial.Cell));
            }

            this._messageBus.Publish<RefreshContextMenuMessage>(new RefreshContextMenuMessage(this));
        }

        #endregion Need System

        #region Actions

        /// <summary>
        /// <para>Commits the pin action.</para>
        /// </summary>
        /// <param name='pinName'>
        /// <para>Pin name.</para>
        /// </param>
        public void CommitPinAction(string pinName)
        {
            // Every pin except sell plays the animal sound first; selling plays collect_money only
            // after the popup is confirmed.
            if (pinName != "sell")
            {
                this.PlaySound();
            }

            // Food and care go to HandleNeed together with the id of the first feeding or drinking
            // object in the enclosure, or -1 when none is found.
            if (pinName == PIN_FOOD)
            {
                this.HandleNeed(NEED_FOOD, this.FindEnclosureObjectId(EnclosureObjectType.FEEDING));
            }
            else if (pinName == PIN_CARE)
            {
                this.HandleNeed(NEED_CARE, this.FindEnclosureObjectId(EnclosureObjectType.DRINKING));
            }
            else if (pinName == "finish")
            {
                // Finishing growth clears data.adult_date_delta and sets productions_left to 10
                // before the server replies. babyGrown is queued on the immediate batch, while the
                // other pin actions use the lazy batch.
                this.data.adult_date_delta = null;
                this.data.productions_left = 10;
                _executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, this.data.cell_x, this.data.cell_y, new Dictionary<string, object>()
                {
                    { "action", "babyGrown" },
                    { "id", this.data.id }
                });
                PlaySound("animal_finished");
            }
            else if (pinName == "fetch_wares")
            {
                // Collection proceeds only if the warehouse can take the template's
                // product_quantity; otherwise the pin press does nothing.
                if (_productManager.HasWarehouseSpace(Template.product_quantity))
                {
                    // The local product timer is restarted with DeltaTime(1000) before
                    // handleAnimalProducts is queued on the lazy batch.
                    this.data.product_completion_delta = new DeltaTime(1000);
                    _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, this.data.cell_x, this.data.cell_y, new Dictionary<string, object>()
                    {
                        { "action", "handleAnimalProducts" },
                        { "id", this.data.id }
                    });
                    PlaySound("collect_resource");
                }
            }
            else if( pinName == "sell")
            {
                // OnSell only opens a confirmation popup; the sale request is queued later by
                // OnSellConfirmed.
                this.OnSell();
            }
        }

        /// <summary>
        /// Checks if Animal may handle a need process
        /// </summary>
        /// <param name="need">
        /// The Need to handle
        /// </param>
        /// <param name="threshold">The threshold</param>
        /// <returns>
        /// <c>True</c> if Animal may update the desired property
        /// </returns>
        public bool MayHandleNeed(string need, float threshold = -1)
        {
            // A negative threshold, including the default -1, means the animal_need_threshold
            // constant is used; 0 or above overrides it.
            if (threshold < 0)
            {
                threshold = _gameConstants.GetNumber("animal_need_threshold");
            }

            // A need can be handled only at or below the threshold. For example, threshold 50
            // allows care at 50 but not at 51; unknown need names always return false.
            switch (need)
            {
                case NEED_CARE:
                    return this.data.current_care <= threshold;

                case NEED_FOOD:
                    return this.data.current_food <= threshold;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles the given Need
        /// </summary>
        /// <param name="need">
        /// The need to handle
        /// </param>
        /// <param name="enclosureObjectId">
        /// The enclosure object id needed for request
        /// </param>
        public void HandleNeed(string need, int enclosureObjectId)
        {
            // Uses the constant threshold, so pins, menu buttons, DoJob and friend-free paths all
            // share one cutoff.
            if (!MayHandleNeed(need))
            {
                return;
            }

            // Resets the keeper work counter so the next AnimalKeeping job starts again from 100.
            this._workToDo = 100;
            string action = string.Empty;
            string pin = string.Empty;
            float gainNeed = 0;
            float xp = 0;
            float happiness = 0;
            // The chosen need is refilled to 100 locally before the server answers, and gainNeed
            // records how much was missing. Example: current_care 30 gives gainNeed 70; with
            // need_care_xp 0.5 that yields 35 XP.
            switch (need)
            {
                case NEED_CARE:
                    action = "handleManyAnimalCare";
                    gainNeed = 100 - this.data.current_care;
                    this.data.current_care = 100;
                    pin = NEED_CARE;
                    xp = this.Template.need_care_xp;
                    // The shown happiness amount is (100 minus a template need rate) times
                    // happiness_gain. It only drives the effect; data.current_happiness is not
                    // changed here.
                    happiness = (100 - this.template.need_food) * this.template.happiness_gain;
                    break;
                case NEED_FOOD:
                    action = "handleManyAnimalFood";
                    gainNeed = 100 - this.data.current_food;
                    this.data.current_food = 100;
                    pin = PIN_FOOD;
                    xp = this.Template.need_food_xp;
                    happiness = (100 - this.template.need_care) * this.template.happiness_gain;
                    break;
            }

            // The pin name set by the switch is hidden with the animal pin effect; MayHandleNeed
            // has already rejected unknown needs, so the switch always assigns it.
            if (this.Owner.HasModule<PinModule>())
            {
                this.Owner.GetModule<PinModule>().HidePin(pin, new EffectConfig { EffectType = EffectType.AnimalPinEffect });
            }

            var args = new Dictionary<string, object>();
            args.Add("enclosure_object_id", enclosureObjectId);
            // The request joins a multi-entity batch action under the chosen action name, and
            // ActionDone later counts the animals in the result for the statistics.
            this._executionBatchManager.LazyBatch.AddEntityToMultiBatchAction(this, action, this.data.id, args);

            // XP is rounded up, so a fractional gain above zero shows at least 1 (0.2 becomes 1).
            // The effect appears only for positive amounts, but GrantedXpLocal runs either way.
            var xpGain = xp * gainNeed;
            var realxpGain = (int)Math.Ceiling(xpGain);
            if (realxpGain > 0)
            {
                var xpEffect = new ShowEffectMessage(this, EffectType.XpGainEffect);
                xpEffect.Amount = realxpGain;
                xpEffect.GameCell = this.Owner.GetModule<PinModule>().GetPinCell();
                this._messageBus.Publish(xpEffect);
            }
            this._userlevel.GrantedXpLocal(realxpGain);

            // The happiness effect is floored and published even when its amount is zero or
            // negative.
            var happinessEffect = new ShowEffectMessage(this, EffectType.HappinessGainEffect);
            happinessEffect.Amount = (int)Math.Floor(happiness);
            happinessEffect.GameCell = this.Owner.GetModule<PinModule>().GetPinCell();
            this._messageBus.Publish(happinessEffect);

            // Babies also show a time gain of 100 × (need_food_speedup + need_care_speedup),
            // rounded up and shown as a negative amount. Example: speedups 0.25 each give -50.
            if (this.IsBaby)
            {
                var timegain = Math.Ceiling(100 * (template.need_food_speedup + template.need_care_speedup));
                var efx = new ShowEffectMessage(this, EffectType.TimeGainEffect);
                efx.Amount = -(int)timegain;
                efx.GameCell = this.Owner.GetModule<PinModule>().GetPinCell();
                this._messageBus.Publish(efx);
            }

            // xp for handling need from enclosure objects
            if (this.EnclosureEntity == null)
            {
                return;
            }

            // Every enclosure-object provider in the enclosure is checked; only charged ones that
            // list this need add a bonus.
            var containedObjects = this.EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany((each) => { return each.GetModules<EnclosureObjectDataProvider>(); });
            foreach (var eachObject in containedObjects)
            {
                var checkedNeeds = eachObject.GetNeedsToCheck();
                if (!checkedNeeds.Contains(need) || !eachObject.Charged)
                {
                    continue;
                }

                // The bonus is a percentage of the unrounded base xpGain, so it does not depend on
                // the ceiling applied above.
                int bonus = eachObject.Template.bonus;
                if (bonus > 0)
                {
                    // The premium multiplier defaults to 1 for ChargedPremium 0 and 2 otherwise,
                    // unless a constant enclosure_refill_xp_multiplier_<ChargedPremium> exists,
                    // which then replaces it.
                    var multiplierkey = "enclosure_refill_xp_multiplier_" + eachObject.Data.ChargedPremium;
                    float multiplier = eachObject.Data.ChargedPremium == 0 ? 1 : 2;
                    if (Services.Const.Has(multiplierkey))
                    {
                        multiplier = Services.Const.Get(multiplierkey);
                    }

                    // Example: xpGain 35, bonus 20 and multiplier 2 give ceil(14) = 14 extra XP,
                    // shown at the enclosure object's cell rather than at the pin.
                    float xpEnclosureGain = (int)Math.Ceiling(xpGain * bonus / 100 * multiplier);
                    var realreallyxpGain = xpEnclosureGain;
                    if (realreallyxpGain > 0)
                    {
                        var realxpGainEffect = new ShowEffectMessage(this, EffectType.XpGainEffect);
                        realxpGainEffect.Amount = (int)realreallyxpGain;
                        realxpGainEffect.GameCell = eachObject.Owner.Spatial.Cell;
                        this._messageBus.Publish(realxpGainEffect);
                    }

                    this._userlevel.GrantedXpLocal((int)realreallyxpGain);
                }
            }
        }

        /// <summary>
        /// Finds the enclosure object to be used fo the given need
        /// </summary>
        /// <param name="type">The object Type</param>
        /// <returns>
        /// </returns>
        private int FindEnclosureObjectId(EnclosureObjectType type)
        {
            // Returns -1 when no enclosure is set or no contained object has the requested type;
            // the first match in container order wins.
            if (this._enclosureEntity == null)
            {
                return -1;
            }

            EnclosureContainerModule enclosureContainer = this._enclosureEntity.GetModule<EnclosureContainerModule>();
            GameEntity result = enclosureContainer.ContainedUnits.FirstOrDefault(each => { return each.HasModule<EnclosureObjectDataProvider>() && each.GetModule<EnclosureObjectDataProvider>().EnclosureObjectType == type; });
            return result == null ? -1 : result.GetModule<EnclosureObjectDataProvider>().Id;
        }

        /// <summary>
        /// <para>Updates the pins.</para>
        /// </summary>
        private void UpdatePins()
        {
            // Pins change only once the server knows the entity and the owner has a pin module;
            // otherwise the call does nothing.
            if (this.IsServerKnown && this.Owner.HasModule(typeof(PinModule)))
            {
                if (this.ProductReady)
                {
                    this.Owner.GetModule<PinModule>().ShowPin("fetch_wares", 1);
                }
                else
                {
                    this.Owner.GetModule<PinModule>().HidePin("fetch_wares");
                }

                if (this.CanGrow)
                {
                    this.Owner.GetModule<PinModule>().ShowPin("finish", 1);
                }
                else
                {
                    this.Owner.GetModule<PinModule>().HidePin("finish");
                }

                // Food and care pins appear only when a need is completely empty, whereas
                // MayHandleNeed allows handling anywhere up to the threshold, so the menu can feed
                // an animal that shows no pin.
                if (this.data.current_food <= 0)
                {
                    this.Owner.GetModule<PinModule>().ShowPin(AnimalDataProvider.PIN_FOOD, 2);
                }
                else
                {
                    this.Owner.GetModule<PinModule>().HidePin(AnimalDataProvider.PIN_FOOD);
                }

                if (this.data.current_care <= 0)
                {
                    this.Owner.GetModule<PinModule>().ShowPin(AnimalDataProvider.PIN_CARE, 3);
                }
                else
                {
                    this.Owner.GetModule<PinModule>().HidePin(AnimalDataProvider.PIN_CARE);
                }

                // The sell pin shows only for a producing species (product_id not 0) that is adult
                // and has no productions left.
                if (template.product_id != 0 && data.productions_left <= 0 && data.adult_date_delta == null)
                {
                    this.Owner.GetModule<PinModule>().ShowPin("sell", 4);
                }
                else
                {
                    this.Owner.GetModule<PinModule>().HidePin("sell");
                }
            }
        }

        #endregion Actions

        /// <summary>
        /// <para>Updates the simulation.</para>
        /// </summary>
        public void UpdateSimulation()
        {
            // Animals not created in this session update pins on every call. Freshly created ones
            // wait twenty real seconds after the createAnimal reply, except during tutorial steps
            // tutorial_007_03 and tutorial_008_02, where pins update at once.
            if( _newlyCreated == false )
            {
                UpdatePins();
            }
            else
            {
                if ((_tutorialManager.InTutorial && (_tutorialManager.GetActiveTutorial().CurrentStep.StepID == "tutorial_007_03" || _tutorialManager.GetActiveTutorial().CurrentStep.StepID == "tutorial_008_02"))
                    || (_newlyCreated && Time.realtimeSinceStartup - _creationTime > 20f))
                {
                    UpdatePins();
                }
            }
        }

        /// <summary>
        /// <para> Response to action done messages. </para>
        /// </summary>
        /// <param name="result">
        /// <para> The action result. </para>
        /// </param>
        public override void ActionDone(ExecutionBatchResult result)
        {
            // default actions
            base.ActionDone(result);

            // Results are matched by action name. The feed and clean statistics rise by the number
            // of entries in the server's animals list, so one multi-animal batch counts each
            // animal.
            if (result.action == "handleManyAnimalCare")
            {
                this._statistics.IncrementStat(AnimalDataProvider.STAT_CLEAN, result.objects["animals"].Count());
            }

            if (result.action == "handleManyAnimalFood")
            {
                this._statistics.IncrementStat(AnimalDataProvider.STAT_FEED, result.objects["animals"].Count());
            }

            // After a sale the context menu is hidden and the sold counters are updated; a money
            // effect appears only for a positive default-currency balance.
            if (result.action == "sellAnimal")
            {
                this._messageBus.Publish<HideContextMenuMessage>(new HideContextMenuMessage(this, this.Owner));
                this._messageBus.Publish<UpdateStatActionMessage>(new UpdateStatActionMessage(this, "sold", this.Data.animal_id, 1));
                this._statistics.IncrementStat("animals_sold", 1);
                if (result.balance != null && result.balance.BalanceDefault > 0)
                {
                    this._messageBus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.MoneyGainEffect) { Amount = result.balance.BalanceDefault, GameCell = this.Owner.Spatial.Cell });
                }
            }

            if (result.action == "handleAnimalProducts")
            {
                // One produced stat message is sent per dropped resource with its product id and
                // amount, while productions_collected rises by one per collection regardless of
                // how many items dropped.
                var views = result.dropped_resources;
                foreach (var view in views)
                {
                    this._messageBus.Publish<UpdateStatActionMessage>(new UpdateStatActionMessage(this, "produced", view.ProductId, view.Amount));
                }

                this._statistics.IncrementStat("productions_collected", 1);
            }

            // Starts the pin grace period that UpdateSimulation checks.
            if (result.action == "createAnimal")
            {
                _newlyCreated = true;
                _creationTime = Time.realtimeSinceStartup;
            }
        }

        #region IEnclosureObject

        /// <summary>
        /// <para>Gets the allowed enclosure types.</para>
        /// </summary>
        /// <returns>
        /// <para>The allowed enclosure types.</para>
        /// </returns>
        public uint AllowedEnclosureTypes
        {
            get
            {
                return template.allowed_enclosure_types;
            }
        }

        /// <summary>
        /// <para>Gets the max roomates.</para>
        /// </summary>
        /// <returns>
        /// <para>The max roomates.</para>
        /// </returns>
        public int MaxRoommates
        {
            get
            {
                return template.max_roommates;
            }
        }

        /// <summary>
        /// <para>Gets the required space.</para>
        /// </summary>
        /// <returns>
        /// <para>The required space.</para>
        /// </returns>
        public int RequiredSpace
        {
            get
            {
                return template.required_space;
            }
        }

        #endregion IEnclosureObject

        #region Animal

        public int AnimalID
        {
            get
            {
                return template.animal_id;
            }
        }

        /// <summary>
        /// Gets the index of the parent.
        /// </summary>
        /// <value>
        /// The index of the parent.
        /// </value>
        public int? ParentID
        {
            get
            {
                return this.template.parent_id;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has parent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has parent; otherwise, <c>false</c>.
        /// </value>
        public bool HasParent
        {
            get
            {
                // A parent id of zero or below counts as no parent, the same as null.
                return this.ParentID.HasValue && this.ParentID.Value > 0;
            }
        }

        /// <summary>
        /// <para>Gets a value indicating whether this instance is baby.</para>
        /// </summary>
        /// <value>
        /// <para><c>true</c> if this instance is baby; otherwise, <c>false</c>.</para>
        /// </value>
        public bool IsBaby
        {
            get
            {
                // Babyhood depends only on a pending adult timer; clearing the timer (the finish
                // pin does) makes the animal an adult.
                return this.Data.adult_date_delta != null;
            }
        }

        /// <summary>
        /// <para>Gets a value indicating whether this instance has product ready.</para>
        /// </summary>
        /// <value>
        /// <para><c>true</c> if Product is ready; otherwise, <c>false</c>.</para>
        /// </value>
        public bool ProductReady
        {
            get
            {
                // Ready when a completion exists and no seconds remain, so a remaining time of
                // exactly 0 counts as ready.
                return this.Data.ProductCompletion.HasValue && !(this.Data.product_completion_delta.GetRemainingSeconds() > 0);
            }
        }

        /// <summary>
        /// <para>Gets a value indicating whether this instance can grow.</para>
        /// </summary>
        /// <value>
        /// <para><c>true</c> if this instance can grow; otherwise, <c>false</c>.</para>
        /// </value>
        public bool CanGrow
        {
            get
            {
                // Growth is possible once the adult timer has run out, including 0 seconds
                // remaining; an animal with no timer never can grow.
                return this.Data.adult_date_delta != null && !(this.Data.adult_date_delta.GetRemainingSeconds() > 0);
            }
        }

        /// <summary>
        /// <para>Gets the game object type.</para>
        /// </summary>
        /// <value>
        /// <para>The type of the species.</para>
        /// </value>
        public string SpeciesType
        {
            get
            {
                if (this.IsBaby)
                {
                    // For babies the last four characters, the length of baby, are cut from the
                    // template's object type.
                    return template.game_object_type.Substring(0, template.game_object_type.Length - "baby".Length);
                }

                return this.template.game_object_type;
            }
        }

        /// <summary>
        /// <para>Gets the current mood factor.</para>
        /// </summary>
        /// <value>
        /// <para>The current mood factor.</para>
        /// </value>
        public float CurrentMoodFactor
        {
            get
            {
                // Maps AverageNeed to a factor: above 0.75 gives 2, above 0.5 gives 1, above 0.25
                // gives 0.5, else 0.1. Example: care 80 and food 60 average 0.7, giving factor 1.
                float averageNeed = this.AverageNeed;
                if (averageNeed > 0.75f)
                {
                    return 2;
                }

                if (averageNeed > 0.5f)
                {
                    return 1;
                }

                if (averageNeed > 0.25f)
                {
                    return 0.5f;
                }

                return 0.1f;
            }
        }

        /// <summary>
        /// <para>Gets the average need.</para>
        /// </summary>
        /// <value>
        /// <para>The average need.</para>
        /// </value>
        public float AverageNeed
        {
            get
            {
                // Dividing the sum by 200 turns two needs of 100 into 1.0 and two empty needs into
                // 0.
                return (this.data.current_care + this.data.current_food) / 200.0f;
            }
        }

        /// <summary>
        /// Gets the Animal's Gender
        /// </summary>
        /// <value>
        /// The gender object.
        /// </value>
        public AnimalGender Gender
        {
            get
            {
                // The server-assigned gender takes priority once set; until then the temporary
                // gender chosen before creation is returned.
                if (this.data.Gender != null)
                {
                    return this.data.Gender;
                }

                return this._tempGender;
            }
        }

        /// <summary>
        /// Sets a temporary Gender until its set by the server to be used for visuals
        /// </summary>
        /// <param name="gender">The Gender</param>
        public void SetTempGender(AnimalGender gender)
        {
            // The renderer state is switched only while the record has no gender, so a
            // server-assigned gender is never overridden visually.
            this._tempGender = gender;
            if (this.data.Gender == null)
            {
                this.GetEntity().Renderer.State = gender == AnimalGender.FEMALE ? "female" : "male";
            }
        }

        /// <summary>
        /// Gets the breeding prob.
        /// </summary>
        /// <value>
        /// The breeding prob.
        /// </value>
        public float BreedingProb
        {
            get
            {
                return this.template.breeding_prob;
            }
        }

        /// <summary>
        /// Gets the breeding duration.
        /// </summary>
        /// <value>
        /// The breeding duration.
        /// </value>
        public int BreedingDuration
        {
            get
            {
                return this.template.breeding_duration;
            }
        }

        /// <summary>
        /// Returns a unit step from directionFrom toward the nearest occupied cell, with each axis
        /// reduced to -1, 0 or 1. Example: from (2,5) with closest cell (6,5) the result is (1,0).
        /// </summary>
        public Cell GetJobDirection(Cell directionFrom)
        {
            var occupiedCell = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);
            int x = occupiedCell.X - directionFrom.X;
            int y = occupiedCell.Y - directionFrom.Y;
            if (x != 0)
            {
                x = x < 0 ? -1 : 1;
            }

            if (y != 0)
            {
                y = y < 0 ? -1 : 1;
            }

            return Cell.GetCell(x, y);
        }

        /// <summary>
        /// Only AnimalKeeping jobs are offered, and only while food or care is completely empty,
        /// matching the pin rule rather than MayHandleNeed.
        /// </summary>
        public bool HasJob(JobType jobType)
        {
            if (this.Owner == null || jobType != JobType.AnimalKeeping)
            {
                return false;
            }

            return this.data.current_food <= 0 || this.data.current_care <= 0;
        }

        /// <summary>
        /// Each call subtracts power from _workToDo. At zero or below, the animal is fed first, or
        /// cared for if food is not empty, through the pin path. Example: power 30 from 100 goes
        /// 70, 40, 10, -20, acting on the fourth call.
        /// </summary>
        public void DoJob(JobType jobType, float power)
        {
            if (jobType == JobType.AnimalKeeping)
            {
                _workToDo -= power;
                if (_workToDo > 0)
                {
                    return;
                }

                if (this.data.current_food <= 0)
                {
                    this.CommitPinAction(PIN_FOOD);
                }
                else if (this.data.current_care <= 0)
                {
                    this.CommitPinAction(PIN_CARE);
                }
            }
        }

        #endregion Animal

        #region Others

        /// <summary>
        /// <para>Gets or sets the enclosure entity.</para>
        /// </summary>
        /// <value>
        /// <para>The enclosure entity.</para>
        /// </value>
        public GameEntity EnclosureEntity
        {
            get
            {
                return this._enclosureEntity;
            }

            set
            {
                // Assigning the current enclosure again returns early and skips a redundant
                // unregister and register.
                if (this._enclosureEntity == value)
                {
                    return;
                }

                // The old enclosure's container, if it has one, drops the owner before the new
                // link is stored.
                if (this._enclosureEntity != null)
                {
                    var oldParent = this._enclosureEntity;
                    this._enclosureEntity = null;

                    var container = oldParent.GetModule<EnclosureContainerModule>();
                    if (container != null)
                    {
                        container.UnregisterContainedEntity(this.Owner);
                    }
                }

                // Storing a ref
                this._enclosureEntity = value;

                // The record's enclosure_instance_id follows the link and becomes null when the
                // animal leaves; a new enclosure must carry an EnclosureDataProvider.
                this.data.enclosure_instance_id = value == null ? null : this._enclosureEntity.GetModule<EnclosureDataProvider>().Id;

                if (this._enclosureEntity != null)
                {
                    // Registering the owner with the new container keeps the link two-way, which
                    // GetButtons, GetCancelResult and HandleNeed rely on when they read the
                    // contained units.
                    this._enclosureEntity.GetModule<EnclosureContainerModule>().RegisterContainedEntity(this.Owner);
                }
            }
        }

        #endregion

        #region Friends

        /// <summary>
        /// Get a List of Friend Jobs
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FriendTask> GetPotentialFriendJobs()
        {
            // Offers care and feed as friend tasks; each FriendTask receives the message bus, the
            // animal pin effect config and PlaySound as its callback.
            return new string[]
            {
                PIN_CARE, PIN_FOOD
            }.Select(each => new FriendTask(each, this.Owner, this._messageBus, new EffectConfig { EffectType = EffectType.AnimalPinEffect }, PlaySound));
        }

        #endregion

        #region Click Handlers

        /// <summary>
        /// Called when Breeding was Clicked in the Context Menu
        /// </summary>
        /// <param name="b">
        /// The Context Menu Button
        /// </param>
        private void OnRemoveBreedingClicked(ContextMenuButton b)
        {
        }

        /// <summary>
        /// Called in the Context Menu Care was clicked
        /// </summary>
        /// <param name="button">
        /// The button.
        /// </param>
        private void OnCare(ContextMenuButton button)
        {
            // Same route as the care pin, but without the sound that CommitPinAction plays.
            this.HandleNeed(NEED_CARE, this.FindEnclosureObjectId(EnclosureObjectType.DRINKING));
        }

        /// <summary>
        /// Called in the Context Menu Feed was clicked
        /// </summary>
        /// <param name="button">
        /// The button.
        /// </param>
        private void OnFeed(ContextMenuButton button)
        {
            // Same route as the food pin, but without the sound that CommitPinAction plays.
            this.HandleNeed(NEED_FOOD, this.FindEnclosureObjectId(EnclosureObjectType.FEEDING));
        }

        /// <summary>
        /// Called in the context menu Sell was clicked
        /// </summary>
        /// <param name="button">
        /// The button
        /// </param>
        private void OnSell(ContextMenuButton button = null)
        {
            // Shows a direct-sell popup for the owner entity; its single sell button calls
            // OnSellConfirmed, and until then nothing is sold.
            this._messageBus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, typeof(DirectSellNotification), new NotificationButton[]
            {
                new NotificationButton("   " + Loca.Get("alert_button_sell") + "   ", OnSellConfirmed, true)
            }, new DirectSellNotificationData { Entity = this.Owner }));
        }

        /// <summary>
        /// Called in the context menu Finish was clicked
        /// </summary>
        /// <param name="button">
        /// The button
        /// </param>
        private void OnFinish(ContextMenuButton button = null)
        {
            if (this.Owner == null)
            {
                return;
            }

            // Returns early without an owner. It plays the finish sound and resets the default
            // sound to the full template type.
            PlaySound("animal_finished");
            this._defaultSound = template.game_object_type;
            float hourCap = _gameConstants.GetNumber("finish_animal_hour_cap");
            float priceCap = _gameConstants.GetNumber("finish_animal_hour_cap_increase");
            // Remaining growth time is rounded up to whole hours, and is 0 when no adult timer
            // exists.
            float hourPrice = this.data.adult_date_delta == null ? 0 : (float)Math.Ceiling(this.data.adult_date_delta.GetRemainingSeconds() / 60f / 60f);
            var buyOption = this._paymentManager.GetBuyOption("finish_animal_fee");
            // Each started block of hourCap hours adds priceCap to the base finish_animal_fee.
            // Example: 5 h 10 min left rounds to 6 h; with a cap of 4 and an increase of 2,
            // ceil(6/4) = 2 steps add 4.
            var newprice = new VOPrice { Price = (int)(buyOption.Price + Math.Ceiling(hourPrice / hourCap) * priceCap), Currency = buyOption.Currency };
            var request = new FinishAnimalRequest(this, newprice, this._paymentService);
            // The payment manager runs the request with the computed price; this method itself
            // changes no animal data.
            this._paymentManager.ExecuteRequest(request);
        }

        /// <summary>
        /// Called after the Sell Prompt was confirmed
        /// </summary>
        /// <param name="notification">
        /// The Notification that was confermed
        /// </param>
        private void OnSellConfirmed(INotification notification)
        {
            // IsRemoving is set before the sellAnimal request is queued, so
            // AvoidContextMenuWhenHandled suppresses the menu while the sale is pending.
            this.IsRemoving = true;
            this.PlaySound("collect_money");
            _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, this.data.cell_x, this.data.cell_y, new Dictionary<string, object>()
            {
                { "action", "sellAnimal" },
                { "id", this.data.id }
            });
        }

        private void OnBreed(ContextMenuButton button)
        {
            // Requires an enclosure that contains a breeding object; GetButtons shows this button
            // only when one is found.
            EnclosureObjectBreedingModule breedingModule = this.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectBreedingModule>().FirstOrDefault();
            var breedingObject = breedingModule.Owner.GetModule<EnclosureObjectDataProvider>();
            this._messageBus.Publish<Navigate>(new Navigate(this, typeof(BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new BreedingWindowAction() { BreedingObjectDataProvider = breedingObject, Enclosure = this.EnclosureEntity, BreedingModule = breedingModule }, true));
        }

        #endregion

        /// <summary>
        /// Gets the animal's gender
        /// </summary>
        /// <returns>
        /// The animal's gender
        /// </returns>
        public AnimalGender GetGender()
        {
            return this.data.Gender;
        }

        /// <summary>
        /// Gets the ability to cancel the removal of this entity.
        /// </summary>
        /// <returns>
        /// The Removal mechanism
        /// </returns>
        public EntityRemovalCancelResult GetCancelResult()
        {
            // Requires an enclosure. Removal is blocked only while a breeding runs there and no
            // other adult of the same gender is contained; otherwise the empty result allows it.
            var breedingModule = this.EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectBreedingModule>().FirstOrDefault();
            if (breedingModule == null || breedingModule.CurrentBreeding == null)
            {
                return EntityRemovalCancelResult.Empty;
            }

            // Except leaves out this instance, so only the other animals in the enclosure are
            // compared.
            var others = this.EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany((each) => { return each.GetModules<AnimalDataProvider>(); }).Except(Enumerable.Repeat(this, 1));
            if (others.Any(each => { return !each.IsBaby && each.Gender.Equals(this.Gender); }))
            {
                return EntityRemovalCancelResult.Empty;
            }

            return new NeededForBreedingCancelResult();
        }

        public void Dispose()
        {
            // Standard dispose pattern; suppressing finalization means the finalizer, and so its
            // InstanceCount decrement, will not run after an explicit Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Implementations of IManagedEntityModule

        /// <summary>
        /// <para>Releases unmanaged and - optionally - managed resources.</para>
        /// </summary>
        /// <param name='explicitCall'>
        /// <para>Set to <c>true</c> to release both managed and unmanaged resources; false to release only unmanaged resources.</para>
        /// </param>
        protected virtual void Dispose(bool explicitCall)
        {
            // The flag makes repeated Dispose calls return at once.
            if (this._disposed)
            {
                return;
            }

            if (explicitCall)
            {
                // Only an explicit dispose unlinks the enclosure through the setter and ends the
                // time text; a finalizer run skips these managed objects.
                this.EnclosureEntity = null;
                if (this._timeText != null)
                {
                    this._timeText.End();
                    this._timeText = null;
                }
            }

            this._disposed = true;
        }

        /// <summary>
        /// <para>Finalizes an instance of the <see cref="AnimalDataProvider"/> class.</para>
        /// </summary>
        ~AnimalDataProvider()
        {
            this.Dispose(false);
            // InstanceCount is decremented only here.
            InstanceCount--;
        }

        #endregion

        /// <summary>
        /// <para>Determines whether this instance has visual state the specified state.</para>
        /// </summary>
        /// <returns>
        /// <para><c>true</c> if this instance has visual state the specified state; otherwise, <c>false</c>.</para>
        /// </returns>
        /// <param name='state'>
        /// <para>State.</para>
        /// </param>
        public bool HasVisualState(string state)
        {
            // Only the baby and female visual states are reported; any other state name returns
            // false.
            return (state == "baby" && this.IsBaby) || (state == "female" && object.Equals(this.Gender, AnimalGender.FEMALE));
        }

        public string GetNameLevel()
        {
            // Uses the custom name when it is neither null nor empty, else the localized default
            // name, followed by the localized level text in parentheses.
            return (this.data.name != null && this.data.name != string.Empty ? this.data.name : Loca.Get(this._template.game_object_type + "_name")) + " (" + Loca.Get("trade_selection_category_rarity", new[] { "level", this.data.current_level.ToString() }) + ")";
        }

        public bool EntityClicked(bool ownPark)
        {
            PlaySound();
            // Plays the sound on every click and returns true only when the clicked park is not
            // the player's own.
            return !ownPark;
        }

        /// <summary>
        /// Babies report the growth timer, adults the product timer; either one may be null.
        /// </summary>
        public DeltaTime CompletionTime
        {
            get
            {
                if (this.IsBaby)
                {
                    return this.Data.adult_date_delta;
                }
                else
                {
                    return this.Data.product_completion_delta;
                }
            }
        }

        /// <summary>
        /// Price = base × (1 + happiness-level factor + (level − 1) × per-level factor), truncated.
        /// Example: base 100, happiness factor 0.2, level 3 with 0.1 per level gives factor 0.4 and
        /// price 140.
        /// </summary>
        public IPrice GetDirectSellPrice()
        {
            int price = Template.sell_price;
            float factor = _gameConstants.GetNumber("animal_sell_price_happiness_factor_" + this.GetHappinessLevel());
            factor += (Data.current_level - 1) * _gameConstants.GetNumber("animal_sell_price_factor_for_level");
            price += (int)(price * factor);

            // The sell price is always in the default currency.
            IPrice sellPrice = new VOPrice(0, price, Currency.Default, 0, 0, string.Empty);
            return sellPrice;
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtons()
        {
            // Move and flip are always offered; the care and feed buttons are enabled by
            // MayHandleNeed and show their need value divided by 100 as fill.
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight, "verschieben_n", ContextMenuButtonConfig.BaseButtonType.Move, true, "tt_context_menu_animal_move", true);
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight, "objekt_drehen", ContextMenuButtonConfig.BaseButtonType.Flip, true, "tt_context_menu_animal_flip", true);

            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_tend_animals_n", this.OnCare, this.MayHandleNeed("care"), Loca.Get("tt_context_menu_animal_care"), false, data.current_care / 100);
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, "icon_feed_animals_n", this.OnFeed, this.MayHandleNeed("food"), Loca.Get("tt_context_menu_animal_food"), false, data.current_food / 100);


            // Requires an enclosure. The sell button is disabled while this animal is involved in
            // the enclosure's current breeding.
            var breedingModule = EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectBreedingModule>().FirstOrDefault();
            bool isBreeding = breedingModule != null && breedingModule.CurrentBreeding != null && breedingModule.CurrentBreeding.IsInvolved(this.data.id);
            // Adults get a breed button when a breeding object exists, plus sell; babies get
            // finish instead of sell, in the same bottom-left slot as breed.
            if (!this.IsBaby && breedingModule != null)
            {
                yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomLeft, "heart", this.OnBreed, true, Loca.Get("tt_context_menu_building_breed"));
            }

            if (!this.IsBaby)
            {
                yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight, "icon_sell_n", this.OnSell, !isBreeding, Loca.Get("tt_context_menu_animal_sell"));
            }
            else
            {
                yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomLeft, "icon_superfood", this.OnFinish, true, Loca.Get("tt_context_menu_animal_finish"));
            }

            yield break;
        }

        public Type GetContextMenu()
        {
            return typeof(ContextMenuAnimal);
        }

        public bool AvoidContextMenuWhenHandled
        {
            get
            {
                // While a sale is pending the context menu is suppressed.
                return this.IsRemoving;
            }
        }

        public bool IsProducing()
        {
            // Counts as producing whenever a completion timer exists, even one that has already
            // run out.
            return this.Data.product_completion_delta != null;
        }

        public string GetInfo()
        {
            // Builds the tooltip: name and level, then growth time for babies. Adults get the
            // production timer, the drop count and a finished note when the species produces, or
            // else its description. Lines are joined with the platform newline.
            var output = new List<string>();
            output.Add(GetNameLevel());
            if (this.Data.adult_date_delta != null)
            {
                output.Add(Loca.Get("tt_animal_growing",new[]{"time",DateUtils.timeSpanString(this.Data.adult_date_delta.GetRemainingSeconds())}));
            }
            else
            {
                if (this.Data.product_completion_delta != null)
                {
                    output.Add(Loca.Get("tt_game_production_building_producing_text", new[] { "date", DateUtils.timeSpanString(this.Data.product_completion_delta.GetRemainingSeconds()) }));
                }

                if (this.Template.max_productions > 0)
                {
                    // The dropped count is max minus left, so a max of 10 with 3 left shows 7 of
                    // 10; newlines in the localized text are removed.
                    output.Add(Loca.Get("tt_game_animal_produces", new[] { "dropped", (this.Template.max_productions - this.Data.productions_left)+string.Empty, "maxDrop", this.Template.max_productions + string.Empty }).Replace("\n", string.Empty));
                    if (this.data.productions_left <= 0)
                    {
                        output.Add(Loca.Get("tt_game_animal_produces_finished"));
                    }
                }
                else
                {
                    output.Add(Loca.Get(this.template.game_object_type + "_description"));
                }
            }

            return string.Join(Environment.NewLine, output.ToArray());
        }

        /// <summary>
        /// Cancel result that always forbids removal and shows the breeding-needed message key.
        /// </summary>
        private class NeededForBreedingCancelResult : EntityRemovalCancelResult
        {
            public NeededForBreedingCancelResult()
            {
            }

            public override bool CanEntityBeRemoved
            {
                get
                {
                    return false;
                }
            }

            public override string ReasonDisplay
            {
                get
                {
                    return "cancel_result_scrollingmessage_needed_for_breeding";
                }
            }
        }
    }
}
