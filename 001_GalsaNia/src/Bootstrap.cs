using System;
using System.Collections;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using Galsania.Quatatia.Modules.Merchant;
using Galsania.Quatatia.Modules.StartData.Messages;
using GalsaNia.Quatatia.Games.FarmMobile;
using GalsaNia.Quatatia.Modules.Customers;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using UnityEngine;

/// <summary>
/// The start component that the first scene holds: it builds the services, logs in, initializes
/// the services once the start data has come, and ticks them each frame. It also carries what the game's classes ask of it: the running instance,
/// the content server's address, the game version, the debug right of the user, a restart, and
/// the event raised when the app comes back from the background.
/// </summary>
public class Bootstrap : MonoBehaviour, ICoroutineStarter
{
    public static Bootstrap Instance { get; private set; }

    /// <summary>
    /// Base address of the content server (images and other downloads), ending in "/".
    /// </summary>
    public static string CDNUrl { get; private set; }

    public static Version GameVersion { get; private set; } = new Version(1, 0, 0);

    /// <summary>
    /// Set when the logged-in user is an admin.
    /// </summary>
    public bool DebugAccess { get; set; }

    /// <summary>
    /// The language the game asks the server for where the platform gives none (editor, desktop).
    /// </summary>
    public SystemLanguage FakeDeviceLanguage = SystemLanguage.English;

    public event EventHandler OnResumeGame;

    private ServiceManager _locator;
    private IUpdater _updater;
    private MessageSubscriptionToken _startDataToken;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Builds the services from the game's configuration, loads the manifest, hands the updater to
    /// the services that are ticked, and logs in.
    /// </summary>
    private void Start()
    {
        var config = new FarmMobileServiceConfig();
        config.LoadConfig(Resources.Load<TextAsset>("config").text);
        CDNUrl = config.GetValue("cdn");

        _locator = new ServiceManager();
        ServiceLocator.Instance = _locator;
        config.ConfigureServiceLocator(_locator);
        _locator.RegisterInstance<IConfig>(config);
        _locator.RegisterInstance<ICoroutineStarter>(this);
        _locator.GetService<IRemoteServices>().Endpoint = config.GetValue("endpoint");

        var resources = (ResourceManager)_locator.GetService<IResourceManager>();
        resources.DataLoader = definition => Resources.Load(definition.path);
        resources.AddTypeHandler("sound", new SoundResourceTypeHandler(_locator.GetService<SoundRepository>()));
        resources.AddTypeHandler("atlas", _locator.GetService<AnimationRepository>());
        config.RegisterManifestLoaders(_locator);
        var manifest = _locator.GetService<IGraphSerializerFactory>().CreateSerializer("manifest", Resources.Load<TextAsset>("manifest").text);
        _locator.GetService<IManifestLoader>().Load(manifest);

        _updater = _locator.GetService<IUpdater>();
        ((IUpdatable)_locator.GetService<IRemoteServices>()).SetUpdater(_updater);
        _locator.GetService<ParkSimulator>().SetUpdater(_updater);
        _locator.GetService<ExecutionBatchManager>().SetUpdater(_updater);
        ((IUpdatable)_locator.GetService<ISoundManager>()).SetUpdater(_updater);
        // The scene's start object holds the audio sources the sounds are played on.
        for (var i = 0; i < 4; i++)
        {
            gameObject.AddComponent<AudioSource>();
        }
        _locator.GetService<ISoundManager>().SetAudioSource(GetComponents<AudioSource>());
        // The park's visitors, customers and merchant come and go with the simulation once their
        // simulators exist.
        _locator.GetService<VisitorManager>();
        _locator.GetService<CustomerSimulator>();
        _locator.GetService<MerchantSimulator>();
        // The windows the scene holds open and close as the game navigates.
        _locator.GetService<GalsaNia.Quatatia.Navigator>();
        // The start object holds the local reminders' module; a later start object takes its place.
        Alvario.Modules.Core.ModuleManager.UnregisterModule<Alvario.Modules.Notifications.INotificationModule>();
        Alvario.Modules.Core.ModuleManager.RegisterModule<Alvario.Modules.Notifications.INotificationModule>(gameObject.AddComponent<Alvario.Modules.Notifications.NotificationModule>());

        // The scene holds the cache and the payment controller beside the start component.
        var cache = gameObject.AddComponent<DBCache>();
        gameObject.AddComponent<PaymentController>();
        // The start's data (constants, cards, prototypes) has come in once the park is handled.
        _locator.GetService<IMessageBus>().Subscribe<CompleteParkHandledMessage>(message => cache.WriteCache());
        Login();
    }

    private void Login()
    {
        var config = _locator.GetService<IConfig>();
        _startDataToken = _locator.GetService<IMessageBus>().Subscribe<StartDataMessage>(OnStartData);
        _locator.GetService<IUserManager>().Login(config.GetValue("deviceId"), config.GetValue("language"));
    }

    /// <summary>
    /// The services read the start data as they initialize, so they are initialized once the
    /// login has brought it.
    /// </summary>
    private void OnStartData(StartDataMessage message)
    {
        _startDataToken.Dispose();
        _locator.GetService<IInitializer>().Initialize();
        // The tutorial's window steps ask the Navigator which windows are open.
        _locator.GetService<GalsaNia.Quatatia.Modules.Tutorial.ITutorialManager>().Navigator = _locator.GetService<GalsaNia.Quatatia.Navigator>();
    }

    private void Update()
    {
        if (_updater != null)
        {
            // The park's countdowns run against one clock, refreshed before the frame's answers are handed out.
            DeltaTime.UpdateNow();
            _updater.Update(Time.deltaTime);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        var bus = _locator.GetService<IMessageBus>();
        if (paused)
        {
            bus.Publish(new GamePausedMessage(this));
            return;
        }
        bus.Publish(new GameResumedMessage(this));
        if (OnResumeGame != null)
        {
            OnResumeGame(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Tears every service down, then logs in again and initializes the same services anew, as the
    /// first start does (Const keeps the services it first looked up).
    /// </summary>
    public void RestartGame()
    {
        _locator.GetService<IMessageBus>().Publish(new DeInitializeApplicationMessage(this));
        Login();
    }

    void ICoroutineStarter.StartCoroutine(IEnumerator routine)
    {
        StartCoroutine(routine);
    }
}
