/*
 * Keeps one instantiated visual per game entity under this transform and keeps their draw order up
 * to date. Message bus events add, remove or reorder visuals, and a park switch rebuilds them all
 * from the current instance's entities. A prefab comes from the local cache or the
 * PrefabRepository; otherwise it is requested from Resources and built later by a polling
 * coroutine, with MissingVisualPrefab when nothing loads. In LateUpdate a dirty order culls to a
 * padded screen rectangle and then starts a multi-frame sort coroutine that writes render orders,
 * one sort at a time. It also hands out new enclosure edge, corner and breeding sign instances.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Rendering;
using Galsania.Quatatia.Modules.Upgrades.Scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectsRenderComponent : MonoBehaviour, IEnclosureVisualSource
{
    /// <summary>
    /// Prefix of Resources paths: a type key "X" is loaded from "Visuals/X".
    /// </summary>
    private const string VisualsFolder = "Visuals";

    private IMessageBus _messageBus;

    private IInstanceManager _instanceManager;

    private PrefabRepository prefabRepo;

    /// <summary>
    /// Visible parts in sorted order, copied from _objectsInScreen by SortObjects and reordered in
    /// place while the sort runs, then read by ResortAll and PostProcessAssigendPlantWorkers; null
    /// until the first sort.
    /// </summary>
    private IVisualPart[] _objectsInOrder;

    public GameObject MissingVisualPrefab;

    /// <summary>
    /// Set by SetOrderDirty; LateUpdate consumes it to cull and to request a sort.
    /// </summary>
    private bool _orderDirty;

    /// <summary>
    /// Remembers an order request that came while a sort was still running, so another sort starts
    /// once it ends; it does not cause a new cull.
    /// </summary>
    private bool _orderDirtyAfterSort;

    /// <summary>
    /// Camera pixel rectangle grown by 100 pixels on every side; it is computed once in Start, so
    /// later camera size changes are not picked up.
    /// </summary>
    private Rectangle2D _screenBounds;

    private readonly List<MessageSubscriptionToken> _subscriptionTokens = new List<MessageSubscriptionToken>();

    public GameObject LargeEdgeNW;

    public GameObject LargeEdgeSW;

    public GameObject LargeEdgeSE;

    public GameObject LargeEdgeNE;

    public GameObject LargeOuterCornerN;

    public GameObject LargeOuterCornerS;

    public GameObject LargeOuterCornerE;

    public GameObject LargeOuterCornerW;

    public GameObject LargeInnerCornerN;

    public GameObject LargeInnerCornerS;

    public GameObject LargeInnerCornerE;

    public GameObject LargeInnerCornerW;

    public GameObject MediumEdgeNW;

    public GameObject MediumEdgeSW;

    public GameObject MediumEdgeSE;

    public GameObject MediumEdgeNE;

    public GameObject MediumOuterCornerN;

    public GameObject MediumOuterCornerS;

    public GameObject MediumOuterCornerE;

    public GameObject MediumOuterCornerW;

    public GameObject MediumInnerCornerN;

    public GameObject MediumInnerCornerS;

    public GameObject MediumInnerCornerE;

    public GameObject MediumInnerCornerW;

    public GameObject SmallEdgeNW;

    public GameObject SmallEdgeSW;

    public GameObject SmallEdgeSE;

    public GameObject SmallEdgeNE;

    public GameObject SmallOuterCornerN;

    public GameObject SmallOuterCornerS;

    public GameObject SmallOuterCornerE;

    public GameObject SmallOuterCornerW;

    public GameObject SmallInnerCornerN;

    public GameObject SmallInnerCornerS;

    public GameObject SmallInnerCornerE;

    public GameObject SmallInnerCornerW;

    public GameObject PinNodePrefab;

    public GameObject BreedignSignPrefab;

    /// <summary>
    /// Set by SetVisualPartsDirty and RenewVisuals; the next LateUpdate turns it into an order
    /// request.
    /// </summary>
    private bool _visualPartsDirty;

    /// <summary>
    /// Handle of the running LoadingPrefabsCoroutine, null when none runs, so at most one loader
    /// exists at a time.
    /// </summary>
    private Coroutine _loadingPrefabsCoroutine;

    /// <summary>
    /// View cell seen in the previous LateUpdate; a change re-culls and re-sorts.
    /// </summary>
    private Cell _lastCell;

    /// <summary>
    /// Set in Awake; if several of these components exist, the last one to wake is kept.
    /// </summary>
    public static ObjectsRenderComponent Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Prefabs by type key, filled by GetPrefab and by finished async loads that produced a
    /// GameObject.
    /// </summary>
    private readonly IDictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// One binding per entity that has a visual; entities still waiting for their prefab are not in
    /// it yet.
    /// </summary>
    private readonly Dictionary<GameEntity, VisualGameEntityBinding> _objectsByEntity = new Dictionary<GameEntity, VisualGameEntityBinding>();

    /// <summary>
    /// Parts of the entities found on screen by the last CullElements; only these get sorted.
    /// </summary>
    private List<IVisualPart> _objectsInScreen = new List<IVisualPart>(1024);

    /// <summary>
    /// Parts of visuals removed since the last sort started; cleared at the start of ResortAll and
    /// in RenewVisuals.
    /// </summary>
    private List<IVisualPart> _objectsToRemove = new List<IVisualPart>(1024);

    /// <summary>
    /// Pending loads by type key: the Resources request and the entities that get a visual when it
    /// finishes.
    /// </summary>
    private Dictionary<string, KeyValuePair<ResourceRequest, List<GameEntity>>> _currentyLoading = new Dictionary<string, KeyValuePair<ResourceRequest, List<GameEntity>>>();

    /// <summary>
    /// Scratch rectangle reused for every entity in CullElements instead of allocating one each
    /// time.
    /// </summary>
    private Rectangle2D _elementScreenBounds = new Rectangle2D(0, 0, 0, 0);

    private void Awake()
    {
        // Set in Awake so other components can reach it from their own Start.
        Instance = this;
    }

    public void Start()
    {
        // Handlers are subscribed here, so messages published before this Start runs are not
        // received.
        _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
        _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

        _subscriptionTokens.Add(_messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched));
        _subscriptionTokens.Add(_messageBus.Subscribe<EntitiesAddedMessage>(OnEntitiesAdded));
        _subscriptionTokens.Add(_messageBus.Subscribe<EntitiesRemovedMessage>(OnEntitiesRemoved));
        _subscriptionTokens.Add(_messageBus.Subscribe<EntityDeformedMessage>(OnEntityDeformed));
        _subscriptionTokens.Add(_messageBus.Subscribe<EntityFlippedMessage>(OnEntityFlipped));
        _subscriptionTokens.Add(_messageBus.Subscribe<EntityFlippedMessage>(OnEntityFlipped));
        _subscriptionTokens.Add(_messageBus.Subscribe<EntityMovedMessage>(OnEntityMoved));

        prefabRepo = ServiceLocator.Instance.GetService<PrefabRepository>();

        // Margin in pixels so objects just outside the view still count as visible; a 1920x1080
        // camera gives the rectangle (-100, -100, 2120, 1280).
        var offset = 100;

        _screenBounds = new Rectangle2D(
            -offset,
            -offset,
            Camera.main.pixelWidth + 2 * offset,
            Camera.main.pixelHeight + 2 * offset);
    }

    /// <summary>
    /// An entity that already has a visual gets its binding flagged dirty; one still waiting for a
    /// prefab only causes a reorder.
    /// </summary>
    private void OnEntityMoved(EntityMovedMessage obj)
    {
        SetOrderDirty();

        VisualGameEntityBinding visual = null;

        this._objectsByEntity.TryGetValue(obj.Entity, out visual);

        if (visual != null)
        {
            visual.Dirty = true;
        }
    }

    /// <summary>
    /// These messages only request a reorder; the visuals themselves are kept.
    /// </summary>
    private void OnEntityFlipped(EntityFlippedMessage obj)
    {
        SetOrderDirty();
    }

    private void OnEntityDeformed(EntityDeformedMessage obj)
    {
        SetOrderDirty();
    }

    /// <summary>
    /// The entity leaves both the built visuals and the pending loads, so a load finishing later
    /// builds nothing for it.
    /// </summary>
    private void OnEntitiesRemoved(EntitiesRemovedMessage obj)
    {
        foreach (var gameEntity in obj.Entities)
        {
            this.RemoveVisual(gameEntity);

            this.RemoveFromLoadWaitingQueue(gameEntity);
        }
    }

    /// <summary>
    /// Finds the type key the same way AddVisual does and drops the entity from that pending list;
    /// an emptied entry is removed, so its request is no longer polled and its asset is not cached.
    /// </summary>
    private void RemoveFromLoadWaitingQueue(GameEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        GalsaNia.Quatatia.Park.ParkObjectDataProvider parkObjectProvider = entity.GetModule<ParkObjectDataProvider>();
        string gameObjectType = null;

        if (parkObjectProvider == null)
        {
            gameObjectType = entity.Renderer?.SpriteName;
        }
        else
        {
            gameObjectType = parkObjectProvider.GameObjectType;
        }

        if (gameObjectType != null)
        {
            KeyValuePair<ResourceRequest, List<GameEntity>> entitiesList;
            if (this._currentyLoading.TryGetValue(gameObjectType, out entitiesList))
            {
                if (entitiesList.Value.Contains(entity))
                {
                    entitiesList.Value.Remove(entity);
                }

                if (entitiesList.Value.Count == 0)
                {
                    this._currentyLoading.Remove(gameObjectType);
                }
            }
        }
        else // It should happen if gameObjectType was a null
        {
            // Without a type key every pending list is searched; emptied keys are gathered and
            // removed after the loop because the dictionary cannot change while it is enumerated.
            var toBeRemoved = new List<string>();
            foreach (var kVP in this._currentyLoading)
            {
                var value = kVP.Value;
                if (value.Value.Contains(entity))
                {
                    value.Value.Remove(entity);

                    if (value.Value.Count == 0)
                    {
                        toBeRemoved.Add(kVP.Key);
                    }
                }
            }

            while (toBeRemoved.Count > 0)
            {
                this._currentyLoading.Remove(toBeRemoved.ElementAt(0));
                toBeRemoved.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Destroy takes effect only at the end of the frame, so the visual is also detached from this
    /// transform at once, keeping it out of the child loop in RenewVisuals; its parts go to
    /// _objectsToRemove.
    /// </summary>
    private void RemoveVisual(GameEntity gameEntity)
    {
        if (gameEntity == null)
        {
            return;
        }

        if (this._objectsByEntity.ContainsKey(gameEntity))
        {
            var visualObject = this._objectsByEntity[gameEntity];

            Destroy(visualObject.gameObject);
            visualObject.transform.parent = null;
            this._objectsToRemove.AddRange(visualObject.Parts);

            this._objectsByEntity.Remove(gameEntity);
        }
    }

    /// <summary>
    /// The order is marked dirty once for the whole batch.
    /// </summary>
    private void OnEntitiesAdded(EntitiesAddedMessage obj)
    {
        foreach (var entity in obj.Entities)
        {
            this.AddVisual(entity);
        }

        this.SetOrderDirty();
    }

    /// <summary>
    /// Pending lists are emptied but their requests stay, so running loads still finish and cache
    /// their prefab without building old-park visuals; new-park entities needing the same type join
    /// that request through GetPrefabAsync.
    /// </summary>
    private void OnParkSwitched(ParkSwitchedMessage obj)
    {
        foreach (var item in this._currentyLoading.Values)
        {
            item.Value.Clear();
        }

        this.RenewVisuals();

        this.SetOrderDirty();
    }

    public void SetOrderDirty()
    {
        this._orderDirty = true;
    }

    /// <summary>
    /// Tells whether first must be drawn after second: 1 makes SortObjects swap them, 0 keeps the
    /// current order, and -1 is never returned. Bounds are compared by X..X2 and Y..Y2 only.
    /// </summary>
    private int CompareVisualParts(IVisualPart first, IVisualPart second)
    {
        var firstBounds = first.Bounds;
        var secondBounds = second.Bounds;

        // First lies wholly past second on X and wholly before it on Y, or the mirror case below;
        // such diagonal neighbours need no order.
        if (firstBounds.X >= secondBounds.X2 && firstBounds.Y2 <= secondBounds.Y)
        {
            return 0;
        }

        if (firstBounds.X2 <= secondBounds.X && firstBounds.Y >= secondBounds.Y2)
        {
            return 0;
        }

        // First starts before second ends on both axes; unless one box contains the other, no
        // order is forced.
        if (firstBounds.X < secondBounds.X2 && firstBounds.Y < secondBounds.Y2)
        {
            if ((firstBounds.X >= secondBounds.X && firstBounds.X2 <= secondBounds.X2 &&
                 firstBounds.Y >= secondBounds.Y && firstBounds.Y2 <= secondBounds.Y2) ||
                (secondBounds.X >= firstBounds.X && secondBounds.X2 <= firstBounds.X2 &&
                 secondBounds.Y >= firstBounds.Y && secondBounds.Y2 <= firstBounds.Y2))
            {
                // Only for nested boxes does ZBias decide: the part with the strictly higher ZBias
                // goes later.
                return first.ZBias > second.ZBias ? 1 : 0;
            }

            return 0;
        }

        // Reached when first starts at or past the end of second on an axis outside the diagonal
        // cases; e.g. first X 5..6, Y 0..1 against second X 0..1, Y 0..1 fails all three tests, so
        // first goes after.
        return 1;
    }

    private void RenewVisuals()
    {
        foreach (Transform child in this.transform)
        {
            Destroy(child.gameObject);
        }

        // Destroy is deferred, so detaching removes the old objects from this transform
        // immediately.
        this.transform.DetachChildren();

        this._objectsByEntity.Clear();
        this._objectsToRemove.Clear();

        // The entities are copied to an array before any visual is added.
        var entities = this._instanceManager.Current.EntityManager.GetEntities().ToArray();
        foreach (var entity in entities)
        {
            this.AddVisual(entity);
        }

        this.SetVisualPartsDirty();
    }

    public void SetVisualPartsDirty()
    {
        this._visualPartsDirty = true;
    }

    /// <summary>
    /// Entities without a GameObjectDefinition module get no visual. The type key is the
    /// ParkObjectDataProvider's GameObjectType, or the renderer's sprite name when that module is
    /// absent; a known prefab is used at once, otherwise the entity waits for an async load.
    /// </summary>
    private void AddVisual(GameEntity entity)
    {
        if (!entity.HasModule<GameObjectDefinition>())
        {
            return;
        }

        GalsaNia.Quatatia.Park.ParkObjectDataProvider parkObjectProvider = entity.GetModule<ParkObjectDataProvider>();
        string gameObjectType = parkObjectProvider == null ? entity.Renderer.SpriteName : parkObjectProvider.GameObjectType;

        GameObject prefab = this.TryGetPrefab(gameObjectType);
        if (prefab == null)
        {
            this.GetPrefabAsync(gameObjectType, entity);
        }
        else
        {
            this.AddEntity(entity, gameObjectType, prefab);
        }
    }

    /// <summary>
    /// Builds the visual for one entity; a null prefab stands for a failed load and yields
    /// MissingVisualPrefab named "MISSING:" followed by the type key.
    /// </summary>
    private void AddEntity(GameEntity entity, string gameObjectType, GameObject prefab)
    {
        bool isMissing = prefab == null;
        if (isMissing)
        {
            prefab = MissingVisualPrefab;
        }

        var gameObject = Instantiate(prefab);
        if (isMissing)
        {
            gameObject.name = string.Format("MISSING:{0}", gameObjectType);
        }
        else
        {
            gameObject.name = prefab.name;
        }

        // The position is zeroed while the object has no parent, and assigning parent keeps the
        // world position, so the visual starts at the world origin.
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.parent = this.transform;
        // A binding already on the prefab is reused; otherwise one is added.
        var binding = gameObject.GetComponent<VisualGameEntityBinding>() ?? gameObject.AddComponent<VisualGameEntityBinding>();

        // When the upgrade module reports a used upgrade sign, an "upgradeSign" child carrying
        // VisualEntityUpgradeSignComponent is added, keeping its local transform.
        if (entity.HasModule<BuildingUpgradeModule>() && entity.GetModule<BuildingUpgradeModule>().UsedUpgradeSign)
        {
            var child = new GameObject { name = "upgradeSign" };

            var rendererComponent = gameObject.GetComponentsInChildren<VisualObjectFlipBehaviour>(true).FirstOrDefault();

            var offset = rendererComponent.transform.FindChild("offset");

            child.transform.SetParent(gameObject.transform, false);

            child.AddComponent<VisualEntityUpgradeSignComponent>();
        }

        binding.Entity = entity;
        
        // Pin providers get a "pins" child from PinNodePrefab, activated explicitly so it is
        // active even if the prefab asset is stored inactive.
        if (entity.HasModule<IPinProvider>())
        {
            var child = Instantiate(this.PinNodePrefab);
            child.name = "pins";
            child.transform.SetParent(gameObject.transform, false);
            child.SetActive(true);
        }

        // Dictionary.Add throws if the entity already has a binding, so each entity may be added
        // once until it is removed.
        this._objectsByEntity.Add(entity, binding);
    }

    /// <summary>
    /// Starts at most one Resources request per type key; later entities with that key join its
    /// waiting list, and the loader starts only when none is running.
    /// </summary>
    private void GetPrefabAsync(string gameObjectType, GameEntity entity)
    {
        if (!this._currentyLoading.Keys.Contains(gameObjectType))
        {
            string resourcePath = string.Format("{0}/{1}", VisualsFolder, gameObjectType);
            var resource = Resources.LoadAsync(resourcePath);

            var gameObjectAndResource = new KeyValuePair<ResourceRequest, List<GameEntity>>(resource, new List<GameEntity>());
            gameObjectAndResource.Value.Add(entity);

            this._currentyLoading.Add(gameObjectType, gameObjectAndResource);
        }
        else
        {
            this._currentyLoading[gameObjectType].Value.Add(entity);
        }

        if (this._loadingPrefabsCoroutine == null)
        {
            this._loadingPrefabsCoroutine = this.StartCoroutine(this.LoadingPrefabsCoroutine());
        }
    }

    /// <summary>
    /// Polls every pending request once per frame until none is left. Finished keys are gathered
    /// first and handled after the loop, since handling removes them from the dictionary. If a
    /// finished request gives no GameObject, nothing is cached and its entities get the missing
    /// visual; a later entity of that type requests it again.
    /// </summary>
    private IEnumerator LoadingPrefabsCoroutine()
    {
        var KeysToRemove = new List<string>();

        while (this._currentyLoading.Count > 0)
        {
            foreach (var kvp in this._currentyLoading)
            {
                if (kvp.Value.Key.isDone)
                {
                    KeysToRemove.Add(kvp.Key);
                }
            }

            while (KeysToRemove.Count > 0)
            {
                var gameObjectType = KeysToRemove.ElementAt(0);
                var toRemove = this._currentyLoading[gameObjectType];

                var prefab = toRemove.Key.asset as GameObject;
                if (prefab != null)
                {
                    this._prefabs.Add(gameObjectType, prefab);
                }

                var toHandle = toRemove.Value;
                if (toHandle != null)
                {
                    foreach (var ge in toHandle)
                    {
                        this.AddEntity(ge, gameObjectType, prefab);
                    }
                }

                toHandle.Clear();

                this._currentyLoading.Remove(gameObjectType);
                KeysToRemove.RemoveAt(0);
            }

            yield return null;
        }

        // Cleared on exit so the next GetPrefabAsync starts a new loader.
        this._loadingPrefabsCoroutine = null;
    }

    /// <summary>
    /// Checks the local cache, then PrefabRepository; repository hits are not copied into the
    /// cache. Null means the prefab must be loaded.
    /// </summary>
    private GameObject TryGetPrefab(string gameObjectType)
    {
        GameObject prefab = null;

        if (this._prefabs.ContainsKey(gameObjectType))
        {
            this._prefabs.TryGetValue(gameObjectType, out prefab);
        }
        else if (prefabRepo.Contains(gameObjectType))
        {
            prefab = prefabRepo.GetEntry(gameObjectType);
        }

        return prefab;
    }

    /// <summary>
    /// Synchronous counterpart of GetPrefabAsync; the result is cached even when Resources.Load
    /// finds nothing, so a missing path is tried only once.
    /// </summary>
    private GameObject GetPrefab(string gameObjectType)
    {
        GameObject prefab;

        if (!this._prefabs.TryGetValue(gameObjectType, out prefab))
        {
            string resourcePath = string.Format("{0}/{1}", VisualsFolder, gameObjectType);
            prefab = (GameObject)Resources.Load(resourcePath);
            this._prefabs.Add(gameObjectType, prefab);
        }

        return prefab;
    }

    /// <summary>
    /// A changed view cell or dirty parts become an order request. That request culls at once, but
    /// a sort starts only if none is running; otherwise it waits in _orderDirtyAfterSort and starts
    /// in a later frame without another cull.
    /// </summary>
    public void LateUpdate()
    {
        Cell currentCell = ParkInputComponent.Instance.GetCurrentWorldViewCell();
        
        if (this._visualPartsDirty || this._lastCell != currentCell)
        {
            this._lastCell = currentCell;
            this.SetOrderDirty();
            this._visualPartsDirty = false;
        }

        if (this._orderDirty)
        {
            this.CullElements();
        }

        if (this._orderDirty || this._orderDirtyAfterSort)
        {
            this._orderDirty = false;
            if (!this._sorting)
            {
                this._orderDirtyAfterSort = false;
                this._sorting = true;
                this.StartCoroutine(this.ResortAll());
            }
            else
            {
                this._orderDirtyAfterSort = true;
            }
        }
    }

    /// <summary>
    /// True from the start of ResortAll until it has written all render orders.
    /// </summary>
    private bool _sorting;

    /// <summary>
    /// Waits for the multi-frame sort, then assigns render orders 0, 50, 100 and so on by position,
    /// e.g. the third part gets 100; the gaps leave room for the plus or minus one placements made
    /// for plant workers afterwards.
    /// </summary>
    private IEnumerator ResortAll()
    {
        this._objectsToRemove.Clear();

        yield return this.StartCoroutine(this.SortObjects());

        var buffer = 50;
        int n = 0;
        foreach (var part in this._objectsInOrder)
        {
            part.SetGlobalRenderOrder(buffer * n);
            n++;
        }

        PostProcessAssigendPlantWorkers();

        this._sorting = false;
    }

    /// <summary>
    /// For visible employees using spatial bounds with a PlantInstanceId above zero, takes the
    /// first non-ground entity on the employee's cell and, if it is among the sorted parts, places
    /// the employee next to it. If that visual has one render order, e.g. 200, the employee gets
    /// 199 when both share the same anchor cell and 201 otherwise; if it spans several, the
    /// employee goes just after its lowest.
    /// </summary>
    private void PostProcessAssigendPlantWorkers()
    {
        foreach (var part in this._objectsInOrder)
        {
            if (part is VisualGameEntityBinding)
            {
                var visual = part as VisualGameEntityBinding;

                if (!visual.UseSpatialForBounds)
                {
                    continue;
                }

                var entity = visual.Entity;
                var employeeData = entity.GetModule<GalsaNia.Quatatia.Modules.Employees.EmployeeDataProvider>();
                if (employeeData != null)
                {
                    if (employeeData.Data.PlantInstanceId.HasValue && employeeData.Data.PlantInstanceId.Value > 0)
                    {
                        var otherEntity = entity.EntityManager.GetNonGroundEntitiesAt(entity.Spatial.Cell, true).FirstOrDefault();

                        if (otherEntity != null)
                        {
                            // Linear search of the sorted parts, so an off-screen entity is not
                            // found and the employee keeps its order.
                            var other = _objectsInOrder.Where(each => each is VisualGameEntityBinding && (each as VisualGameEntityBinding).Entity == otherEntity).FirstOrDefault() as VisualGameEntityBinding;

                            if (other != null)
                            {
                                if (other.LowestSortValue == other.HighestSortValue)
                                {
                                    if (entity.Spatial.Cell == otherEntity.Spatial.Cell)
                                    {
                                        part.SetGlobalRenderOrder(other.LowestSortValue - 1);
                                    }
                                    else
                                    {
                                        part.SetGlobalRenderOrder(other.LowestSortValue + 1);
                                    }
                                }
                                else
                                {
                                    part.SetGlobalRenderOrder(other.LowestSortValue + 1);
                                }

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds _objectsInScreen and sets each binding's OnScreen and SortingEnabled flags; cell Y
    /// maps to negative world z on the x-z plane. Bindings without a spatial module are skipped and
    /// keep their flags.
    /// </summary>
    private void CullElements()
    {
        this._objectsInScreen.Clear();

        Camera mainCamera = Camera.main;

        foreach (var visualObject in this._objectsByEntity.Values)
        {
            bool isOnScreen = false;

            ISpatialModule spatial = visualObject.Entity.Spatial;

            if (spatial == null)
            {
                continue;
            }

            if (spatial.OccupiedCells.Count > 0)
            {
                var worldBounds = spatial.OccupiedCells.Bounds;

                // Three corners of the occupied bounds are projected: width is the screen x
                // distance along one edge, height the screen y distance to the diagonal corner,
                // and the rectangle is shifted by half its size with y flipped from bottom-up
                // screen coordinates before the test.
                Vector3 topLeftWorld =
                    mainCamera.WorldToScreenPoint(
                        new Vector3(worldBounds.X, 0,
                            -worldBounds.Y));
                Vector3 botRightWorld =
                    mainCamera.WorldToScreenPoint(
                        new Vector3(worldBounds.X2, 0,
                            -worldBounds.Y));
                Vector3 botLeftWorld =
                    mainCamera.WorldToScreenPoint(
                        new Vector3(worldBounds.X2, 0,
                            -worldBounds.Y2));

                var widthWorld = (int)(botRightWorld.x - topLeftWorld.x);
                var heightWorld = (int)(topLeftWorld.y - botLeftWorld.y);

                // on screen bounds
                _elementScreenBounds.X = (int)topLeftWorld.x - widthWorld / 2;
                _elementScreenBounds.Y = mainCamera.pixelHeight - (int)botRightWorld.y - heightWorld / 2;
                _elementScreenBounds.Width = widthWorld;
                _elementScreenBounds.Height = heightWorld;

                if (_elementScreenBounds.Intersects(_screenBounds))
                {
                    isOnScreen = true;
                }
            }
            else
            {
                // A single-cell entity is tested by its cell point; the padded rectangle spans
                // -100 to height plus 100 vertically, so the unflipped screen y covers the same
                // range.
                Vector3 posScreen = mainCamera.WorldToScreenPoint(new Vector3(spatial.Cell.X, 0, -spatial.Cell.Y));
                if (_screenBounds.Contains((int)posScreen.x, (int)posScreen.y))
                {
                    isOnScreen = true;
                }
            }
            
            // Only on-screen bindings add parts to the sort; other parts keep the render order
            // they last had.
            if (isOnScreen)
            {
                visualObject.OnScreen = true;
                visualObject.SortingEnabled = true;
                foreach (var part in visualObject.Parts)
                {
                    this._objectsInScreen.Add(part);
                }
            }
            else if(!visualObject.MayCull)
            {
                // With MayCull false an off-screen visual stays shown but is left out of sorting.
                visualObject.OnScreen = true;
                visualObject.SortingEnabled = false;
            }
            else
            {
                visualObject.OnScreen = false;
                visualObject.SortingEnabled = false;
            }
        }
    }

    /// <summary>
    /// Sorts a copy of the visible parts by swapping: for position n each later part is compared
    /// with the current candidate, and when the candidate must come later they swap and the new
    /// part becomes the candidate. Position n is fixed after a pass with no swap, or once swaps at
    /// this position exceed the parts remaining.
    /// </summary>
    private IEnumerator SortObjects()
    {
        this._objectsInOrder = this._objectsInScreen.ToArray();
        var iterations = 0;
        var swaps = 0;
        var max = this._objectsInScreen.Count - 1;

        // Integer budget of about a quarter of max squared: 101 parts give max 100 and 100*50*2/4
        // = 2500 compares per frame. Two parts give 0, so it yields after every compare; an empty
        // list skips the loop.
        var comparesPerFrame = Mathf.CeilToInt((max * (max / 2) * 2) / 4);
        var compares = 0;

        for (var n = 0; n <= max;)
        {
            var swapped = false;

            var partA = this._objectsInOrder[n];

            for (var m = n + 1; m <= max; m++)
            {
                iterations++;
                var partB = this._objectsInOrder[m];

                compares++;
                if (compares >= comparesPerFrame)
                {
                    // While yielding, LateUpdate only records new requests in
                    // _orderDirtyAfterSort.
                    yield return new WaitForEndOfFrame();

                    compares = 0;
                }

                //good case
                if (partA.SortValue >= 0 && partB.SortValue >= 0 && partA.SortValue < partB.SortValue)
                {
                    // Pairs whose previous SortValues are both non-negative and already in this
                    // order skip the comparison.
                    continue;
                }

                var compare = this.CompareVisualParts(partA, partB);
                if (compare != 1)
                {
                    continue;
                }

                this._objectsInOrder.Swap(n, m);
                swapped = true;
                swaps++;

                partA = partB;
            }

            // When n does not advance the pass repeats for the same n; advancing resets the swap
            // count.
            if (!swapped || swaps > (max - n))
            {
                // The final index is kept as SortValue so the next sort can skip pairs already in
                // order.
                partA.SortValue = n;
                n++;
                swaps = 0;
            }
        }
    }

    /// <summary>
    /// Returns a new edge instance for level 3 (large), 2 (medium) or 1 (small); any other level
    /// throws ArgumentException. dx 0 picks NW for dy 1 and SE otherwise; dx 1 picks SW and any
    /// other dx NE, e.g. (-1, 0, 2) gives MediumEdgeNE.
    /// </summary>
    public GameObject GetEdge(int dx, int dy, int level)
    {
        if (level == 3)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(LargeEdgeNW) : Instantiate(LargeEdgeSE);
            }
            else
            {
                return dx == 1 ? Instantiate(LargeEdgeSW) : Instantiate(LargeEdgeNE);
            }
        }
        else if (level == 2)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(MediumEdgeNW) : Instantiate(MediumEdgeSE);
            }
            else
            {
                return dx == 1 ? Instantiate(MediumEdgeSW) : Instantiate(MediumEdgeNE);
            }
        }
        else if (level == 1)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(SmallEdgeNW) : Instantiate(SmallEdgeSE);
            }
            else
            {
                return dx == 1 ? Instantiate(SmallEdgeSW) : Instantiate(SmallEdgeNE);
            }
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Same level rule; dx 0 gives W for dy 1 and E otherwise, dx 1 gives S and any other dx N,
    /// e.g. (0, -1, 1) gives SmallOuterCornerE.
    /// </summary>
    public GameObject GetOuterCorner(int dx, int dy, int level)
    {
        if (level == 3)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(LargeOuterCornerW) : Instantiate(LargeOuterCornerE);
            }
            else
            {
                return dx == 1 ? Instantiate(LargeOuterCornerS) : Instantiate(LargeOuterCornerN);
            }
        }
        else if (level == 2)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(MediumOuterCornerW) : Instantiate(MediumOuterCornerE);
            }
            else
            {
                return dx == 1 ? Instantiate(MediumOuterCornerS) : Instantiate(MediumOuterCornerN);
            }
        }
        else if (level == 1)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(SmallOuterCornerW) : Instantiate(SmallOuterCornerE);
            }
            else
            {
                return dx == 1 ? Instantiate(SmallOuterCornerS) : Instantiate(SmallOuterCornerN);
            }
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Same level rule; dx 0 gives N for dy 1 and S otherwise, dx 1 gives W and any other dx E,
    /// e.g. (1, 0, 3) gives LargeInnerCornerW.
    /// </summary>
    public GameObject GetInnerCorner(int dx, int dy, int level)
    {
        if (level == 3)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(LargeInnerCornerN) : Instantiate(LargeInnerCornerS);
            }
            else
            {
                return dx == 1 ? Instantiate(LargeInnerCornerW) : Instantiate(LargeInnerCornerE);
            }
        }
        else if (level == 2)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(MediumInnerCornerN) : Instantiate(MediumInnerCornerS);
            }
            else
            {
                return dx == 1 ? Instantiate(MediumInnerCornerW) : Instantiate(MediumInnerCornerE);
            }
        }
        else if (level == 1)
        {
            if (dx == 0)
            {
                return dy == 1 ? Instantiate(SmallInnerCornerN) : Instantiate(SmallInnerCornerS);
            }
            else
            {
                return dx == 1 ? Instantiate(SmallInnerCornerW) : Instantiate(SmallInnerCornerE);
            }
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Each call creates a new instance owned by the caller.
    /// </summary>
    public GameObject GetBreedingSign()
    {
        return Instantiate(BreedignSignPrefab);
    }
}
