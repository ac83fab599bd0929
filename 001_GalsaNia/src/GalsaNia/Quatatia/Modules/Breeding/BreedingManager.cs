/*
 * Keeps the list of running breeding processes for the own park and drives them to completion.
 * InitializeSelf seeds the list from cached start data. Purchases go through the payment manager,
 * and the matching payment-success messages either insert or replace a process or set its bonus
 * fodder. Each game tick looks for processes whose time has run out and asks the server to roll
 * the result once, using RequestedRolling as the in-flight flag until the roll reply clears it.
 * The class also prices breeding and fertility fodder from game constants, shows the breeding-done
 * notification, and acts as task handler for the breed task types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Breeding.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.DataTransfer;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Actions;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Progress;
using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
using GalsaNia.Quatatia.Modules.Tasks.Trigger;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using Galsania.Quatatia.Modules.StartData;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	public class BreedingManager : InitializableService, IBreedingManager, ITaskHandler
	{
		/// <summary>
		/// Backend notification type that the constructor registers a popup handler for.
		/// </summary>
		public const int NOTIFICATION_BE_BREED_DONE = 150;
		public const string STAT_BREED = "breed";
		/// <summary>
		/// Percentage points that bought bonus fodder adds to the higher-level chance.
		/// </summary>
		public const int BREEDING_BONUS_FODDER = 50;
		/// <summary>
		/// When both parents are at this level, CalculateHigherLevelChance returns a flat 100.
		/// </summary>
		public const int MAX_BREEDING_LEVEL = 10;

		private List<VOBreedingProcess> _breedings;

		private BreedingService _service;
        private IEntityManager _gameEntities;
        private ICardManager _cards;
        private IUserLevelProvider _userManager;
        private IBackendNotificationManager _notifications;
        private IStatistics _statistics;
        private IFactoryManager _factoryManager;
        private Dictionary<string, ITaskStat> _taskStats;

        private IGameConstants _gameConstants;

        private BreedingPaymentService _paymentService;
        private IPaymentManager _paymentManager;

		private StartDataManager _startDataManager;

        public BreedingManager(BreedingService service, BreedingPaymentService paymentService, IMessageBus bus, IInstanceManager gameEntities, ICardManager cards, 
            IUserLevelProvider userManager, IBackendNotificationManager notifications, ITaskFactory tasks, IStatistics statistics, IFactoryManager factoryManager,
            IGameConstants gameConstants, IPaymentManager paymentManager, StartDataManager startDataManager)
			: base(bus)
		{
			_startDataManager = startDataManager;
            _service = service;
			// Entities always come from the own instance, regardless of which park is being shown.
			_gameEntities = gameEntities.Own.EntityManager;
            _cards = cards;
            _userManager = userManager;
            _notifications = notifications;
            _factoryManager = factoryManager;
			_gameConstants = gameConstants;
			_paymentService = paymentService;
			_paymentManager = paymentManager;

            statistics.AddTaskStat(new TaskStat(STAT_BREED, STAT_BREED));
            _statistics = statistics;
            _notifications.AddNotificationHandler(NOTIFICATION_BE_BREED_DONE, (notification) =>
            {
				bool success = notification.Params["success"].Value<bool>();
                // The popup takes the result text from params["success"], the card from
                // params["breeding_card"] and the XP line from params["granted_xp"]; the OK label
                // is padded with three spaces on each side.
                return new NotificationConfig(typeof(StandardBackendNotification), new NotificationButton[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") }, new BackendNotificationData()
                {
                    Content = Loca.Get(success ? "breed_done_popup_breed_done" : "breed_done_popup_breed_failed"),
                    Title = Loca.Get("breed_done_popup_breed_done_title"),
                    Id = notification.Id,
                    Card = _cards.GetCard(notification.Params["breeding_card"].Value<int>()),
                    AdditionalData = new List<PopupDisplayData>
                    {
                        new PopupDisplayData
                        {
                            Value = notification.Params["granted_xp"].Value<int>() + string.Empty,
                            ValueType = PopupDisplayData.ValueTypes.Xp,
                            Description = Loca.Get("popup_achievement_granted_xp", "xp", string.Empty)
                        }
                    }
                });
            });

            // Runs before the handler registration message is published, so CreateTask can already
            // look up _taskStats when the first call arrives.
            InitTaskStats();

            _bus.Publish(new RegisterTaskHandlerMessage(this));
		}

		public override InitPriority Priority
		{
			get { return InitPriority.Services; }
		}

        public override int PriorityNum
        {
            get { return 2; }
        }

        protected override void InitializeSelf()
        {
            _service.rollFinishedBreeding.OnComplete += rollFinishedBreeding_OnComplete;
            _service.rollFinishedBreeding.OnError += rollFinishedBreeding_OnError;

            _service.getBreedings.OnComplete += getBreedings_OnComplete;
            _service.getBreedings.OnError += getBreedings_OnError;

            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<StartBreedingResponse>>(OnBreedingStarted));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyBreedingFodderResponse>>(OnBreedingFodderBought));

            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityUpdatedMessage>(OnEntityChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityRemovingMessage>(OnEntityChanged));

            AddSubscribtionForCleanup(_bus.Subscribe<GameTickMessage>(OnGameTick));

			// The initial list comes from the cached start response rather than a fresh
			// getBreedings call; passing it through the completion handler marks this service
			// initialized and publishes the change.
			getBreedings_OnComplete(_startDataManager.CachedResponse.Breeding_getBreedings);
        }

		protected override void DeInitializeSelf()
		{
			_service.rollFinishedBreeding.OnComplete -= rollFinishedBreeding_OnComplete;
			_service.rollFinishedBreeding.OnError -= rollFinishedBreeding_OnError;

			_service.getBreedings.OnComplete -= getBreedings_OnComplete;
			_service.getBreedings.OnError -= getBreedings_OnError;
		}

        /// <summary>
        /// Returns a percentage. Example: parents at levels 3 and 5 give (5-3)*5 = 10 plus the male
        /// template's breeding_prob, plus 50 with bonus fodder, plus the barn stage times the
        /// per-stage constant; the sum is returned as is.
        /// </summary>
        public float CalculateHigherLevelChance(AnimalDataProvider maleData, AnimalDataProvider femaleData, VOBreedingProcess breedingProcess, EnclosureObjectDataProvider barnData)
        {
            var maxLevel = Math.Max(maleData.Data.current_level, femaleData.Data.current_level);
            var minLevel = Math.Min(maleData.Data.current_level, femaleData.Data.current_level);
            float chance = (maxLevel - minLevel) * 5 + maleData.Template.breeding_prob;
            var addChance = breedingProcess.BonusFodder ? BREEDING_BONUS_FODDER : 0;
			float barnBonus = barnData.Data.Stage * (float)_gameConstants.GetNumber("breeding_enclosure_object_bonus_per_stage");
            // 100% auf den besten Case
            if (maxLevel + minLevel == MAX_BREEDING_LEVEL * 2)
            {
                return 100;
            }
            return chance + addChance + barnBonus;
        }

        public IPrice CalculateBreedingPrice(AnimalDataProvider maleData, AnimalDataProvider femaleData, VOBreedingProcess breedingProcess, EnclosureObjectDataProvider barnData)
        {
			// The base price is the benefit of the male's card.
			int purchasePrice = _cards.GetCard(maleData.CardId).Price.Benefit;

            // The percentage is converted to a 0 to 1 fraction here.
            float chance = CalculateHigherLevelChance(maleData, femaleData, breedingProcess, barnData) / 100;

            var worseProbability = 1 - chance;

            // lowerLevelAnimal is the male when the levels are equal.
            AnimalDataProvider higherLevelAnimal = maleData.Data.current_level > femaleData.Data.current_level ? maleData : femaleData;
            AnimalDataProvider lowerLevelAnimal = (maleData == higherLevelAnimal ? femaleData : maleData);

            // Both factors use the lower parent's level: the current level for the outcome without
            // a level-up, and the next level for the outcome with one.
            var increaseBonusFactorForAnimal = GetAnimalSellBonusFactorForLevel(lowerLevelAnimal.Data.current_level + 1);
            var decreaseBonusFactorForAnimal = GetAnimalSellBonusFactorForLevel(lowerLevelAnimal.Data.current_level);

            // Expected-value price. Example: base 100, level factor 0.1, lower level 2 and chance
            // 0.3 give factors 0.1 and 0.2, so 100 + 100*0.1*0.7 + 100*0.2*0.3 = 113; the int cast
            // drops fractions.
            int resultPrice = (int)(purchasePrice + purchasePrice * decreaseBonusFactorForAnimal * worseProbability + purchasePrice * increaseBonusFactorForAnimal * chance);
            IPrice price = new VOPrice(-1, resultPrice, Currency.Default, 0, 0, string.Empty);
            return price;
        }

        public IPrice CalculateFertilityPrice(AnimalDataProvider maleData, AnimalDataProvider femaleData)
        {
            var currentMinLevel = Math.Min(maleData.Data.current_level, femaleData.Data.current_level);
            // Because GetAnimalSellBonusFactorForLevel is linear in level, this difference always
            // equals the animal_sell_price_factor_for_level constant.
            var bonusFactorForAnimal = GetAnimalSellBonusFactorForLevel(currentMinLevel + 1) - GetAnimalSellBonusFactorForLevel(currentMinLevel);
            float salePrice = maleData.Template.sell_price * bonusFactorForAnimal;

            // Example: sell price 200 and level factor 0.1 give 20; half of that is 10, and with a
            // benefit_factor of 2 the result is ceil(5) = 5 premium.
            int resultPrice = (int)Math.Ceiling((salePrice * 0.5f) / _gameConstants.GetNumber("benefit_factor"));
            IPrice price = new VOPrice(-1, resultPrice, Currency.Premium, 0, 0, string.Empty);
            return price;
        }

        /// <summary>
        /// Uses the same fertility price shown to the player. On payment success,
        /// OnBreedingFodderBought sets BonusFodder, which adds BREEDING_BONUS_FODDER to later
        /// chance calculations.
        /// </summary>
        public void BuyBonusFodder(VOBreedingProcess process, AnimalDataProvider maleData, AnimalDataProvider femaleData)
        {
            var price = CalculateFertilityPrice(maleData, femaleData);
            var buyBreedingFodderRequest = new BuyBreedingFodderRequest(process, price, _paymentService);
            _paymentManager.ExecuteRequest(buyBreedingFodderRequest);
        }

		public VOBreedingProcess GetBreedingProcessForEnclosure(int enclosureId)
		{
			// Returns null until the list has been loaded, and otherwise the first process stored
			// for the enclosure.
			return _breedings == null ? null : _breedings.FirstOrDefault(each => each.EnclosureInstanceId == enclosureId);
		}

        public void RemoveBreeding(VOBreedingProcess breeding)
        {
            // Only drops the process from the local list; no BreedingChangedMessage is published
            // here.
            _breedings.Remove(breeding);
        }

        /// <summary>
        /// The request goes through the payment manager; the list is updated only later, when
        /// OnBreedingStarted receives the success message.
        /// </summary>
        public void StartBreeding(AnimalDataProvider maleAnimal, AnimalDataProvider femaleAnimal, IPrice price)
        {
			var startBreedingRequest = new StartBreedingRequest(maleAnimal, femaleAnimal, price, _paymentService);
            _paymentManager.ExecuteRequest(startBreedingRequest);
        }

        private float GetAnimalSellBonusFactorForLevel(int level)
        {
            // Linear in level: level 1 gives 0, and level 3 gives twice the constant.
            return (level - 1) * _gameConstants.GetNumber("animal_sell_price_factor_for_level");
        }

		private void getBreedings_OnError(WebError error)
		{
			Logger.Log("[Breeding]Error while getBreedings: " + error.message, LogLevel.Fatal);
			// Initialization is marked done even after a failure so that it does not stall;
			// _breedings keeps its previous value.
			IsInitializedSelf = true;
		}

		private void getBreedings_OnComplete(List<VOBreedingProcess> response)
		{
			_breedings = response;
			IsInitializedSelf = true;

			// A null process in the message signals that the whole list was replaced.
			_bus.Publish(new BreedingChangedMessage(this, null));
		}

		private void rollFinishedBreeding_OnError(WebError error)
		{
			Logger.Log("[Breeding]Error at rollFinishedBreeding: " + error.message, LogLevel.Fatal);
		}

		private void rollFinishedBreeding_OnComplete(RollFinishedBreedingResponse response)
		{
			// Replies for ids not in the list are ignored.
			VOBreedingProcess vo = _breedings.FirstOrDefault(each => each.Id == response.breeding_id);
			if (vo != null)
			{
				if (response.Success)
				{
					vo.RolledByServer = true;
					vo.BreededLevel = response.breeded_level;
				}
				// A new completion time from the server replaces the old one. If the roll failed
				// and no new time came back, the next tick finds the process still due and
				// requests again.
				if (response.completion_delta_time != null)
				{
					vo.CompletionDeltaTime = response.completion_delta_time;
				}
				// Clearing the flag re-enables OnGameTick to send requests for this process.
				vo.RequestedRolling = false;
			}

		}

        private void OnBreedingStarted(PaymentSuccessMessage<StartBreedingResponse> response)
        {
			VOBreedingProcess breeding = GetBreedingProcessForEnclosure(response.Response.Data.EnclosureInstanceId);
			if (breeding != null)
			{
				// A process already stored for the same enclosure is replaced in place and keeps
				// its list position; a new one is appended, and in that case the published message
				// carries null.
				_breedings[_breedings.IndexOf(breeding)] = response.Response.Data;
				breeding = response.Response.Data;
			}
			else
			{
				_breedings.Add(response.Response.Data);
			}

			_bus.Publish(new BreedingChangedMessage(this, breeding));
        }

        private void OnBreedingFodderBought(PaymentSuccessMessage<BuyBreedingFodderResponse> message)
        {
            // The process is identified through the Id stored in the originating fodder request.
            var breedingProcess = _breedings.FirstOrDefault(each => each.Id == (message.Response.Request as BuyBreedingFodderRequest).Breeding.Id);
            if (breedingProcess != null)
            {
                breedingProcess.BonusFodder = true;
            }
        }

        private void OnEntityChanged(GameEntityMessage message)
        {
            EnclosureObjectDataProvider data = message.GameEntity.GetModule<EnclosureObjectDataProvider>();
            if (data != null)
            {
                int gameEntityInstanceId = data.EnclosureEntity.GetModule<EnclosureDataProvider>().Id;
            }
        }

        private void OnGameTick(GameTickMessage msg)
        {
            // IsInitialized gates every tick until initialization completes.
            if (!IsInitialized)
            {
                return;
            }

            foreach (var process in _breedings)
            {
                if (!process.RolledByServer && process.CompletionDeltaTime.GetRemainingSeconds() <= 0 && !process.RequestedRolling)
                {
                    // The flag is set before the call is queued, so later ticks skip this process
                    // until rollFinishedBreeding_OnComplete clears it.
                    process.RequestedRolling = true;
                    _service.RollFinishedBreeding(process.Id);
                }
            }
        }

        #region ITaskHandler implementation

        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            ITask task = null;
            // For the specific types, param[1] is an animal type name resolved to its template id,
            // so the stat counts breeds of that animal only.
            if (taskType == "breedspecific")
            {
                var id = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param[1]).id;
                task = new CountingTask(target, startCount, startProgress, new StatActionProgress(_statistics, STAT_BREED, id));
                task.AddTrigger(new StatActionTrigger(_bus, STAT_BREED));
            }
            else if (taskType == "breedspecificlevel")
            {
                var id = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param[1]).id;
                // param[2] is the target level; int.Parse throws if it is not a number.
                var level = int.Parse(param[2]);
                task = new CountingTask(target, startCount, startProgress, new StatActionProgress(_statistics, AnimalActions.GetBreedingActionForLevel(level), id));
                task.AddTrigger(new StatActionTrigger(_bus, AnimalActions.GetBreedingActionForLevel(level)));
            }
            else if (_taskStats.ContainsKey(taskType))
            {
                var stat = _taskStats[taskType];
                task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, stat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_bus, stat.StatField));
            }

            return task;
        }

        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            Navigate nav = null;
            // The three breed task types navigate to the breeding window; every other type gets a
            // null action.
            if (taskType == STAT_BREED || taskType == "breedspecific"  || taskType == "breedspecificlevel")
            {
                nav = new Navigate(this, typeof(Scripts.BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable);
            }
            ITaskAction action = null;
            if(nav != null)
            {
                action = new NavigateTaskAction(nav, _bus);
            }

            return action;
        }

        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            if (taskType.Equals(STAT_BREED))
            {
                // Uses an animal's card image when param[1] names a known template's
                // game_object_type, and otherwise the generic heart icon.
                var guiConfig = param.Length > 1 ? _factoryManager.GetFactory<AnimalFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == param[1]) : null;
                if(guiConfig != null)
                {
                    iTask.IconProvider = new TaskCardImageProvider(guiConfig.card_id, _cards);
                }
                else
                {
                    iTask.IconProvider = new TaskIconImageProvider("heart");
                }
            }

            if (taskType.Equals("breedspecific") || taskType.Equals("breedspecificlevel"))
            {
                iTask.IconProvider = new TaskCardImageProvider(_cards.GetCardIdByCardTypeAndName(CardType.Animal, param[1]), _cards);
            }
        }

        private void InitTaskStats()
        {
            // Seeds the dictionary with the breed stat, keyed by task type.
            _taskStats = (new ITaskStat[]
            {
                new TaskStat(STAT_BREED, STAT_BREED)
            }).ToDictionary(each => each.TaskType);
        }

        public void AddTaskStat(ITaskStat stat)
        {
            // Registering a task type that is already present does nothing, so the first stat for
            // a type is kept.
            if(!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
        #endregion
    }
}
