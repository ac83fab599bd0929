/*
 * Turns a complete-park server response into live entities. HandleCompletePark records whether the
 * park belongs to the current user and starts a coroutine. The coroutine applies upgrades, runs
 * the base handling, sets up paths and terrain, then spawns every park object in batches through
 * the factory manager. After that it initializes enclosure contents and publishes messages that
 * signal the park is ready. Static entities such as the merchant are rebuilt on every SpawnStatics
 * call, including after a resize, and helper methods build entrance wall and fence pieces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park.Messages;
using Galsania.Quatatia.Modules.Merchant;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Modules.Effects;
using UnityEngine;

namespace GalsaNia.Quatatia.Games.FarmMobile
{
	public class FarmMobileParkManager : BaseParkManager 
	{
        private IUpgradeManager _upgradeManager;
		/// <summary>
		/// Keeps the statics added last time so SpawnStatics can hand them to RemoveEntities before
		/// adding new ones. It starts empty, so the first call removes nothing.
		/// </summary>
		private IEnumerable<GameEntity> _statics = new List<GameEntity>();

		public FarmMobileParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService,
		                             IEntityManager entityManager, IUserManager userManager, IPathManager pathManager) :
            base(factory, messageBus, parkService, pathManager, entityManager, userManager)
		{
            // The upgrade manager is resolved once, at construction.
            _upgradeManager = ServiceLocator.Instance.GetService<IUpgradeManager>();
		}

	    /// <summary>
	    /// Static, so every park manager instance, friend parks included, shares it. Each
	    /// HandleCompletePark overwrites it by comparing the park's owner id with the current
	    /// user's id.
	    /// </summary>
	    public static bool InOwnPark { get; set; }

	    public override int PriorityNum {
            get { return 2; }
        }

        /// <summary>
        /// Returns as soon as the coroutine is started; the callback runs later from inside the
        /// coroutine.
        /// </summary>
        protected override void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback)
		{
			InOwnPark = response.park.user_id == ServiceLocator.Instance.GetService<IUserManager>().User.Id;
			Logger.Log("HandleCompleteParkCallback time:"+ UnityEngine.Time.realtimeSinceStartup,LogLevel.DEBUG);
            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(HandleCompleteParkCoroutine(response, callback));
		}

        private IEnumerator HandleCompleteParkCoroutine(GetCompleteParkOfUserResponse response, Action callback)
        {
            // User upgrades are applied only in the user's own park, and before the base handling
            // runs.
            if (InOwnPark)
            {
                _upgradeManager.SetUserUpgrades(response.Upgrades);
            }
            base.HandleCompletePark(response, callback);
            yield return null;
            // Path templates are set only if none are present yet.
            if (_pathManager.GetTemplates() == null)
            {
                _pathManager.SetTemplates(_attachmentTemplates);
            }
            // The inner enumerator is drained by hand so each frame it yields becomes a frame of
            // this coroutine.
            var sub = _pathManager.HandleCompletePark(response.path_legacy, response.terrain_legacy, response.park.cell_x, response.park.cell_y, response.park.cell_width, response.park.cell_height);
            while (sub.MoveNext()) yield return sub.Current;
            yield return null;
            IFactoryManager manager = ServiceLocator.Instance.GetService<IFactoryManager>();
            // Objects come grouped by package; each group is turned into an array and spawned in
            // turn.
            var parkObjects = response.GetAllObjectsPackageWise().Select(each => each.ToArray()).ToArray();
            foreach (var each in parkObjects)
            {
                foreach (var p in SpawnObjects(each, manager))
                {
	                yield return p;
                }
            }

            // Visits every container module on every entity, after all packages have been spawned.
            foreach(EnclosureContainerModule each in _entityManager.GetEntities().SelectMany(each => each.GetModules<EnclosureContainerModule>()))
            {
                each.InitializeContainedEntities();
            }

            _bus.Publish(new ParkMessage(this, response));

            if (callback != null)
            {
                callback();
            }

            // WaitForEndOfFrame resumes after the frame renders, so the completion and
            // hide-loading messages go out only after the callback's frame has been drawn.
            yield return new WaitForEndOfFrame();
            _bus.Publish(new CompleteParkHandledMessage(this));
	        _bus.Publish(new HideLoadingScreenMessage(this));
            yield return null;
        }

        /// <summary>
        /// Adds entities in batches of up to 50 and yields after each batch. A null result is not
        /// counted, so the next object reuses its slot. For example, 120 objects that all succeed
        /// are added as 50, 50 and then a final 20 via Take(count). Empty input adds an empty
        /// sequence and yields once.
        /// </summary>
        private IEnumerable SpawnObjects(IEnumerable<VOParkObject> parkObjects, IFactoryManager manager)
        {
            int count = 0;
            var toSpawn = new GameEntity[50];
            foreach (var each in parkObjects)
            {
                toSpawn[count] = manager.CreateEntity(each);
                if (toSpawn[count] != null)
                {
                    count++;
                }
                if (count == toSpawn.Length)
                {
                    count = 0;
                    _entityManager.AddEntities(toSpawn, "GameObject");
                    yield return null;
                }
            }
            _entityManager.AddEntities(toSpawn.Take(count), "GameObject");
            yield return null;
        }

        /// <summary>
        /// Re-creates the merchant at (2, -7) on each call and remembers it in _statics.
        /// </summary>
        protected override void SpawnStatics()
		{
			base.SpawnStatics();
			
			_entityManager.RemoveEntities(_statics);
            var expansions = ParkData.Expansions;
			var statics = new List<GameEntity>
			{
				CreateMerchant(2, -7),
			};
			
			_statics = statics;
			_entityManager.AddEntities(statics, "GameObject");
		}

        /// <summary>
        /// Values of expansions above 6 use the same pattern as 6. One-cell wall pieces on row 93
        /// run outward from x=70 and from x=79, cycling the pattern. Two-cell fences on row 95
        /// follow every second cell. For example, with left 60 and width 40, walls cover 70 down to
        /// 60 (11) and 79 up to 99 (21). Fences cover 69 down to 41 (15) and 79 up to 119 (21).
        /// </summary>
        IEnumerable<GameEntity> GetWall(){
            
				var list = new List<GameEntity>();
				var expansions = ParkData.Expansions;
				int bottom = 74;
				int left = ParkData.cell_x;
				int width = ParkData.cell_width;
                int y = 96-3;
        		int count = 0;
				int random = bottom - 4;
                string[] wallParts;
                switch(expansions) {
                    case 0:    
                        wallParts = new string[]{"wall02b","wall01b"};
                        break;
                    case 1:
                        wallParts = new string[]{"wall01b","wall02b","wall02b","wall01b"};
                        break;
                    case 2:
                        wallParts = new string[]{"wall03","wall01a","wall04","wall01a"};
                        break;
                    case 3:
                        wallParts = new string[]{"wall01b","wall04","wall02b","wall04","wall01b","wall02b"};
                        break;
                    case 4:
                        wallParts = new string[]{"wall01b","wall04","wall03","wall01b","wall03","wall04"};
                        break;
                    case 5:
                        wallParts = new string[]{"wall01b","wall02b","wall04","wall03","wall04","wall02b"};
                        break;
                    case 6:
                        wallParts = new string[]{"wall03","wall04","wall01a","wall04","wall03","wall04"};
                        break;
                    default:
                        wallParts = new string[]{"wall03","wall04","wall01a","wall04","wall03","wall04"};
                        break;
                }
                while(random >= left){
                    // count modulo the pattern length cycles through the pattern; count is reset
                    // before the right run, so that run starts at the first part again.
                    list.Add(CreateWallPart(random, y, wallParts[count%wallParts.Length]));
                    random--;
                    count++;
                }
	            count = 0;
                random = bottom + 5;
                while(random <  left + width){
                    list.Add(CreateWallPart(random, y, wallParts[count%wallParts.Length]));
                    random++;
                    count++;
                }
                y = 96-1;
                random = bottom - 5;
		        for(; random >= left - 20; random-=2)
		        {
		            list.Add(CreateFencePart(random, y));
		        }
		        random = bottom + 5;
                for(; random < left + width + 20; random+=2)
                {
		            list.Add(CreateFencePart(random, y));
                }
                return list;
            }
        
		
		
		/// <summary>
		/// Statics are respawned after the base resize so they are rebuilt against the new park
		/// data.
		/// </summary>
		public override void ResizePark(VOPark newData)
		{
            base.ResizePark(newData);
			SpawnStatics();
		}

		/// <summary>
		/// The merchant occupies a 14×6 cell footprint anchored at (x, y) and gets wobble and
		/// merchant-building modules.
		/// </summary>
		private GameEntity CreateMerchant(int x, int y)
		{
            GameEntity merchant= CreateDeco("merchantplace", x, y);
            // merchant plate won't work without the property below
            GameObjectDefinition def = new GameObjectDefinition() ;
            def.Components = new List<GameObjectComponentRef>();
            def.Components.Add(new GameObjectComponentRef(){id="merchantplace",compref="merchantplace",resourcePack="galsania.resources.images.park.building.merchantplace",skin="merchantplace",type="object"});
            merchant.AddModule(def);
            merchant.AddModule(new GameEntityWobbleModule (EntityEffectValues.BUILDING_WOBBLE_MAGNITUDE, 0.1f));

            merchant.AddModule(new MerchantBuildingModule(_bus));
			merchant.Spatial.Reset(x, y, new CellSet(0, 0, 14, 6));
            
            return merchant;
		}

		/// <summary>
		/// Each wall piece is one cell, and its skin is the part name chosen by GetWall.
		/// </summary>
		private GameEntity CreateWallPart(int x, int y, string wallPart)
		{
		    GameEntity wall = CreateDeco(wallPart,x,y);
            GameObjectDefinition def = new GameObjectDefinition() ;
            def.Components = new List<GameObjectComponentRef>();
            def.Components.Add(new GameObjectComponentRef(){id="entrance_wall",compref="wall",resourcePack="galsania.resources.images.park.statics.entrance",skin=wallPart,type="object"});
		    wall.AddModule(def);
			wall.Spatial.Reset(x, y, new CellSet(0, 0, 1, 1));
            
            return wall; 
		}
		

         /// <summary>
         /// Random.value picks a skin: below 0.3 gives a, below 0.6 gives b, otherwise c, roughly a
         /// 30/30/40 split. The 2×1 footprint matches GetWall's fence step of 2.
         /// </summary>
         private GameEntity CreateFencePart(int x, int y)
        {
            string wallPart;
            float val = UnityEngine.Random.value;
	        if(val < 0.3f) {

	            wallPart = "roadwall01a";
            }
            else if (val < 0.6f) 
            {
	            wallPart = "roadwall01b";
	        }
            else 
            {
	            wallPart = "roadwall01c";
	        }
		    GameEntity fence = CreateDeco(wallPart,x,y);
            GameObjectDefinition def = new GameObjectDefinition() ;
            def.Components = new List<GameObjectComponentRef>();
            def.Components.Add(new GameObjectComponentRef(){id="entrance_fence",compref="fence",resourcePack="galsania.resources.images.park.statics.entrance",skin=wallPart,type="object"});
            fence.AddModule(def);
			fence.Spatial.Reset(x, y, new CellSet(0, 0,2, 1));
            
            return fence;
        }

        /// <summary>
        /// After the base overrides, the upgrade templates from the prototypes response are passed
        /// to the upgrade manager as an array.
        /// </summary>
        protected override void OverrideTemplates(GetGamePrototypesResponse prototypesResponse)
        {
            base.OverrideTemplates(prototypesResponse);
            _upgradeManager.SetUpgradeTemplates(prototypesResponse.upgrades.ToArray());
        }
    }
}
