/*
 * Builds decoration entities. After the generic modules and a wobble effect, it branches on the
 * template's decoration type: plants get pins and, under the park/switching condition, a gardener
 * job provider; wonders get a pin module shared with a WonderModule; wishing wells get their own
 * module. The decoration's data provider is created before these modules and added to the entity
 * last.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Wonder;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class DecorationFactory : GenericFactory<VODecorationTemplate, VODecoration>
    {
        private IJobProviderRegistry _registry;
        private IInstanceManager _instanceManager;
        private ITutorialManager _tutorial;

        /// <summary>
        /// The tutorial manager is taken from the service locator at construction, so it must be
        /// registered before this factory is created. It is passed to every decoration's data
        /// provider.
        /// </summary>
        public DecorationFactory(IInstanceManager instanceManager, IMessageBus messageBus, IJobProviderRegistry registry, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
            : base(messageBus, "deco", executionBatchManager, soundManager)
        {
            _registry = registry;
            _instanceManager = instanceManager;
            _tutorial = ServiceLocator.Instance.GetService<ITutorialManager>();
        }

        protected override void AddModules(GameEntity entity, VODecorationTemplate template, VODecoration data, GameObjectDefinition gameObjectDefinition)
        {
            // A null data record is only logged, and building the entity continues.
            if (data == null)
            {
                Logger.Log("[Deco] data cannot be null",LogLevel.ERROR);
            }

            base.AddModules(entity, template, data, gameObjectDefinition);
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.DECORATION_WOBBLE_MAGNITUDE, 0.1f));
            var dataProvider = new DecorationDataProvider(entity, template, data, _executionBatchManager, _tutorial);

            // Same condition as in BuildingFactory: true when either the current park is the
            // player's own or a switch is in progress, but not both.
            if (_instanceManager.Current.IsOwn ^ _instanceManager.Switching)
            {
                entity.AddModule(new GenericEntityPlacableModule(entity));
            }

            if (template.decoration_type == "plant")
            {
                entity.AddModule(new PinModule(_messageBus));

                if (_instanceManager.Current.IsOwn ^ _instanceManager.Switching)
                {
                    // The gardener radius is read from the "employee_radius_gardener" constant and
                    // truncated to int. The job range starts from the definition's influence
                    // cells.
                    var workSize = (int)Const.Get("employee_radius_gardener");
                    entity.AddModule(new RangedJobProviderModule(_instanceManager, _registry, gameObjectDefinition.influence, workSize, dataProvider));
                }
            }
            else if ((DecorationType)template.decoration_type == DecorationType.WONDER)
            {
                // The same pin module is both attached to the entity and handed to the
                // WonderModule, so the wonder drives the pin the entity actually shows.
                var pinModule = new PinModule(_messageBus);
                entity.AddModule(pinModule);
                entity.AddModule(new WonderModule(_messageBus, dataProvider, pinModule,_executionBatchManager));
            }
            else if ((DecorationType)template.decoration_type == DecorationType.WISHING_WELL)
            {
                entity.AddModule(new WishingWellModule(_messageBus, dataProvider));
            }

            // Added after the type-specific modules, even though the job provider, wonder and
            // wishing-well modules were all built with this provider.
            entity.AddModule(dataProvider);
        }
    }
}
