/*
 * Builds plant entities by attaching a template, data, pins, a PlantDataProvider and the modules
 * for worker assignment, growth, placement, paths and jobs. Most services are read from the
 * service locator when the constructor runs, so they must be registered before the factory is
 * created.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;

public class PlantFactory : GenericFactory<VOPlantTemplate, VOPlant> {
	private IInstanceManager _instanceManager;
	private IJobProviderRegistry _registry;
	private IStatistics _statistics;
	private IProductManager _productManager;
	private ICardManager _cardManager;
	private ParkPaymentService _paymentService;
	private IPaymentManager _paymentManager;
	private IEmployeeManager _employeeManager;
	private ITutorialManager _tutorial;

	public PlantFactory(IMessageBus messageBus,
		ExecutionBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager, IJobProviderRegistry registry)
		: base(messageBus, "plants", executionBatchManager, soundManager) {
		_instanceManager = instanceManager;
		this._registry = registry;
		var sl = ServiceLocator.Instance;
		_statistics = sl.GetService<IStatistics>();
		_productManager= sl.GetService<IProductManager>();
		_cardManager= sl.GetService<ICardManager>();
		_paymentService = sl.GetService<ParkPaymentService>();
		_paymentManager= sl.GetService<IPaymentManager>();
		_employeeManager = sl.GetService<IEmployeeManager>();
		_tutorial = sl.GetService<ITutorialManager>();
	}

	protected override void AddModules(GameEntity entity, VOPlantTemplate template, VOPlant data, GameObjectDefinition gameObjectDefinition) {
		base.AddModules(entity, template, data, gameObjectDefinition);
		entity.AddModule(template);
		entity.AddModule(data);
		entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.DECORATION_WOBBLE_MAGNITUDE, 0.1f));
		entity.AddModule(new PlantPlacableModule(entity));

		// The pin module is created first and given to the provider, which shows and hides pins
		// through it.
		var pinModule = new PinModule(_messageBus);
		entity.AddModule(pinModule);
        var plantDataProvider = new PlantDataProvider(entity, template, data, _executionBatchManager, _messageBus, pinModule, _productManager, _cardManager, _paymentService, _paymentManager, _statistics, _tutorial);
		entity.AddModule(plantDataProvider);
        // Assignment and job modules get the provider itself as their working place and job
        // source, so these modules must follow its creation.
        entity.AddModule(new WorkingPlaceAssignmentModule(plantDataProvider, _instanceManager.Current.PathNetwork, _messageBus, _employeeManager));
		entity.AddModule(new PlantGrowthModule(entity));
		entity.AddModule(new GenericEntityPlacableModule(entity));
        // The unblocker uses the plant path group for this template id.
        entity.AddModule(new PathUnblockerModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.GetPlantGroup(template.id)));
        entity.AddModule(new JobProviderModule(_registry, gameObjectDefinition.occupation, plantDataProvider));
	}

}
