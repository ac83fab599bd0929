/*
 * Turns a template and a data record into a GameEntity with rendering, spatial placement, its game
 * object definition and extra modules. Templates live in a TemplateRepository and definitions in a
 * dictionary keyed by game_object_type; both are filled from outside before entities are made. The
 * card-id, template-id and data entry points resolve a template and throw KeyNotFoundException if
 * none exists. All of them then meet in CreateEntity(template, data), which returns null when the
 * definition is missing. Subclasses extend AddModules, calling the base first, and the untyped
 * members serve the two implemented interfaces.
 */
using Assets.Quatatia.Park.Factories;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class GenericFactory<TTemplate, TData> : IGameObjectDefinitionRepository, IQuataTiaEntityFactory where TTemplate : VOParkObjectTemplate where TData : VOParkObject, new()
    {
        protected IMessageBus _messageBus;

        private string _resourcePrefix;

        /// <summary>
        /// Keyed by template.game_object_type; CreateEntity and GetCardImageName read from it.
        /// </summary>
        private Dictionary<string, GameObjectDefinition> _gameObjectDefinitions;

        protected ExecutionBatchManager _executionBatchManager;

        /// <summary>
        /// Its template list stays null until SetTemplates runs, so every template lookup through
        /// this factory needs templates loaded first.
        /// </summary>
        private TemplateRepository<TTemplate> templates;
        private ISoundManager _soundManager;

        public GenericFactory(IMessageBus messageBus, string resourcePrefix, ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
        {
            _messageBus = messageBus;
            _resourcePrefix = resourcePrefix;
            _executionBatchManager = executionBatchManager;
            _gameObjectDefinitions = new Dictionary<string, GameObjectDefinition>();
            templates = new TemplateRepository<TTemplate>();
            _soundManager = soundManager;
        }

        public TemplateRepository<TTemplate> Templates
        {
            get
            {
                return templates;
            }
        }

        public void SetGameObjectDefinition(string id, GameObjectDefinition def)
        {
            // Overwrites any existing definition with the same id.
            _gameObjectDefinitions[id] = def;
        }

        /// <summary>
        /// create an entity with its associated data from cardId
        /// </summary>
        /// <param name="cardId">id of the baseinstance to create the entity from</param>
        /// <returns></returns>
        public GameEntity CreateNewEntityFromCard(int cardId)
        {
            TTemplate template = templates.GetTemplateByCardID(cardId);

            if (template == null)
            {
                throw new KeyNotFoundException("No template found for cardid " + cardId);
            }
            else
            {
                // A fresh record is used, so cell position and flipping keep whatever TData's
                // constructor leaves them at.
                TData data = new TData();
                return CreateEntity(template, data);
            }
        }

        /// <summary>
        /// Creates a new entity with its associated data from template id
        /// </summary>
        /// <param name="templateId">templateId to create the entity from</param>
        /// <returns></returns>
        public GameEntity CreateNewEntityByTemplateId(int templateId)
        {
            TTemplate template = templates.GetTemplate(templateId);

            if (template == null)
            {
                Logger.Log("Missing Template! : " + templateId, LogLevel.ERROR);
                throw new KeyNotFoundException("No template found for template id " + templateId);
            }
            else
            {
                TData data = new TData();
                return CreateEntity(template, data);
            }
        }

        /// <summary>
        /// Creates an entity from an associated data
        /// </summary>
        /// <param name="data">carrier of data for a gameentity</param>
        /// <returns>a gameentity containing the provided data and a visualisation</returns>
        public GameEntity CreateEntity(TData data)
        {
            TTemplate template = templates.GetTemplate(data.TemplateId);

            if (template == null)
            {
                throw new KeyNotFoundException("No template found for template id " + data.TemplateId);
            }

            return CreateEntity(template, data);
        }

        /// <summary>
        /// Creates an entity by template and data
        /// </summary>
        /// <param name="template">instance template</param>
        /// <param name="data">added instance data</param>
        /// <returns>a game entity</returns>
        public GameEntity CreateEntity(TTemplate template, TData data)
        {
            // A missing definition is only logged as a warning and yields null, unlike the
            // template lookups that throw, so every creating entry point can return null.
            if (!_gameObjectDefinitions.ContainsKey(template.game_object_type))
            {
                Logger.Log("No gameObject Definition found for " + template.game_object_type + "  ID: " + template.id, LogLevel.WARN);
                return null;
            }

            GameObjectDefinition gameObjectDefinition = _gameObjectDefinitions[template.game_object_type];
            GameEntity entity = new GameEntity();

            //Add visual components
            entity.Renderer = new SpriteRenderModule();
            // With prefix "enclosureObjects" and game object type "X", the sprite name is
            // "enclosureObjects.X".
            entity.Renderer.SpriteName = _resourcePrefix + "." + template.game_object_type;
            entity.Renderer.Layer = "GameObject";

            entity.Spatial = new SpatialModule(entity);
            // The entity starts at the data's cell with a clone of the definition's occupation,
            // and the flip below is applied only after this reset.
            entity.Spatial.Reset(data.cell_x, data.cell_y, gameObjectDefinition.occupation.Clone());

            if (data.flipped)
            {
                entity.Spatial.Flip();
            }

            // The definition is attached as a module before AddModules runs, so overrides can
            // already find it on the entity.
            entity.AddModule(gameObjectDefinition);

            // The state is set to NONE only after the subclass hook has added all its modules.
            AddModules(entity, template, data, gameObjectDefinition);

            entity.CurrentState = GameEntityState.NONE;

            return entity;
        }

        protected virtual void AddModules(GameEntity entity, TTemplate template, TData data, GameObjectDefinition gameObjectDefinition)
        {
            // Base modules that every entity from these factories gets; overrides call this first
            // and then add their own.
            entity.AddModule(new SpatialStatePublisherModule(_messageBus));
            entity.AddModule(new SoundModule(_soundManager));
        }

        /// <summary>
        /// returns gameobject definition by id
        /// </summary>
        /// <param name="id">object definition id</param>
        /// <returns>gameobjectdefinition</returns>
        public GameObjectDefinition GetGameObjectDefinition(string id)
        {
            // Unknown ids give null instead of throwing.
            return _gameObjectDefinitions.ContainsKey(id) ? _gameObjectDefinitions[id] : null;
        }

        public string GetCardImageName(int cardID)
        {
            TTemplate template = templates.GetTemplateByCardID(cardID);

            if (template != null && _gameObjectDefinitions.ContainsKey(template.game_object_type))
            {
                GameObjectDefinition definition = _gameObjectDefinitions[template.game_object_type];

                // The first component with id "base" wins, so a skin "lion" gives "lion_1". The
                // result is null when the card has no template, the type has no definition, or no
                // base component exists.
                foreach (GameObjectComponentRef component in definition.Components)
                {
                    if (component.id == "base")
                    {
                        return component.skin + "_1";
                    }
                }
            }

            return null;
        }

        public VOParkObjectTemplate GetTemplateByCardID(int cardId)
        {
            return Templates.GetTemplateByCardID(cardId);
        }

        public VOParkObjectTemplate GetTemplate(int templateId)
        {
            return Templates.GetTemplate(templateId);
        }

        public VOParkObjectTemplate GetTemplateByType(string gameObjectType)
        {
            return Templates.GetTemplateByType(gameObjectType);
        }

        public GameEntity CreateEntity(VOParkObject data)
        {
            // The cast throws InvalidCastException if data is not a TData.
            return CreateEntity((TData)data);
        }
    }
}
