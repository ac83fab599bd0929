/*
 * Builds one factory per kind of park entity and registers each in four lookup tables, so callers
 * can create entities, load templates and set definitions without knowing which concrete factory
 * serves them. The visitor, NPC, worker, customer and merchant factories come in through the
 * constructor. The rest are built in CreateFactories, which the constructor calls last.
 * HandlePrototypes fills each factory's template store from a server response, and ClearProtoypes
 * empties those stores again. Entities made from a card are added to the owned instance's entity
 * manager, while entities made from park data are only returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.NPCs;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Customers;
using GalsaNia.Assets.Park.Debris;
using GalsaNia.Assets.Quatatia.Park.Debris;
using GalsaNia.Core.Utils;
using Galsania.Quatatia.Modules.Merchant;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Games.FarmMobile
{
	public class FarmMobileFactoryManager : IInitializableFactoryManager, IFactoryManager
	{
		/// <summary>
		/// Read by CreateNewEntityFromCard, GetGameObjectDefinition and GetFactoryByCard. Debris,
		/// visitor, worker, customer and merchant have no card entry.
		/// </summary>
		private readonly Dictionary<CardType, IQuataTiaEntityFactory> _factoriesByCardType = new Dictionary<CardType, IQuataTiaEntityFactory>();
		
		private readonly Dictionary<GameEntityType, IQuataTiaEntityFactory> _factoriesByGameEntityType = new Dictionary<GameEntityType, IQuataTiaEntityFactory>();
		
		/// <summary>
		/// Holds definition repositories rather than entity factories. It is the only table holding
		/// the visitor, customer, worker and merchant factories.
		/// </summary>
		private readonly Dictionary<string, IGameObjectDefinitionRepository> _factoriesByGameObjectDefinitionType = new Dictionary<string, IGameObjectDefinitionRepository>();
		
		/// <summary>
		/// Keys are matched against the exact runtime type from GetType, so a subclass of a
		/// registered value-object type does not resolve. GetFactory&lt;T&gt; also searches this
		/// table's values.
		/// </summary>
		private readonly Dictionary<Type,IQuataTiaEntityFactory> _factoriesByDataType = new Dictionary<Type, IQuataTiaEntityFactory>();
		
		/// <summary>
		/// These are assigned in CreateFactories, which the constructor runs last, so they are set
		/// once construction returns.
		/// </summary>
		private AnimalFactory _animalFactory;
		private DecorationFactory _decoFactory;
		private EnclosureFactory _enclosureFactory;
		private EnclosureObjectFactory _enclosureObjectFactory;
		private BuildingFactory _buildingsFactory;
		private PlantFactory _plantFactory;
		private DebrisFactory _debrisFactory;
		private readonly VisitorFactory _visitorFactory;
		private readonly NPCFactory _specialNPCFactory;
		private readonly WorkerFactory _workerFactory;
		private MerchantFactory _merchantFactory;
		private LandmarkFactory _landmarkFactory;
		
		private readonly IMessageBus _messageBus;
		private readonly IInstanceManager _instanceManager;
		private readonly ExecutionBatchManager _executionBatchManager;
		private readonly IJobProviderRegistry _jobProviderRegistry;
		private ISoundManager _soundManager;
		private CustomerFactory _customerFactory;

		
		/// <summary>
		/// The fields must be stored before CreateFactories runs, because it passes them to the new
		/// factories and registers the injected ones in the tables.
		/// </summary>
		public FarmMobileFactoryManager(VisitorFactory visitorFactory, NPCFactory specialNPCFactory, WorkerFactory workerFactory, CustomerFactory customerFactory, MerchantFactory merchantFactory, IMessageBus messageBus, IInstanceManager instanceManager, ExecutionBatchManager executionBatchManager, IJobProviderRegistry jobProviderRegistry, ISoundManager soundManager)
		{
			_visitorFactory = visitorFactory;
			_specialNPCFactory = specialNPCFactory;
			_workerFactory = workerFactory;
			_customerFactory = customerFactory;
			_merchantFactory = merchantFactory;
			_messageBus = messageBus;
			_instanceManager = instanceManager;
			_executionBatchManager = executionBatchManager;
			_jobProviderRegistry = jobProviderRegistry;
			_soundManager = soundManager;
			CreateFactories();
		}

		private void CreateFactories()
		{
			// Each factory receives the shared bus, batch manager and sound manager. Debris and
			// landmark factories get neither the instance manager nor the job registry.
			_animalFactory = new AnimalFactory(_messageBus, _executionBatchManager, _soundManager, _instanceManager, _jobProviderRegistry);
			_decoFactory = new DecorationFactory(_instanceManager, _messageBus, _jobProviderRegistry, _executionBatchManager, _soundManager);
			_enclosureFactory = new EnclosureFactory(_instanceManager, _messageBus, _jobProviderRegistry, _executionBatchManager, _soundManager);
			_buildingsFactory = new BuildingFactory(_messageBus, _jobProviderRegistry, _executionBatchManager, _soundManager, _instanceManager);
			_enclosureObjectFactory = new EnclosureObjectFactory(_instanceManager, _messageBus, _executionBatchManager, _soundManager);
			_plantFactory = new PlantFactory(_messageBus, _executionBatchManager, _soundManager, _instanceManager, _jobProviderRegistry);
			_debrisFactory = new DebrisFactory(_messageBus, _executionBatchManager, _soundManager);
			_landmarkFactory = new LandmarkFactory(_messageBus, _executionBatchManager, _soundManager);
			
			// The same factory instance sits in several tables, so templates loaded through one
			// field are seen by every lookup.
			_factoriesByCardType[CardType.Animal] 				= _animalFactory;
			_factoriesByCardType[CardType.Decoration] 			= _decoFactory;
			_factoriesByCardType[CardType.Enclosure] 			= _enclosureFactory;
            _factoriesByCardType[CardType.Enclosure_Object] 	= _enclosureObjectFactory;
            _factoriesByCardType[CardType.Building] 			= _buildingsFactory;
            _factoriesByCardType[CardType.Plant] 				= _plantFactory;
            _factoriesByCardType[CardType.Npc] 					= _specialNPCFactory;
			_factoriesByCardType[CardType.Landmark] 			= _landmarkFactory;
			
			_factoriesByGameEntityType[GameEntityTypeZoo.ANIMALS] 				=	_animalFactory;
			_factoriesByGameEntityType[GameEntityTypeZoo.DECORATIONS] 			= 	_decoFactory;
			_factoriesByGameEntityType[GameEntityTypeZoo.ENCLOSURES] 			= 	_enclosureFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.BUILDINGS] 			= 	_buildingsFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.ENCLOSURE_OBJECTS] 	= 	_enclosureObjectFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.PLANTS] 				= 	_plantFactory;
            _factoriesByGameEntityType[GameEntityTypeZoo.DEBRIS] 				= 	_debrisFactory;
			_factoriesByGameEntityType[GameEntityTypeZoo.LANDMARK]				= 	_landmarkFactory;

			// Keys are matched with the default case-sensitive string comparer, so a type string
			// such as "Animal" misses. SetGameObjectDefinition then logs it as a missing factory.
			_factoriesByGameObjectDefinitionType["decoration"] 			= 	_decoFactory;
            _factoriesByGameObjectDefinitionType["animal"] 			 	= 	_animalFactory;
			_factoriesByGameObjectDefinitionType["enclosure"] 			= 	_enclosureFactory;
			_factoriesByGameObjectDefinitionType["building"] 			= 	_buildingsFactory;
            _factoriesByGameObjectDefinitionType["visitor"] 			= 	_visitorFactory;
            _factoriesByGameObjectDefinitionType["customer"] 			= 	_customerFactory;
            _factoriesByGameObjectDefinitionType["worker"] 				= 	_workerFactory;
            _factoriesByGameObjectDefinitionType["enclosureobject"] 	= 	_enclosureObjectFactory;
            _factoriesByGameObjectDefinitionType["plant"] 				= 	_plantFactory;
            _factoriesByGameObjectDefinitionType["debris"] 				= 	_debrisFactory;
			_factoriesByGameObjectDefinitionType["merchant"] 			= 	_merchantFactory;
			_factoriesByGameObjectDefinitionType["npc"] 				= 	_specialNPCFactory;
            _factoriesByGameObjectDefinitionType["landmark"] 			= 	_landmarkFactory;
            			
			_factoriesByDataType[typeof(VOAnimal)]              = _animalFactory;
			_factoriesByDataType[typeof(VOBuilding)]            = _buildingsFactory;
			_factoriesByDataType[typeof(VODecoration)]          = _decoFactory;
			_factoriesByDataType[typeof(VOEnclosure)] 			= _enclosureFactory;
			_factoriesByDataType[typeof(VOEnclosureObject)]     = _enclosureObjectFactory;
			_factoriesByDataType[typeof(VOPlant)]             	= _plantFactory;
			_factoriesByDataType[typeof(VODebris)]              = _debrisFactory;
			_factoriesByDataType[typeof(VONPC)]					= _specialNPCFactory;
			_factoriesByDataType[typeof(VOLandmark)]			= _landmarkFactory;
		}
        
		/// <summary>
		/// Returns null when the card's type has no factory or when the factory yields nothing.
		/// Only a non-null entity is added to the owned instance's entity manager. For example, an
		/// Npc card is routed to the injected NPC factory.
		/// </summary>
		public GameEntity CreateNewEntityFromCard(ICard card)
		{
			int objectId = card.Id;
			CardType cardType = card.type;
			IQuataTiaEntityFactory factory = GetFactoryByCardType(cardType);

			if (factory == null) {
                return null;
            }

			GameEntity gameEntity = factory.CreateNewEntityFromCard(objectId);
            if (gameEntity != null) {
                _instanceManager.Own.EntityManager.AddEntity(gameEntity);
            }

			return gameEntity;
		}
		
		/// <summary>
		/// Returns null instead of throwing for a type with no registered factory.
		/// </summary>
		private IQuataTiaEntityFactory GetFactoryByCardType(CardType type)
		{
			if (!_factoriesByCardType.ContainsKey(type)){
                return null;
            }
			return _factoriesByCardType[type];
		}

        /// <summary>
        /// There is no fallback: an unregistered value-object type throws KeyNotFoundException, and
        /// null data throws NullReferenceException. The entity is not added to any entity manager
        /// here; SpawnObjects in the park manager adds the results in batches.
        /// </summary>
        public GameEntity CreateEntity(VOParkObject data)
        {
			return _factoriesByDataType[data.GetType()].CreateEntity(data);
        }
                
		/// <summary>
		/// Upgrades are routed to the building factory separately from its templates. Attachments
		/// are filtered so only those whose attachment_type is exactly "enclosure" reach the
		/// enclosure factory. A null attachments list makes Where throw ArgumentNullException.
		/// </summary>
		public void HandlePrototypes(GetGamePrototypesResponse response)
		{
			_decoFactory.Templates.SetTemplates(response.decorations);
			_animalFactory.Templates.SetTemplates(response.animals);
			_enclosureFactory.Templates.SetTemplates(response.enclosures);
			_buildingsFactory.Templates.SetTemplates(response.buildings);
            _buildingsFactory.SetUpgradeTemplates(response.upgrades);
            _enclosureObjectFactory.Templates.SetTemplates(response.enclosureObjects);
			_specialNPCFactory.Templates.SetTemplates(response.npcs);
			_plantFactory.Templates.SetTemplates(response.plants);
			_enclosureFactory.SetAttachments(response.attachments.Where(each => each.attachment_type == "enclosure"));			
			_debrisFactory.Templates.SetTemplates(response.debris);
			_landmarkFactory.Templates.SetTemplates(response.landmarks);
		}
		
		/// <summary>
		/// Empties the template stores of the listed factories and the enclosure attachments that
		/// HandlePrototypes filled.
		/// </summary>
		public void ClearProtoypes()
		{			
			_debrisFactory.Templates.ClearTemplates();
			_decoFactory.Templates.ClearTemplates();			
			_animalFactory.Templates.ClearTemplates();
			_enclosureFactory.Templates.ClearTemplates();
			_buildingsFactory.Templates.ClearTemplates();
            _enclosureObjectFactory.Templates.ClearTemplates();            
			_plantFactory.Templates.ClearTemplates();
			_enclosureFactory.ClearAttachments();
			_landmarkFactory.Templates.ClearTemplates();
		 }

		/// <summary>
		/// An unknown type is logged at ERROR and swallowed rather than thrown. A
		/// KeyNotFoundException raised inside the factory's own call lands in the same catch and is
		/// logged with the same message.
		/// </summary>
		public void SetGameObjectDefinition(string type, string id, GameObjectDefinition def)
		{
			try
			{
				_factoriesByGameObjectDefinitionType[type].SetGameObjectDefinition(id, def);			
			}
			catch(KeyNotFoundException)
			{
				Logger.Log("Missing factory: " + type, LogLevel.ERROR);
			}
		}
		
		/// <summary>
		/// Unlike SetGameObjectDefinition, an unregistered card type here throws
		/// KeyNotFoundException.
		/// </summary>
		public GameObjectDefinition GetGameObjectDefinition(string id, CardType type)
		{
			return _factoriesByCardType[type].GetGameObjectDefinition(id);
		}
		
		/// <summary>
		/// Returns the first value of the data-type table assignable to T, or default(T) if none
		/// matches. Dictionary value order is unspecified, so for a broad T such as
		/// IQuataTiaEntityFactory the factory returned is not fixed.
		/// </summary>
		public T GetFactory<T>()
		{
			return _factoriesByDataType.Values.OfType<T>().FirstOrDefault();
		}
		
		/// <summary>
		/// Shares GetFactoryByCardType's rule: an unregistered card type gives null.
		/// </summary>
		public IQuataTiaEntityFactory GetFactoryByCard(ICard card)
		{
			return GetFactoryByCardType(card.type);
		}

    }    
}
