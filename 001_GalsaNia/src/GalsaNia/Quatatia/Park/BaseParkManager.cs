/*
 * Loads and keeps up the player's park. It first gets game prototypes, from the local DB cache
 * when that is enabled and current and otherwise from the park service, and then requests the
 * complete park and its state in parallel. The second of those two answers to arrive completes the
 * join, which hands the park to subclasses through HandleCompletePark and SpawnStatics. Prototype
 * loading sets a static flag shared by every instance, so later Initialize calls go straight to
 * the park; DeInitializeSelf clears the flag again. The class also parses game object definitions
 * from a serialized graph and merges server JSON into live entities.
 */
using UnityEngine;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.User.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using System;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Sound;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Park {
    public abstract class BaseParkManager : InitializableService, IParkManager {
        protected IPathManager _pathManager;
        
        protected readonly IEntityManager _entityManager;
        protected IGameEntityFactory _factory;

        protected ParkService _parkService;
        private IUserManager _userManager;

        /// <summary>
        /// Set from response.park in HandleCompletePark and replaced by ResizePark; it stays null
        /// until the first park arrives, and until then UpdateParkState does nothing.
        /// </summary>
        private VOPark _parkData;
        /// <summary>
        /// This field and the next hold the two halves of a park load. RefreshPark and
        /// DeInitializeSelf reset both to null, so the join waits for fresh answers.
        /// </summary>
        private GetForeignParkStateResponse _parkStateResponse;
        private GetCompleteParkOfUserResponse _parkResponse;
        /// <summary>
        /// Holds the callback from the latest Initialize call. It is passed to HandleCompletePark
        /// once and then cleared, so a later response cannot pass it a second time.
        /// </summary>
        private Action _currentInitializeCallback;
        /// <summary>
        /// Static, so once any instance has loaded prototypes, every instance skips the prototype
        /// step. OverrideTemplates sets it and DeInitializeSelf resets it.
        /// </summary>
        protected static bool prototypesLoaded;

        protected static IEnumerable<VOAttachementTemplate> _attachmentTemplates;
        public VOPark ParkData { get { return _parkData; } }

        private IUserLevelProvider _userLevel;

        private StartDataManager _startDataManager;
        private ICardManager _cardManager;

        /// <summary>
        /// The card manager and start data manager come from the service locator, not from
        /// parameters. The subscription makes every AllCardsReceivedMessage start a full park load
        /// through LoadParkOnInit.
        /// </summary>
        protected BaseParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService, IPathManager pathManager, IEntityManager entityManager, IUserManager userManager) : base(messageBus) {
            _factory = factory;
            _parkService = parkService;
            _pathManager = pathManager;

            _entityManager = entityManager;

            _userManager = userManager;
            _cardManager = ServiceLocator.Instance.GetService<ICardManager>();

            _startDataManager = ServiceLocator.Instance.GetService<StartDataManager>();

            ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<AllCardsReceivedMessage>(OnAllCardsReceived);

        }

        /// <summary>
        /// Maps three named features of the simulation state onto the park's permission flags; if
        /// the state lacks a feature, the matching flag is turned off.
        /// </summary>
        public void UpdateParkState(Simulation.ParkState state){
            if (state == null || _parkData == null) {
                return;
            }
            
            _parkData.CanAdminister = state.HasFeature("administration");
            _parkData.CanBreed = state.HasFeature("breeding");
            _parkData.CanTrade = state.HasFeature("transport");
            
        }

        /// <summary>
        /// When prototypes are already loaded, the park comes from the start data cache if it holds
        /// a complete park, and otherwise from two fresh requests. The cached park is set to null
        /// after use, so only the first load takes this shortcut.
        /// </summary>
        public void Initialize(Action callback) {
			_currentInitializeCallback = callback;

            if(prototypesLoaded) {

                if (_startDataManager.CachedResponse == null || _startDataManager.CachedResponse.Park_getCompleteParkOfUser == null) {
                    RefreshPark();
                } else {
                    getCompleteParkOfUser_OnComplete(_startDataManager.CachedResponse.Park_getCompleteParkOfUser);
                    _startDataManager.CachedResponse.Park_getCompleteParkOfUser = null;
                    getParkState_OnComplete(_startDataManager.CachedResponse.Park_getForeignParkState);

                }

                return;
            }

            // The DB cache is used only when it is enabled and its version check passes. A cache
            // miss falls back to the web call, whose handler writes the result back into the
            // cache.
            if (DBCache.Instance.CachingEnabled() && DBCache.Instance.CheckVersion()) {

                bool foundResult;
                var results = DBCache.Instance.Fetch<GetGamePrototypesResponse>(DBCache.Table.Prototypes, out foundResult, string.Empty);
                if (foundResult){
                    foreach (var result in results)
                    {
                       // Each cached prototype response goes through the same handler as a server
                       // response, including the park load that handler starts.
                       HandleGameObjectPrototypesResponse(result);
                    }
                    base.IsInitializedSelf = true;
                } else {
                    _parkService.getGamePrototypes.Call(getGamePrototypes_OnComplete, OnError);
                }
               
            } else {
                _parkService.getGamePrototypes.Call(getGamePrototypes_OnComplete, OnError);

            }


        }


        /// <summary>
        /// Defaults to the logged-in user's id, which RefreshPark sends with both requests; a
        /// subclass can override it to load a different park.
        /// </summary>
        protected virtual int ParkId {
            get { return _userManager.User.Id; }
        }

        protected override void InitializeSelf() {
            _userLevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();


        }

        protected virtual void LoadParkOnInit() {
            Initialize(null);
        }

        private void OnTutorialFinished(TutorialFinishedMessage msg) {
            if (msg.Tutorial.Name != "main") {
                return;
            }
        }


        private void OnAllCardsReceived(AllCardsReceivedMessage msg){
            LoadParkOnInit();
        }

        /// <summary>
        /// Handles the result only when both responses are present. Example: the complete park
        /// arrives first, finds the state still null and waits; the state then arrives, finds both,
        /// calls HandleCompletePark and then SpawnStatics.
        /// </summary>
        private void getParkState_OnComplete(GetForeignParkStateResponse response) {
            _parkStateResponse = response;

            if (_parkResponse != null && _parkStateResponse != null) {
                HandleCompletePark(_parkResponse, _currentInitializeCallback);
                _currentInitializeCallback = null;
                SpawnStatics();
            }
        }

        private void getCompleteParkOfUser_OnComplete(GetCompleteParkOfUserResponse parkResponse) {
            _parkResponse = parkResponse;

            if (_parkResponse != null && _parkStateResponse != null) {
                HandleCompletePark(parkResponse, _currentInitializeCallback);
                _currentInitializeCallback = null;
                SpawnStatics();
            }
            // Marks the service initialized as soon as the complete park answer arrives, even
            // while the state answer is still pending.
            base.IsInitializedSelf = true;
        }

        private void getGamePrototypes_OnComplete(GetGamePrototypesResponse prototypesResponse) {
            HandleGameObjectPrototypesResponse(prototypesResponse);

            // Only responses fetched from the server reach this point, so the cache is filled from
            // live data, keyed by an empty string.
            if (DBCache.Instance.CachingEnabled()){
                DBCache.Instance.Insert<GetGamePrototypesResponse>(DBCache.Table.Prototypes, prototypesResponse, string.Empty);

            }
        }

        private void HandleGameObjectPrototypesResponse(GetGamePrototypesResponse prototypesResponse) {
            OverrideTemplates(prototypesResponse);

            // Once the service is initialized, the park is always fetched again; the start data
            // cache serves only the first load, and its park entry is set to null after use.
            if (IsInitialized || _startDataManager.CachedResponse == null || _startDataManager.CachedResponse.Park_getCompleteParkOfUser == null) {
                RefreshPark();
            } else {
               getCompleteParkOfUser_OnComplete(_startDataManager.CachedResponse.Park_getCompleteParkOfUser);
                _startDataManager.CachedResponse.Park_getCompleteParkOfUser = null;
                getParkState_OnComplete(_startDataManager.CachedResponse.Park_getForeignParkState);
            }
        }

        protected void SetAttachementTemplates(IEnumerable<VOAttachementTemplate> templates){
            _pathManager.SetTemplates(templates);
        }

        protected virtual void OverrideTemplates(GetGamePrototypesResponse prototypesResponse) {
			// Stored as a static list shared by all instances and passed to the path manager
			// before upgrades and factory prototypes are set.
			_attachmentTemplates = prototypesResponse.attachments.ToList ();
            SetAttachementTemplates(_attachmentTemplates);

            BuildingUpgradeModule.UpgradeTemplates = prototypesResponse.upgrades.ToArray ();

        	ServiceLocator.Instance.GetService<IInitializableFactoryManager> ().HandlePrototypes (prototypesResponse);

			// Set last, so the flag goes up only after templates, upgrades and factory prototypes
			// are all in place.
			prototypesLoaded = true;
        }

        /// <summary>
        /// Both fields are cleared first, so an old answer cannot complete the join together with a
        /// single new one.
        /// </summary>
        private void RefreshPark() {
            _parkResponse = null;
            _parkStateResponse = null;
            _parkService.getCompleteParkOfUser.Call(getCompleteParkOfUser_OnComplete, OnError, ParkId);
            _parkService.getParkState.Call(getParkState_OnComplete, OnError, ParkId);
        }

        protected override void DeInitializeSelf() {
            // Removes every entity the entity manager holds before the path manager is torn down.
            _entityManager.RemoveEntities(_entityManager.GetEntities());

            _pathManager.DeInitialize();

            _currentInitializeCallback = null;
            _parkResponse = null;
            _parkStateResponse = null;

            // Clearing the factory prototypes together with the static flag makes the next
            // Initialize fetch prototypes again.
            ServiceLocator.Instance.GetService<IInitializableFactoryManager> ().ClearProtoypes ();
            
            base.IsInitializedSelf = false;
            prototypesLoaded = false;

        }

        protected virtual void SpawnStatics() { }

        /// <summary>
        /// Errors are only logged. A failed request leaves its response field null, so
        /// HandleCompletePark is not reached for that load.
        /// </summary>
        private static void OnError(WebError error) {
            Logger.Log(error);
        }

        /// <summary>
        /// The base version only stores the park data and does not invoke callback; calling it is
        /// left to overrides.
        /// </summary>
        protected virtual void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback) {
            _parkData = response.park;
        }

        /// <summary>
        /// Fills a size-by-size square starting at (oX, oY) and picks a random type for each cell.
        /// Example: oX 2, oY 3, size 2 gives the cells (2,3), (2,4), (3,3) and (3,4). The integer
        /// overload of Random.Range excludes its maximum, so each index falls within types. All the
        /// entities are added in one call under the "GameObject" tag.
        /// </summary>
        protected void CreateDeco(int oX, int oY, int size, string[] types) {
            List<GameEntity> entities = new List<GameEntity>();

            for (int i = oX; i < oX + size; i++) {
                for (int j = oY; j < oY + size; j++) {

                    string type = types[ UnityEngine.Random.Range(0, types.Length) ];

                    entities.Add( CreateDeco(type, i, j) );
                }
            }

            _entityManager.AddEntities(entities, "GameObject");
        }

        protected GameEntity CreateDeco(string spriteName, int x, int y) {

            GameEntity entity = _factory.CreateEntity(spriteName);
            entity.Spatial.MoveTo(Cell.GetCell(x, y));

            return entity;
        }



        
        /// <summary>
        /// Each "gameobject" child node becomes a definition that is registered with the factory
        /// manager.
        /// </summary>
        public void Load(IGraphSerializer element) {
            IEnumerable<IGraphSerializer> gameobjectNodes = element.GetChildNodes("gameobject");

            foreach (IGraphSerializer gameobjectNode in gameobjectNodes) {
                LoadElement(gameobjectNode);
            }
        }

        private void LoadElement(IGraphSerializer element) {
            string gameObjectId = element.GetAttribute("id", string.Empty);
            string gameObjectType = element.GetAttribute("type", string.Empty);
            string skinName = element.GetAttribute("skin", string.Empty);

            GameObjectDefinition definition = new GameObjectDefinition();
            definition.type = gameObjectType;
            definition.skin = skinName;
            // Occupation and influence are null when their nodes are absent.
            definition.occupation = LoadCellSet(element.GetChildNode("occupation"));
            IGraphSerializer influenceNode = element.GetChildNode("influence");
            definition.influence = LoadCellSet(influenceNode);
            // spotrange is read only when an influence node exists, and it defaults to 0 when the
            // attribute is missing.
            if (influenceNode != null) {
                definition.spotrange = Int32.Parse(influenceNode.GetAttribute("spotrange", "0"));
            }

            definition.Components = new List<GameObjectComponentRef>();

            IEnumerable<IGraphSerializer> componentRefNodes = element.GetChildNodes("component");
            foreach (IGraphSerializer componentNode in componentRefNodes) {
                GameObjectComponentRef componentRef = LoadComponentRef(componentNode);
                if (componentRef != null) {
                    definition.Components.Add(componentRef);
                }
            }
            // Registered under both the type and the id read from the node.
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().SetGameObjectDefinition(gameObjectType, gameObjectId, definition);
        }

        /// <summary>
        /// Returns null for a missing node. Otherwise it starts from an empty set and adds each
        /// "rect" as the area given by x, y, width and height, and each "cell" as a 1 by 1 area. A
        /// missing coordinate attribute yields an empty string, and Int32.Parse then throws a
        /// FormatException.
        /// </summary>
        private static CellSet LoadCellSet(IGraphSerializer cellSetNode) {
            CellSet set = null;

            if (cellSetNode != null) {
                set = new CellSet(0, 0, 0, 0);

                IEnumerable<IGraphSerializer> rectNodes = cellSetNode.GetChildNodes("rect");
                foreach (IGraphSerializer rectNode in rectNodes) {
                    int cellX = Int32.Parse(rectNode.GetAttribute("x", string.Empty));
                    int cellY = Int32.Parse(rectNode.GetAttribute("y", string.Empty));
                    int width = Int32.Parse(rectNode.GetAttribute("width", string.Empty));
                    int height = Int32.Parse(rectNode.GetAttribute("height", string.Empty));

                    set.Add(cellX, cellY, width, height);
                }

                IEnumerable<IGraphSerializer> cellNodes = cellSetNode.GetChildNodes("cell");
                foreach (IGraphSerializer cellNode in cellNodes) {
                    int cellX = Int32.Parse(cellNode.GetAttribute("x", string.Empty));
                    int cellY = Int32.Parse(cellNode.GetAttribute("y", string.Empty));

                    set.Add(cellX, cellY, 1, 1);
                }
            }

            return set;
        }

        private GameObjectComponentRef LoadComponentRef(IGraphSerializer componentRefNode) {
            GameObjectComponentRef model = new GameObjectComponentRef();
            model.id = componentRefNode.GetAttribute("id", string.Empty);

            // A construction site component defaults to the state "under_construction"; any other
            // component gets a null state when the attribute is missing.
            if(model.id == "constructionsite"){
                model.state = componentRefNode.GetAttribute("state", "under_construction");
            } else {
                model.state = componentRefNode.GetAttribute("state", null);
            }
            model.type = componentRefNode.GetAttribute("type", string.Empty);
            model.compref = componentRefNode.GetAttribute("compref", string.Empty);
            model.skin = componentRefNode.GetAttribute("skin", string.Empty);
            model.resourcePack = componentRefNode.GetAttribute("resourcepack", string.Empty);
            return model;
        }

        /// <summary>
        /// The path manager is resized before _parkData is replaced and the message is published,
        /// so listeners that read ParkData see the new bounds.
        /// </summary>
        public virtual void ResizePark(VOPark newData) {
            Logger.Log("Resize", LogLevel.Info);

            _pathManager.ResizePark(newData.cell_x, newData.cell_y, newData.cell_width, newData.cell_height);
            _parkData = newData;

            _bus.Publish(new ParkResizeMessage(this));
        }

        /// <summary>
        /// Reads 0 until a state response has been received.
        /// </summary>
        public int TotalVisitors {
            get {
                return _parkStateResponse != null ? _parkStateResponse.visitors_current : 0;
            }
        }

        /// <summary>
        /// Expects objectsToken to map each entity type name to an array of objects that carry an
        /// "id". When an existing entity of that type matches, the JSON is merged into it. An
        /// unmatched id creates a new entity only for plants; other types are skipped.
        /// </summary>
        public void UpdateEntitiesWithData(JToken objectsToken) {

            var factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();


            // Zijn alle nieuw geplaatste objecten al bekend?
            foreach (JProperty objectsProp in objectsToken) {
                string type = objectsProp.Name;

                foreach (JToken objectToken in objectsToken[type]) {
                    bool isKnownEntity = false;
                    int id = objectToken.Value<int>("id");

                    // A linear search over the entities of that type, comparing the id from each
                    // entity's data provider.
                    foreach (var entity in _entityManager.GetEntitiesOfType((GameEntityType)type)) {
                        var dataProvider = entity.GetModule<ParkObjectDataProvider>();
                        
                        if (dataProvider.Id == id) {
                            dataProvider.UpdateData(objectToken);
                            isKnownEntity = true;
                            break;
                        }
                    }

                    if (!isKnownEntity) {
                        if (type == GameEntityTypeZoo.PLANTS) {
                            VOPlant plant = new VOPlant();
                            // The plant's fields are filled from the token's JSON before the
                            // factory manager builds the entity from it.
                            RemoteServices.Converter.PopulateObject(plant, objectToken.ToString(Formatting.None), false);
                            GameEntity gameEntity = factoryManager.CreateEntity(plant);

                            _entityManager.AddEntity(gameEntity);

                            // The built message carries the plant's card and a flag that is true
                            // only when "xp_granted" is present and greater than zero.
                            _bus.Publish(new GameEntityBuiltMessage(this, 
                                                                    gameEntity, 
                                                                    _cardManager.GetCard(gameEntity.GetModule<ParkObjectDataProvider>().CardId), 
                                                                    objectToken["xp_granted"] != null && objectToken.Value<int>("xp_granted") > 0
                                                                    ));
                        }
                    }
                }
            }
        }
    }
}
