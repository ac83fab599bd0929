/*
 * Builds enclosure-object entities on top of the generic factory pipeline and finds the object
 * template that belongs to a given enclosure. AddModules runs after the base modules and always
 * adds a data provider and a wobble effect. Path blocking, placement and type-specific modules are
 * added only in the own case. GetTemplateByEnclosure cuts the animal part out of the enclosure's
 * game object type and looks up a template by a composed type name.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class EnclosureObjectFactory : GenericFactory<VOEnclosureObjectTemplate, VOEnclosureObject>
    {
        private IInstanceManager _instanceManager;

        public EnclosureObjectFactory(IInstanceManager instanceManager, IMessageBus messageBus, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
            : base(messageBus, "enclosureObjects", executionBatchManager, soundManager)
        {
            _instanceManager = instanceManager;
        }

        /// <summary>
        /// Object kinds that receive a ChargeModule and a PinModule in AddModules.
        /// </summary>
        private static EnclosureObjectType[] interactiveTypes = new EnclosureObjectType[] {
            EnclosureObjectType.FEEDING,
            EnclosureObjectType.DRINKING
        };

        protected override void AddModules(GameEntity entity, VOEnclosureObjectTemplate template, VOEnclosureObject data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            // True when exactly one of IsOwn and Switching is true. IsOwn without a switch gives
            // true, and IsOwn while switching gives false; a non-own instance gives the reverse.
            bool own = _instanceManager.Current.IsOwn ^ _instanceManager.Switching;

            entity.AddModule(new EnclosureObjectDataProvider(entity, template, data, _executionBatchManager));
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.ENCLOSUREOBJECT_WOBBLE_MAGNITUDE, 0.1f));

            if (own)
            {

                entity.AddModule(new PathBlockerModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.GetEnclosureGroup(data.EnclosureInstanceId)));
                entity.AddModule(new EnclosureObjectPlacementModule(entity));

                // add chargemodule if this is an interactive object:
                if (System.Array.IndexOf(interactiveTypes, (EnclosureObjectType)template.enclosure_object_type) > -1)
                {
                    // GetModule runs after the modules above are added, so a module added earlier
                    // in this method or by the base can serve as the IChargeable.
                    entity.AddModule(new ChargeModule(entity, entity.GetModule<IChargeable>()));
                    entity.AddModule(new PinModule(_messageBus));
                }
                else if ((EnclosureObjectType)template.enclosure_object_type == EnclosureObjectType.BARN)
                {
                    entity.AddModule(new GalsaNia.Quatatia.Modules.Breeding.EnclosureObjectBreedingModule());
                    entity.AddModule(new PinModule(_messageBus));
                }
            }
        }

        public VOEnclosureObjectTemplate GetTemplateByEnclosure(EnclosureDataProvider enclosure, EnclosureObjectType objectType)
        {
            string enclName = string.Empty;

            //find animal type by enclosure name:
            if (enclosure.GameObjectType.IndexOf('_') != enclosure.GameObjectType.LastIndexOf('_'))
            {
                // With two or more underscores, the text between the first and second is taken:
                // "enc_lion_big" gives "lion".
                enclName = enclosure.GameObjectType.Substring(enclosure.GameObjectType.IndexOf('_') + 1);
                enclName = enclName.Substring(0, enclName.IndexOf('_'));
            }
            else
            {
                // With one underscore, everything after it is taken ("enc_lion" gives "lion").
                // With none, IndexOf is -1 and the whole string is kept.
                enclName = enclosure.GameObjectType.Substring(enclosure.GameObjectType.IndexOf('_') + 1);
            }

            // For "lion" the looked-up type is "enclitem_lion_" followed by the object type's
            // TypeString; no match gives null.
            return Templates.GetTemplateByType("enclitem_" + enclName + "_" + objectType.TypeString);
        }
    }
}
