/*
 * Keeps the player's own park instance and at most one friend park instance, tracks which one is
 * current, and swaps between them when switch messages arrive on the message bus. The constructor
 * builds the own instance and subscribes to both switch messages. A friend switch creates a fresh
 * instance, initializes its park manager asynchronously, and fills it with random visitors in the
 * callback before making it current. Switching back disposes the friend instance and focuses on
 * the entrance cell. A switch request that arrives while another is in progress is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Games.FarmMobile;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Park
{
    class InstanceManager : IInitializable, IInstanceManager
    {
        /// <summary>
        /// Static, so every manager shares it; it picks the visitor object ids.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        private readonly IMessageBus _messageBus;
        private readonly IGameEntityFactory _factory;
        private readonly ExecutionBatchManager _executionBatchManager;
        private readonly ParkService _parkService;
        private readonly IUserManager _userManager;

        /// <summary>
        /// _friend stays null until a friend switch starts, and _current moves to it only once the
        /// friend park manager finishes initializing.
        /// </summary>
        private Instance _own;
        private Instance _friend;
        private Instance _current;

        /// <summary>
        /// Set at the start of a switch and cleared at its end. For friend switches the end is the
        /// initialization callback, so requests during the async load are dropped.
        /// </summary>
        private bool _switching;

        private readonly Cell _entranceCell;

        /// <summary>
        /// Create the instance manager. The Own instance is created during construction.
        /// The friend instance is created when a friend instance has been requested.
        /// </summary>
        public InstanceManager(IMessageBus messageBus,
            IGameEntityFactory factory,
            ExecutionBatchManager executionBatchManager,
            ParkService parkService,
            IUserManager userManager) {
            this._messageBus = messageBus;
            this._factory = factory;
            this._executionBatchManager = executionBatchManager;
            this._parkService = parkService;
            this._userManager = userManager;

            // parkId -1 is passed for the own park. CreateInstance does not use it there, because
            // _own is still null here and that marks the call as the own instance.
            this._own = this.CreateInstance(messageBus, factory, executionBatchManager, parkService, userManager, -1);
            this._current = this._own;

            messageBus.Subscribe<SwitchToFriendParkMessage>(OnSwitchToFriendPark);
            messageBus.Subscribe<SwitchToOwnParkMessage>(OnSwitchToOwnPark);

            this._entranceCell = Cell.GetCell(74, 90);
        }

        public int PriorityNum { get { return 0; } }
        public InitPriority Priority { get { return InitPriority.Framework; } }

        public virtual void InitPhase(InitPriority phase) { }

        /// <summary>
        /// Flag indicating a switch is in progress.
        /// </summary>
        public bool Switching {
            get { return this._switching; }
        }

        /// <summary>
        /// Creates a new instance and returns it.
        /// </summary>
        private Instance CreateInstance(IMessageBus messageBus, IGameEntityFactory factory, ExecutionBatchManager executionBatchManager, ParkService parkService, IUserManager userManager, int parkId) {
            // Own-park status comes from _own being unset, so only the first call builds the
            // own-park managers. Later calls build a SilentEntityManager and a friend park manager
            // that receives parkId.
            bool isOwnPark = _own == null;

            var entityManager = isOwnPark
                ? (IEntityManager)new EntityManager(messageBus)
                : new SilentEntityManager(messageBus);
            // The path network and path manager share this instance's entity manager, so each park
            // gets its own paths.
            var pathNetwork = new GalsaNia.Quatatia.Modules.Paths.PathNetwork(messageBus, entityManager);
            IPathManager pathManager = new PathManager(entityManager, factory, executionBatchManager, pathNetwork);
            IParkManager parkManager = isOwnPark
                ? (IParkManager)new FarmMobileParkManager(factory, messageBus, parkService, entityManager, userManager, pathManager)
                : new FarmMobileFriendParkManager(factory, messageBus, parkService, entityManager, userManager, pathManager, parkId);

            Instance instance = new Instance(entityManager, parkManager, pathManager, pathNetwork, isOwnPark);
            return instance;
        }

        /// <summary>
        /// Swaps the current instance to the own one.
        /// </summary>
        private void OnSwitchToOwnPark(SwitchToOwnParkMessage m) {
            if (this._switching) {
                return;
            }
            this._switching = true;

            // The references are swapped before disposal, and the switch message carries the
            // disposed friend instance as the old one.
            var old = this._friend;

            //Change the references.
            this._current = this._own;
            this._friend = null;

            //Free the (friend's) instance.
            old.Dispose();

            //Notify the world.
            this._messageBus.Publish(new ParkSwitchedMessage(old, this._own, this, true));

            // After switching back, the view focuses on the fixed entrance cell. A coroutine then
            // shows the friends window after m.FriendsWindowDelay seconds.
            this._messageBus.Publish(new FocusMessage(this._entranceCell, this));

            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(WaitAndShowFriends(m.FriendsWindowDelay));

            this._switching = false;

            if(m.Callback != null) { m.Callback(); }

            FarmMobileParkManager.InOwnPark = true;
        }

        /// <summary>
        /// Waits the given number of seconds, then publishes a Navigate message that shows
        /// FriendsWindow fully modal.
        /// </summary>
        private IEnumerator WaitAndShowFriends(float delay) {
            yield return new UnityEngine.WaitForSeconds(delay);

            //Open the friends window.
            this._messageBus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.FullyModal, null, true));
        }

        /// <summary>
        /// Changes this instance to a friend instance.
        /// </summary>
        private void OnSwitchToFriendPark(SwitchToFriendParkMessage m) {
            if (this._switching) {
                return;
            }
            this._switching = true;

            //Create a new instance.
            Instance friendInstance
                = this.CreateInstance(this._messageBus, this._factory, this._executionBatchManager, this._parkService, this._userManager, m.ParkId);

            //Set the new instance as the friend instance.
            this._friend = friendInstance;

            //Initialize.
            friendInstance.ParkManager.Initialize(() => {
                //Fake the entities in the new friend's park
                VisitorFactory visitorFactory = ServiceLocator.Instance.GetService<VisitorFactory>();

                // _current changes only inside the initialization callback, so until then Current
                // still returns the previous instance.
                this._current = this._friend;

                // Creates one visitor for each of TotalVisitors, using a random object id. Each
                // visitor is added to the friend's entity manager and placed on a random path cell
                // of the friend's path network.
                for (int i = 0; i < friendInstance.ParkManager.TotalVisitors; i++) {
                    GameEntity visitor = visitorFactory.CreateEntity(VisitorManager.gameObjectIds[_random.Next(VisitorManager.gameObjectIds.Length - 1)], friendInstance.PathNetwork);
                    friendInstance.EntityManager.AddEntity(visitor);
                    visitorFactory.MoveCharacterToRandomPathCell(visitor);
                }

                //Notify the world.
                this._messageBus.Publish(new ParkSwitchedMessage(this._own, this._friend, this, false));

                if(m.Callback != null) { m.Callback(); }

                this._switching = false;
            });
        }

        /// <summary>
        /// Gets the own instance.
        /// </summary>
        public Instance Own {
            get { return this._own; }
        }

        /// <summary>
        /// Gets the friend instance.
        /// </summary>
        public Instance Friend {
            get { return this._friend; }
        }

        /// <summary>
        /// Gets the current instance.
        /// </summary>
        public Instance Current {
            get { return this._current; }
        }

        /// <summary>
        /// Yields the own instance first, then the friend instance when one exists; the check runs
        /// again on each enumeration.
        /// </summary>
        public IEnumerable<Instance> Instances {
            get {
                yield return this._own;
                if (this._friend != null) {
                    yield return this._friend;
                }
            }
        }

        /// <summary>
        /// Checks if current instance is the own one.
        /// </summary>
        public bool IsOwn {
            // Stays true while a friend switch is still initializing, since _current changes only
            // in its callback.
            get { return this._current == this._own; }
        }

        public bool IsInitialized {
            // Reflects only the own park manager; a friend instance's state is not considered.
            get { return this._own != null && this._own.ParkManager.IsInitialized; }
        }

        public void Initialize() {
            this._own.ParkManager.Initialize();
        }

        /// <summary>
        /// Drops any friend instance first and publishes a switch back only if the friend was
        /// current. It also resets _switching, so a half-finished friend switch cannot block later
        /// ones, and then deinitializes the own park manager.
        /// </summary>
        public void DeInitialize() {
            //If the current friend instance is active, disposed it
            if (_friend != null) {
                Instance friendInstance = _friend;
                this._friend = null;
                friendInstance.Dispose();

                if (this._current != this._own) {
                    this._current = this._own;

                    this._messageBus.Publish(new ParkSwitchedMessage(friendInstance, this._own, this, true));
                }

                this._switching = false;
            }

            this._own.ParkManager.DeInitialize();
        }

        /// <summary>
        /// Compares the entity's EntityManager by reference with each instance's, and returns null
        /// for entities that belong to neither.
        /// </summary>
        public Instance GetInstanceByGameEntity(GameEntity Owner) {
            if (Owner.EntityManager == this._own.EntityManager) {
                return this._own;
            }
            if (this._friend != null && Owner.EntityManager == this._friend.EntityManager) {
                return this._friend;
            }

            return null;
        }
    }
}
