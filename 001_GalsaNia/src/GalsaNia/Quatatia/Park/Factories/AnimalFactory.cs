/*
 * Builds animal entities from an animal template and an animal data record. On top of the generic
 * modules, it attaches placement, data, pin, wobble, job-provider and path-blocking modules, and a
 * baby module for animals whose template has a parent. The same data provider object serves as an
 * entity module and also feeds the ranged job provider.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Park;
namespace GalsaNia.Quatatia.Park.Factories
{
    public class AnimalFactory : GenericFactory<VOAnimalsTemplate, VOAnimal>
    {
        private IInstanceManager _instanceManager;
        private IJobProviderRegistry _registry;

        public AnimalFactory(IMessageBus messageBus, ExecutionBatchManager exectionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager, IJobProviderRegistry registry)
            : base(messageBus, "animals", exectionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
            _registry = registry;
        }

        protected override void AddModules(GameEntity entity, VOAnimalsTemplate template, VOAnimal data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            var dataProvider = new AnimalDataProvider(entity, template, data, _executionBatchManager);
            entity.AddModule(new AnimalPlacementModule(entity));
            entity.AddModule(dataProvider);
            entity.AddModule(new PinModule(_messageBus));
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.ANIMAL_WOBBLE_MAGNITUDE, 0.1f));
            // The animal's gender selects the renderer state: "female" for FEMALE and "male" for
            // every other value.
            entity.Renderer.State = data.Gender == AnimalGender.FEMALE ? "female" : "male";
            entity.AddModule(new RangedJobProviderModule(_instanceManager, _registry, new CellSet(0, 0, 0, 0), 1, dataProvider));
            // The animal blocks paths in its enclosure's path group. An animal with no
            // enclosure_instance_id uses the group for id 0.
            entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.GetEnclosureGroup(data.enclosure_instance_id.HasValue ? data.enclosure_instance_id.Value : 0)));

            // Baby behaviour is added only when the template has a parent_id.
            if (template.parent_id.HasValue)
            {
                entity.AddModule(new BabyModule(data, entity, _messageBus, _executionBatchManager));
            }
        }
    }
}
