/*
 * Fills the ServiceManager with this game's service registrations, one call per service type,
 * grouped into regions by area such as payment, resources, park simulation and the feature
 * modules. Almost every call is RegisterSingleton, which pairs a service key (an interface, or the
 * concrete class itself) with the class that implements it. UtilService is the only per-request
 * registration. Three RegisterAlias calls point a second interface at an interface key that is
 * already registered above.
 */
#region Using Directives

using GalsaNia.Core.Application;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.SystemLog;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.Upgrades.Payment;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Assets.Quatatia.Park.Debris.Payment;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Payment;
using GalsaNia.Quatatia.Modules.Items.Products;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Market;
using Galsania.Quatatia.Modules.Merchant;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Customers;
using GalsaNia.Quatatia.Modules.Wonder;
using GalsaNia.Quatatia.Modules.Highscores;
using GalsaNia.Quatatia.Modules.ActionReward;

#endregion

namespace GalsaNia.Quatatia.Games.FarmMobile
{ /// <summary>
  /// FarmMobileServiceConfig.
  /// </summary>
    public class FarmMobileServiceConfig : ServiceConfig
    { /// <summary>
      /// Initializes a new instance of the <see cref="Games.FarmMobile.FarmMobileServiceConfig"/> class.
      /// </summary>
        public FarmMobileServiceConfig()
            : base()
        {

        }

