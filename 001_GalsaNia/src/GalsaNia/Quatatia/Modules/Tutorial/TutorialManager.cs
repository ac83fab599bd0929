namespace GalsaNia.Quatatia.Modules.Tutorial
{
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.Modules.Hints;
    using Galsania.Quatatia.Modules.StartData.Messages;
    using GalsaNia.Quatatia.Modules.StoryTasks;
    using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
    using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
    using GalsaNia.Quatatia.Modules.Tutorial.Messages;
    using GalsaNia.Quatatia.User;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Verwaltet die Tutorials
    /// </summary>
    public class TutorialManager : InitializableService, ITutorialManager
    {
        /// <summary>
        /// The _factory
        /// </summary>
        private TutorialFactory _factory;
        /// <summary>
        /// The _service
        /// </summary>
            private TutorialService _service;
        private IUserLevelProvider _levelProvider;
        private IEnumerable<ITutorial> _tutorials;
        private Dictionary<FulfilledActionType, ITutorialActionExecuter> _actionExecuters;


        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialManager"/> class.
        /// </summary>
        /// <param name="bus"></param>
        /// <param name="factory"></param>
        /// <param name="service"></param>
        /// <param name="levelProvider"></param>
        public TutorialManager(IMessageBus bus, TutorialFactory factory, TutorialService service, IUserLevelProvider levelProvider, IUserManager userManager)
            : base(bus)
        {
            _factory = factory;
            _service = service;
            _levelProvider = levelProvider;
            _userManager = userManager;
            _actionExecuters = new Dictionary<FulfilledActionType, ITutorialActionExecuter>();
            _bus.Subscribe<StartDataMessage>(OnStartDataReceived);
            _bus.Subscribe<StoryTasksReceivedMessage>(OnStoryTasksReceived);
        }

        /// <summary>
        /// Gets a value indicating whether [tutorials initialized].
        /// </summary>
        /// <value>
        /// <c>true</c> if [tutorials initialized]; otherwise, <c>false</c>.
        /// </value>
        public bool TutorialsInitialized { get; private set; }

        /// <summary>
        /// Gets a value indicating whether In Tutorial
        /// </summary>
        /// <value>
        /// <c>true</c> if [in tutorial]; otherwise, <c>false</c>.
        /// </value>
        public bool InTutorial
        {
            get
            {
                // True only once tutorials are built and at least one of them is active.
                return _tutorials != null && _tutorials.Count() > 0 && _tutorials.Any(each => each.IsActive);
            }
        }

        /// <summary>
        /// Gets or sets the navigate.
        /// </summary>
        /// <value>
        /// The navigate.
        /// </value>
        public Navigate Navigate { get; set; }

        /// <summary>
        /// Gets or sets the navigator.
        /// </summary>
        /// <value>
        /// The navigator.
        /// </value>
        public GalsaNia.Quatatia.Navigator Navigator { get; set; }

        /// <summary>
        /// Gets the priority num.
        /// </summary>
        /// <value>
        /// The priority num.
        /// </value>
        public override int PriorityNum
        {
            get { return 2; }
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public override InitPriority Priority
        {
            get { return InitPriority.UI; }
        }

        /// <summary>
        /// Deinitializes this instance.
        /// </summary>
		protected override void DeInitializeSelf()
		{
            // Handlers are detached so a rebuilt tutorial list does not raise events into this
            // manager twice. The load flags are reset so the next start-data and story-task pair
            // builds the tutorials again.
            if (_tutorials != null)
            {
                foreach (ITutorial tutorial in _tutorials)
                {
                    tutorial.OnFinish -= OnTutorialFinish;
                    tutorial.OnStepFulfilled -= OnTutorialStepFulfilled;
                }
            }
            _storyTasksLoaded = false;
            _parkLoaded = false;
        }

        /// <summary>
        /// Registers the action executer.
        /// </summary>
        /// <param name="executer"></param>
        /// <param name="action"></param>
        public void RegisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action)
        {
            // Only one executer is allowed per action type; registering a second one for the same
            // type throws.
            _actionExecuters.Add(action, executer);   
        }

        /// <summary>
        /// Deregisters the action executer.
        /// </summary>
        /// <param name="executer"></param>
        /// <param name="action"></param>
        public void DeregisterActionExecuter(ITutorialActionExecuter executer, FulfilledActionType action)
        {
            // An action type is removed only by the executer that registered it, so a stale
            // deregistration cannot drop a newer executer.
            if (_actionExecuters.ContainsKey(action) && _actionExecuters[action] == executer)
            {
                _actionExecuters.Remove(action);
            }
        }

        /// <summary>
        /// Gets the active tutorial.
        /// </summary>
        /// <returns></returns>
        public ITutorial GetActiveTutorial()
        {
            // Throws when called before the tutorials are built, because _tutorials is still null
            // then.
            return _tutorials.FirstOrDefault(each => each.IsActive);
        }

        public bool IsTutorialFinished(string tutorialId)
        {
            // A tutorial counts as finished when it is not in the to-do list, which includes ids
            // that have never been loaded.
            foreach (string tutorial in _tutorialsToDo)
            {
                if (tutorial == tutorialId)
                {
                    return false;
                }
            }
            return true;
        }

        public void ReregisterTutorialUserAndLogin()
        {
            // The handler is added on every call, so repeated calls trigger ValidateLogin more
            // than once per response.
            _service.registerTutorialUser.OnComplete += registerTutorialUser_OnComplete;
            _service.RegisterTutorialUser();
        }

        /// <summary>
        /// Marks all unfulfilled tutorials as finished.
        /// </summary>
        public void FinishAllTutorials()
        {
            // The server is notified, the to-do list updated, and the tutorial objects
            // themselves are marked fulfilled and deactivated.
            foreach (ITutorial tutorial in _tutorials)
            {
                if (!tutorial.Fulfilled)
                {
                    _service.SetTutorialFinished(tutorial.Name);
                    _tutorialsToDo.Remove(tutorial.Name);
                    tutorial.Fulfilled = true;
                    tutorial.DeActivate();
                }
            }
        }

        private void registerTutorialUser_OnComplete(string username)
        {
            // A null username means the registration produced no user.
            if (username != null)
            {
                _userManager.ValidateLogin(username, "tutorial");
            }
            else
            {
                Logger.Log("[Tutorial]Could not register new dummy tutorial user", LogLevel.Error);
            }
        }

        /// <summary>
        /// Inits the tutorials.
        /// </summary>
        private void InitTutorials()
        {
            // Tutorials are built only for ids that are still to do. Handlers are attached before
            // activation so events raised during Activate are handled.
            _tutorials = _factory.CreateTutorials(_tutorialsToDo, this);
            foreach (ITutorial tutorial in _tutorials)
            {
                tutorial.OnFinish += OnTutorialFinish;
                tutorial.OnStepFulfilled += OnTutorialStepFulfilled;
            }
            ActivateTutorials();
            TutorialsInitialized = true;
            _bus.Publish(new TutorialsInitializedMessage(this));
            _bus.Publish(new RefreshAdvisorMessage(this));
        }

        private void ActivateTutorials()
        {
            foreach (ITutorial tutorial in _tutorials)
            {
                tutorial.Activate();
            }

        }

        /// <summary>
        /// Tutorials are built only after both start data and story tasks have arrived, in either
        /// order.
        /// </summary>
        private bool _parkLoaded;
        private bool _storyTasksLoaded;
        private List<string> _tutorialsToDo;

        /// <summary>
        /// Initializes the self.
        /// </summary>
        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Called when [park loaded].
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void OnStartDataReceived(StartDataMessage msg)
        {
            Logger.Log("Tutorial OnParkLoaded", LogLevel.Info);
            // The to-do list is rebuilt from the server progress on each start-data message; an
            // entry is added whenever any progress entry of that type is unfulfilled.
            _tutorialsToDo = new List<string>();
            _parkLoaded = true; 
            var progress = msg.StartData.User_getTutorialProgress;
            foreach (var step in progress)
            {
                if (!step.Fulfilled)
                {
                    _tutorialsToDo.Add(step.Type);
                }
            }
            if (_parkLoaded && _storyTasksLoaded)
            {
                InitTutorials();
            }
        }

        /// <summary>
        /// Called when [story tasks received].
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void OnStoryTasksReceived(StoryTasksReceivedMessage msg)
        {
            _storyTasksLoaded = true;
            if (_parkLoaded && _storyTasksLoaded)
            {
                InitTutorials();
            }
        }

        /// <summary>
        /// Called when [tutorial finish].
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTutorialFinish(object sender, TutorialEventArgs args)
        {
            _tutorialsToDo.Remove(args.Tutorial.Name);
            _service.SetTutorialFinished(args.Tutorial.Name);
            // Finishing tutorial_014 also finishes tutorial_015, on the server and locally.
            if (args.Tutorial.Name == "tutorial_014")
            {
                _tutorialsToDo.Remove("tutorial_015");
                _service.SetTutorialFinished("tutorial_015");
                ITutorial tut = _tutorials.FirstOrDefault(each => each.Name == "tutorial_015");
                if (tut != null)
                {
                    tut.Fulfilled = true;
                    tut.DeActivate();
                }
            }
            _bus.Publish(new RefreshTutorialProviderMessage(this, "loadTutorial"));
            _bus.Publish(new TutorialFinishedMessage(this, args.Tutorial));
        }

        /// <summary>
        /// Called when [tutorial step fulfilled].
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTutorialStepFulfilled(object sender, TutorialEventArgs args)
        {
            // Only the first step of a tutorial refreshes the tutorial provider; every fulfilled
            // step is saved.
            if (args.Step.Step == 1)
            {
                _bus.Publish(new RefreshTutorialProviderMessage(this, "loadTutorial"));
            }
            // send over service to store persistent
            ProgressEntry entry = new ProgressEntry();
            entry.Type = args.Tutorial.Name;
            entry.StepId = args.Step.StepID;
            entry.Fulfilled = args.Step.Fulfilled;
            ConditionProgress progress = new ConditionProgress();
            // Only the step's single top-level condition is saved; a step with no condition fails
            // here.
            progress.Id = args.Step.Condition.Id;
            progress.Progress = args.Step.Condition.Progress;
            List<ConditionProgress> conditions = new List<ConditionProgress>();
            conditions.Add(progress);
            entry.ConditionsProgress = conditions;
            _service.UpdateTutorialProgressEntry(entry);
            try
            {
                // Tracking errors are swallowed so that they never interrupt saving progress.
                if (args.Step.StepID == "main26")
                {
                    MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.TutorialDone);
                }
            }
            catch (System.Exception)
            {
                
            }
            
        }
        IUserManager _userManager;
    }
}
