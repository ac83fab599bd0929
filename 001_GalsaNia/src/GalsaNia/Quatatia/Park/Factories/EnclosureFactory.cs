using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.Enclosures;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.Factories
{
    /// <summary>
    /// Factory for enclosure entities, which also keeps the attachment templates and links each
    /// enclosure template to its attachment template.
    /// </summary>
    public class EnclosureFactory : GenericFactory<VOEnclosureTemplate, VOEnclosure>
    {
        private IJobProviderRegistry _registry;

        private IInstanceManager _instanceManager;

        private List<VOAttachementTemplate> _attachmentTemplates;

        private IEmployeeManager _employeeManager;

        public EnclosureFactory(IInstanceManager instanceManager, IMessageBus messageBus,
            IJobProviderRegistry registry, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
            : base(messageBus, "enclosure", executionBatchManager, soundManager)
        {
            _registry = registry;
            _instanceManager = instanceManager;
            IServiceLocator serviceLocator = ServiceLocator.Instance;
            _employeeManager = serviceLocator.GetService<IEmployeeManager>();
        }

        protected override void AddModules(GameEntity entity, VOEnclosureTemplate template, VOEnclosure data, GameObjectDefinition gameObjectDefinition)
        {
            base.AddModules(entity, template, data, gameObjectDefinition);

            // XOR of the two flags: while switching instances the ownership reading is inverted,
            // so an own instance counts as foreign and a foreign one as own.
            bool own = _instanceManager.Current.IsOwn ^ _instanceManager.Switching;

            // provide data according to template:
            EnclosureDataProvider dataProvider = new EnclosureDataProvider(entity, template, data, _executionBatchManager, this);
            // Added before the working place, which is built on this same provider instance.
            entity.AddModule(dataProvider);

            // add glints container module
            EnclosureContainerModule containerModule = new EnclosureContainerModule(entity, _messageBus);
            entity.AddModule(containerModule);

            // shake on select
            entity.AddModule(new GameEntityWobbleModule(EntityEffectValues.ENCLOSURE_WOBBLE_MAGNITUDE, 0.1f));

            // add border
            BorderModule borderModule = new Core.Game.Entities.Modules.BorderModule();
            // Every enclosure gets a border, whether or not the instance is own.
            entity.AddModule(borderModule);

            // add placement module
            if (own)
            {
                // Only own enclosures can be placed or moved; foreign ones get no placement
                // module.
                entity.AddModule(new EnclosurePlacableModule(entity));
            }

            // enclosurecontainer for working hour, provide employees because of resolve of mixed dependencies
            EnclosureWorkingPlace workingPlace = new EnclosureWorkingPlace(dataProvider);
            entity.AddModule(workingPlace);
            // Uses the path network of the current instance, so entities created during a switch
            // bind to whichever instance is current at that moment.
            entity.AddModule(new WorkingPlaceAssignmentModule(workingPlace, _instanceManager.Current.PathNetwork, _messageBus, _employeeManager));

            // add unblock module, since path cache might persist on same graph while loading an Instance via Merge
            entity.AddModule(new EnclosurePathUnblockerModule(_instanceManager.Current.PathNetwork, PathNetwork.PathGroups.GetEnclosureGroup(data.id), _messageBus, containerModule));
        }

        /// <summary>
        /// returns a new gameentity containing a floor for this enclosure type
        /// use this to place new enclosures in the world. if you want the instance.use factory to create a new entity
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public GameEntity GetPreviewEntity(string name)
        {
            // Looks up by attachment ground type, for example name "lion" matches
            // "enc_lion_attachment". Returns null when nothing matches, and a template with no
            // attachment template assigned is skipped.
            VOEnclosureTemplate template = Templates.GetTemplates().FirstOrDefault(tpl =>
            tpl.AttachmentTemplate != null && tpl.AttachmentTemplate.ground_type == "enc_" + name + "_attachment");
            if (template == null)
            {
                return null;
            }
            // An attachment count of -1 marks this data as a preview rather than a placed
            // enclosure.
            VOEnclosure enclosure = new VOEnclosure() { attachement_count = -1 };
            GameEntity preview = CreateEntity(template, enclosure);
            // The preview always sits at 0,0 with a fixed 4 by 4 cell set, replacing the
            // occupation from the object definition.
            preview.Spatial.Reset(0, 0, new Core.Game.CellSet(0, 0, 4, 4));
            return preview;
        }

        /// <summary>
        /// Returns first encosure template of type
        /// </summary>
        /// <param name="type">type enum</param>
        /// <returns>first enclosure template of type</returns>
        public VOEnclosureTemplate GetFirstTemplateOfType(CardAnimalCategory type)
        {
            // Exact match on the integer enclosure_types value; null when no template has that
            // category.
            return Templates.GetTemplates().FirstOrDefault(templ => templ.enclosure_types == (int)type);
        }

        /// <summary>
        /// update or overwrite attachementTemplates
        /// does autoassign
        /// </summary>
        /// <param name="attachmentTemplates"></param>
        public void SetAttachments(IEnumerable<VOAttachementTemplate> attachmentTemplates)
        {
            // Once the list holds entries, new data is merged into the existing template objects,
            // so references held elsewhere see the new values.
            if (_attachmentTemplates != null && _attachmentTemplates.Count() > 0)
            {
                VOAttachementTemplate.UpdateOrExtendTemplates(_attachmentTemplates, attachmentTemplates);
            }
            else
            {
                _attachmentTemplates = attachmentTemplates.ToList();
            }


            foreach (VOEnclosureTemplate vte in Templates.GetTemplates())
            {
                // Runs after every update, so each enclosure template is relinked by matching
                // type_flags to enclosure_types. It gets null if no attachment matches, and the
                // first match if several do.
                vte.AttachmentTemplate = _attachmentTemplates.FirstOrDefault(t => t.type_flags == vte.enclosure_types);
            }
        }

        /// <summary>
        /// clear all of the attachmentTemplates
        /// </summary>
        public void ClearAttachments()
        {
            if (_attachmentTemplates != null)
            {
                _attachmentTemplates.Clear();
            }
        }

        /// <summary>
        /// Throws if SetAttachments was never called, because the list is still null. Returns null
        /// if no attachment has the card's id.
        /// </summary>
        public VOAttachementTemplate GetAttachmentTemplate(ICard card)
        {
            return _attachmentTemplates.FirstOrDefault(each => each.card_id == card.Id);
        }
    }
}