        /// <summary>
        /// Configures the service locator.
        /// </summary>
        /// <param name="locator">The instance of <see cref="GalsaNia.Core.Service.ServiceManager"/>.</param>
        public override void ConfigureServiceLocator(GalsaNia.Core.Service.ServiceManager locator)
        {
            #region Application

            // Application start-up and update are looked up through interfaces, so another
            // initializer or updater can be used by changing only the second type argument.
            locator.RegisterSingleton<IInitializer, ApplicationInitializer>();
            locator.RegisterSingleton<IUpdater, ApplicationUpdater>();

            #endregion

            #region WebServices

            // Consumers that request IJsonConverter get JsonDotNetConverter without naming that
            // class.
            locator.RegisterSingleton<IJsonConverter, JsonDotNetConverter>();

            #endregion

            #region Park

            // IInstanceManager is mapped to InstanceManager here and mapped to the same class
            // again in the GameInstance region further down, so keep the two calls in step when
            // changing the implementation.
            locator.RegisterSingleton<IInstanceManager, InstanceManager>();

            #endregion

            #region Start ViewData on Client

            // Here, and in many regions below, the concrete class is both key and implementation,
            // so consumers must request StartDataManager itself because no interface is registered
            // for it.
            locator.RegisterSingleton<StartDataManager, StartDataManager>();

            #endregion

            #region Payment

            // Each module's payment service (cards, boosters, employees, breeding, friends, park,
            // production, debris, wonder) is keyed by its own concrete class, separate from the
            // IPaymentManager registered in the Input region.
            locator.RegisterSingleton<PaymentService, PaymentService>();
            locator.RegisterSingleton<CardPaymentService, CardPaymentService>();
            locator.RegisterSingleton<BoosterPaymentService, BoosterPaymentService>();
            locator.RegisterSingleton<EmployeePaymentService, EmployeePaymentService>();
            locator.RegisterSingleton<BreedingPaymentService, BreedingPaymentService>();
            locator.RegisterSingleton<FriendsPaymentService, FriendsPaymentService>();
            locator.RegisterSingleton<ParkPaymentService, ParkPaymentService>();
            locator.RegisterSingleton<ProductionPaymentService, ProductionPaymentService>();
            locator.RegisterSingleton<DebrisPaymentService, DebrisPaymentService>();
            locator.RegisterSingleton<WonderPaymentService, WonderPaymentService>();

            #endregion

            #region UserAccount

            locator.RegisterSingleton<IRemoteServices, RemoteServices>();
            // UtilService is the only registration in this method made with RegisterPerRequest
            // instead of RegisterSingleton, so it is the one service here not registered under the
            // singleton lifetime.
            locator.RegisterPerRequest<UtilService, UtilService>();

            #endregion

            #region Message Bus

            locator.RegisterSingleton<IMessageBus, MessageBus>();

            #endregion

            #region Services

            // Game constants and localization are keyed by interfaces, so consumers receive
            // GameConstants and Localization without depending on those classes.
            locator.RegisterSingleton<IGameConstants, GameConstants>();
            locator.RegisterSingleton<ILocalization, Localization>();

            #endregion Services

            #region Resources

            locator.RegisterSingleton<IResourceManager, ResourceManager>();
            locator.RegisterSingleton<IManifestLoader, ManifestLoader>();
            // Graph serialization is keyed by a factory interface, so using another format means
            // swapping XmlGraphSerializerFactory for a different IGraphSerializerFactory class on
            // this line.
            locator.RegisterSingleton<IGraphSerializerFactory, XmlGraphSerializerFactory>();
            // The sprite, texture, sound and prefab repositories have no interface key and must be
            // requested by concrete type.
            locator.RegisterSingleton<SpriteArrayRepository, SpriteArrayRepository>();
            locator.RegisterSingleton<TextureRepository, TextureRepository>();
            locator.RegisterSingleton<SoundRepository, SoundRepository>();
            locator.RegisterSingleton<PrefabRepository, PrefabRepository>();

            #endregion

            #region Game Objects

            locator.RegisterSingleton<IGameEntityFactory, GameEntityFactory>();

            #endregion

            #region User

            locator.RegisterSingleton<IUserManager, UserManager>();
            // The alias maps IUserLevelProvider onto the IUserManager key on the line above rather
            // than onto a class, so it follows whatever implementation that key is given.
            locator.RegisterAlias<IUserLevelProvider, IUserManager>();
            locator.RegisterSingleton<IRewardManager, RewardManager>();
            locator.RegisterSingleton<UserService, UserService>();
            locator.RegisterSingleton<ICardManager, CardManager>();

            locator.RegisterSingleton<CardService, CardService>();

            #endregion

            #region Others

            locator.RegisterSingleton<ParkService, ParkService>();

            #endregion Others

            #region Input

            locator.RegisterSingleton<IPaymentManager, PaymentManager>();
            // As with the user alias, IBalanceProvider is tied to the IPaymentManager key on the
            // previous line, not to PaymentManager directly.
            locator.RegisterAlias<IBalanceProvider, IPaymentManager>();
            locator.RegisterSingleton<IInputManager, InputManager>();
            locator.RegisterSingleton<Navigator, Navigator>();

            #endregion

            #region Park

            // A second region named Park; #region blocks only group lines in the editor and have
            // no effect on the registrations themselves.
            locator.RegisterSingleton<GameComponentRepository, GameComponentRepository>();
            locator.RegisterSingleton<IJobProviderRegistry, JobProviderRegistry>();

            locator.RegisterSingleton<VisitorFactory, VisitorFactory>();
            locator.RegisterSingleton<NPCFactory, NPCFactory>();
            locator.RegisterSingleton<WorkerFactory, WorkerFactory>();
            locator.RegisterSingleton<VisitorManager, VisitorManager>();
            locator.RegisterSingleton<ExecutionBatchManager, ExecutionBatchManager>();
            locator.RegisterSingleton<IBackendNotificationManager, BackendNotificationManager>();
            locator.RegisterSingleton<ParkSimulator, ParkSimulator>();

            locator.RegisterSingleton<IStoryTaskManager, StoryTaskManager>();

            locator.RegisterSingleton<StoryTaskService, StoryTaskService>();
            locator.RegisterSingleton<IEmployeeManager, EmployeeManager>();
            locator.RegisterSingleton<EmployeeService, EmployeeService>();

            locator.RegisterSingleton<BoosterService, BoosterService>();

            locator.RegisterSingleton<IBoosterManager, BoosterManager>();
            locator.RegisterSingleton<ITaskFactory, TaskFactory>();
            locator.RegisterSingleton<IStatistics, Statistics>();
            // AnimalActionProvider and ProductActionProvider are both registered under the same
            // IStatActionProvider key on consecutive lines, so check how ServiceManager treats a
            // repeated key before adding or removing a provider.
            locator.RegisterSingleton<IStatActionProvider, AnimalActionProvider>();
            locator.RegisterSingleton<IStatActionProvider, ProductActionProvider>();
            locator.RegisterSingleton<IMiniTaskManager, MiniTaskManager>();
            locator.RegisterSingleton<TaskService, TaskService>();

            // IFactoryManager is bound to FarmMobileFactoryManager, and the alias on the next line
            // makes IInitializableFactoryManager resolve through that same key.
            locator.RegisterSingleton<IFactoryManager, FarmMobileFactoryManager>();
            locator.RegisterAlias<IInitializableFactoryManager, IFactoryManager>();


            #endregion

            #region Achievement

            // The achievement, breeding, settings, story task and employee modules share one
            // pattern: a manager keyed by an interface plus a service keyed by its concrete class.
            locator.RegisterSingleton<IAchievementManager, AchievementManager>();
            locator.RegisterSingleton<AchievementService, AchievementService>();

            #endregion

            #region Friend

            locator.RegisterSingleton<FriendsService, FriendsService>();
            locator.RegisterSingleton<IgnoreService, IgnoreService>();
            locator.RegisterSingleton<IgnoreManager, IgnoreManager>();
            locator.RegisterSingleton<IFriendsManager, FriendsManager>();

            #endregion

            #region Breedings

            locator.RegisterSingleton<IBreedingManager, BreedingManager>();
            locator.RegisterSingleton<BreedingService, BreedingService>();

            #endregion

            #region GameInstance

            locator.RegisterSingleton<IInstanceManager, InstanceManager>(); // overide default instance manager

            #endregion

            #region SoundManager

            locator.RegisterSingleton<ISoundManager, SoundManager>();

            #endregion

            #region Settings

            locator.RegisterSingleton<ISettingsManager, SettingsManager>();
            locator.RegisterSingleton<SettingsService, SettingsService>();

            #endregion

            #region Tips & Tutorials

            locator.RegisterSingleton<ITipManager, TipManager>();
            locator.RegisterSingleton<ITutorialManager, TutorialManager>();
            locator.RegisterSingleton<TutorialFactory, TutorialFactory>();

            locator.RegisterSingleton<TutorialService, TutorialService>();
            locator.RegisterSingleton<ILogManager, LogManager>();
            locator.RegisterSingleton<SystemLogService, SystemLogService>();

            #endregion

            #region Cards

            // Card parts add a payment service to the manager-plus-service pattern, and the
            // upgrade module below does the same.
            locator.RegisterSingleton<ICardPartManager, CardPartManager>();
            locator.RegisterSingleton<CardPartService, CardPartService>();
            locator.RegisterSingleton<CardPartPaymentService, CardPartPaymentService>();

            #endregion Cards

            #region other stuff, that should be moved to separate modules...

            locator.RegisterSingleton<ImageLoader, ImageLoader>(); // Be Careful of Dependency circular call

            locator.RegisterSingleton<LevelChallengeManager, LevelChallengeManager>();

            #endregion

            #region Trade

            // The trade manager is keyed by the closed generic ITradeManager<ICard>, so a consumer
            // must request exactly that type argument; any other ITradeManager<T> would need its
            // own registration.
            locator.RegisterSingleton<ITradeManager<ICard>, CardPartTradeManager>();
            locator.RegisterSingleton<TradeService, TradeService>();
            locator.RegisterSingleton<TradePaymentService, TradePaymentService>();

            #endregion

            #region Animations

            locator.RegisterSingleton<AnimationRepository, AnimationRepository>();

            #endregion Animations

            #region Helper

            // Helper is resolved relative to the enclosing namespaces because no using directive
            // imports it; the error logger and its service are both registered by concrete type.
            locator.RegisterSingleton<Helper.ErrorLogger, Helper.ErrorLogger>();
            locator.RegisterSingleton<Helper.ErrorLoggerService, Helper.ErrorLoggerService>();

            #endregion

            #region DragDropSystem

            locator.RegisterSingleton<DragDropManager, DragDropManager>();

            #endregion DragDropSystem

            #region Modules

            locator.RegisterSingleton<GameObjectDefinitionsLoader, GameObjectDefinitionsLoader>();

            locator.RegisterSingleton<ProductService, ProductService>();
            locator.RegisterSingleton<IProductManager, ProductManager>();

            locator.RegisterSingleton<ProductionService, ProductionService>();
            locator.RegisterSingleton<IProductionManager, ProductionManager>();

            locator.RegisterSingleton<MarketService, MarketService>();
            locator.RegisterSingleton<IMarketManager, MarketManager>();

            locator.RegisterSingleton<CustomerFactory, CustomerFactory>();
            locator.RegisterSingleton<CustomerService, CustomerService>();
            locator.RegisterSingleton<ICustomerManager, CustomerManager>();
            locator.RegisterSingleton<CustomerSimulator, CustomerSimulator>();

            locator.RegisterSingleton<IUpgradeManager, UpgradeManager>();
            locator.RegisterSingleton<UpgradeService, UpgradeService>();
            locator.RegisterSingleton<UpgradePaymentService, UpgradePaymentService>();

            // ...for Merchant
            locator.RegisterSingleton<MerchantService, MerchantService>();
            // Among the merchant registrations, only the task manager has an interface key; the
            // service, simulator, factory and payment service are requested by concrete type.
            locator.RegisterSingleton<IMerchantTaskManager, MerchantTaskManager>();
            locator.RegisterSingleton<MerchantSimulator, MerchantSimulator>();
            locator.RegisterSingleton<MerchantFactory, MerchantFactory>();
            locator.RegisterSingleton<MerchantPaymentService, MerchantPaymentService>();

            locator.RegisterSingleton<HighscoreService, HighscoreService>();
            locator.RegisterSingleton<IHighscoreManager, HighscoreManager>();

            locator.RegisterSingleton<NewsManager, NewsManager>();
            locator.RegisterSingleton<PushNotificationManager, PushNotificationManager>();

            locator.RegisterSingleton<RatingManager, RatingManager>();

            locator.RegisterSingleton<ActionRewardService, ActionRewardService>();

            // Season events
            locator.RegisterSingleton<SeasonEventService, SeasonEventService>();
            locator.RegisterSingleton<SeasonEventManager, SeasonEventManager>();

            #endregion Modules
        }
    }
}
