/*
 * Builds building entities. Every building gets construction, pin, wobble, data and upgrade
 * modules. Placement, production and market modules are added only under the park/switching
 * condition in AddModules. Production buildings also get a working-place assignment module that
 * connects the production module to the current path network and the employee manager.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Market;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class BuildingFactory : GenericFactory<VOBuildingTemplate, VOBuilding>
    {
        private IJobProviderRegistry _registry;
        private IInstanceManager _instanceManager;
        private List<VOUpgradeTemplate> _upgradeTemplates;
        private IEmployeeManager _employeeManager;

        /// <summary>
        /// The employee manager is taken from the service locator at construction time, so it must
        /// be registered before this factory is created.
        /// </summary>
        public BuildingFactory(IMessageBus messageBus, IJobProviderRegistry registry, ExecutionBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager)
            : base(messageBus, "buildings", executionBatchManager, soundManager)
        {
            _registry = registry;
            _instanceManager = instanceManager;

            var serviceLocator = ServiceLocator.Instance;
            _employeeManager = serviceLocator.GetService<IEmployeeManager>();
        }

        /// <summary>
        /// A List argument is kept as the same object rather than copied, so TrimExcess also
        /// shrinks the caller's list. Any other sequence is copied into a new list.
        /// </summary>
        public void SetUpgradeTemplates(IEnumerable<VOUpgradeTemplate> upgradeTemplates)
        {
            _upgradeTemplates = upgradeTemplates as List<VOUpgradeTemplate> ?? upgradeTemplates.ToList();
            _upgradeTemplates.TrimExcess();
        }

        protected override void AddModules(GameEntity entity, VOBuildingTemplate template, VOBuilding data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            entity.AddModule(new ConstructionModule(data, entity, _messageBus, _executionBatchManager, _instanceManager));
            entity.AddModule(new PinModule(_messageBus));
            entity.AddModule(new GameEntityWobbleModule(Modules.Effects.EntityEffectValues.BUILDING_WOBBLE_MAGNITUDE, 0.1f));

            var dataProvider = new BuildingDataProvider(entity, template, data, _executionBatchManager);
            entity.AddModule(dataProvider);
            entity.AddModule(new BuildingUpgradeModule(_messageBus, entity, data));

            // True when exactly one of the two flags holds. For example, the player's own park
            // with no switch in progress gets the modules, and so does a foreign park while a
            // switch is underway. Own park while switching, or foreign park not switching, gets
            // none.
            if (_instanceManager.Current.IsOwn ^ _instanceManager.Switching)
            {
                entity.AddModule(new GenericEntityPlacableModule(entity));

                if (template.building_type == BuildingType.PRODUCTION)
                {
                    var productionModule = new ProductionEntityModule(_messageBus, entity);
                    entity.AddModule(productionModule);
                    // The assignment module receives the production module created just above, so
                    // the two must stay paired on the same entity.
                    entity.AddModule(new WorkingPlaceAssignmentModule(productionModule, _instanceManager.Current.PathNetwork, _messageBus, _employeeManager));
                }
                else if (template.building_type == BuildingType.MARKET)
                {
                    entity.AddModule(new MarketEntityModule(_messageBus, dataProvider));
                }
            }
        }
    }
}
