/*
 * Builds NPC game entities from templates kept in its own TemplateRepository. Each create path
 * looks up a VONPCTemplate, by template id, by card id or by the data's TemplateId. It then
 * attaches the template to a VONPC and passes the template's skin and the own park's path network
 * to the base CharacterFactory. The overrides give each NPC an AgentModule with one NPCBehaviour,
 * then add placement, NPC data and pin modules after the base modules. Template lookups for
 * callers go straight to the repository.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.NPCs
{
    public class NPCFactory : CharacterFactory<VONPC>, IQuataTiaEntityFactory
    {
        readonly IJobProviderRegistry _jobProviderRegistry;
        readonly ExecutionBatchManager _executionBatchManager;
        readonly IMessageBus _messageBus;
        ISoundManager _soundManager;

        public NPCFactory(IInstanceManager instanceManager, IJobProviderRegistry jobProviderRegistry,
            ExecutionBatchManager executionBatchManager, IMessageBus messageBus, ISoundManager soundManager)
            : base(instanceManager)
        {
            _jobProviderRegistry = jobProviderRegistry;
            _executionBatchManager = executionBatchManager;
            _messageBus = messageBus;
            _soundManager = soundManager;
            templates = new TemplateRepository<VONPCTemplate>();
        }


        TemplateRepository<VONPCTemplate> templates;

        public TemplateRepository<VONPCTemplate> Templates
        {
            get { return templates; }
        }

        #region FACTORY OVERRIDES

        #region ICharacterFactory implementation

        protected override AgentModule CreateAgentModule(string id, PathNetwork pathNetwork, VONPC data, GameObjectDefinition def)
        {
            // Each NPC gets its own speed within ±5% of the definition's base speed. Base 2.0
            // gives a value from 1.9 to 2.1, since Unity's float Range includes both ends.
            float baseSpeed = def.GetExtension<GameObjectCharacterInfo>().speed;
            // -100 is the path group, the same value NPCBehaviour and the random-cell moves use.
            // The idle and walk-variation chances come from the character info.
            return new AgentModule(new IAgentBehaviour[] { new NPCBehaviour(pathNetwork, -100, def.GetExtension<GameObjectCharacterInfo>().idleProbability, def.GetExtension<GameObjectCharacterInfo>().walkVariationProbabilty, Random.Range(baseSpeed * 0.95f, baseSpeed * 1.05f)) }, Color.white);
        }
        #endregion

        #region AbstractFactory implementation

        /// <summary>
        /// The base modules come first. NPCDataProvider looks up PinModule and AgentModule through
        /// its owner only when it runs, so adding PinModule after it is fine.
        /// </summary>
        protected override void AddModules(GameEntity entity, GameObjectDefinition definition, VONPC data, PathNetwork pathNetwork)
        {
            base.AddModules(entity, definition, data, pathNetwork);
            entity.AddModule(new GenericEntityPlacableModule(entity));
            entity.AddModule(new NPCDataProvider(entity, data.Template, data, _executionBatchManager, _soundManager));
            entity.AddModule(new PinModule(_messageBus));

        }

        #endregion

        #region IUpGameEntityFactory implementation

        /**
         Creates the game entity at the cell coordinates (0,0)
         */
        public GameEntity CreateNewEntityByTemplateId(int templateId)
        {
            // A missing template is logged as an error, then KeyNotFoundException is thrown. The
            // card-id path below throws without logging.
            var template = templates.GetTemplate(templateId);

            if (template == null)
            {
                Core.Utils.Logger.Log("Missing Template! : " + templateId, Core.Utils.LogLevel.ERROR);
                throw new KeyNotFoundException("No template found for template id " + templateId);
            }
                
            // The new VONPC has no server id yet. It arrives in the "addNpc" result that
            // NPCDataProvider.ActionDone stores.
            var vo = new VONPC() {Template = template};
            return CreateEntity(template.skin, _instanceManager.Own.PathNetwork, vo);
            
        }

        public GameEntity CreateNewEntityFromCard(int cardId)
        {
            var template = templates.GetTemplateByCardID(cardId);

            if (template == null)
            {
                throw new KeyNotFoundException("No template found for cardid " + cardId);
            }

            var vo = new VONPC() { Template = template };
            return CreateEntity(template.skin, _instanceManager.Own.PathNetwork, vo);
        }

        /// <summary>
        /// Builds the name from the skin: skin "baker" gives "npc_baker_card". An unknown card id
        /// leaves npc null, and reading its skin throws.
        /// </summary>
        public string GetCardImageName(int cardID)
        {
            var npc = templates.GetTemplateByCardID(cardID);
            return "npc_" + npc.skin +"_card";
        }


        public VOParkObjectTemplate GetTemplateByCardID(int cardId)
        {
            return templates.GetTemplateByCardID(cardId);
        }

        public VOParkObjectTemplate GetTemplate(int templateId)
        {
            return templates.GetTemplate(templateId);
        }

        public VOParkObjectTemplate GetTemplateByType(string gameObjectType)
        {
            return templates.GetTemplateByType(gameObjectType);
        }

        /// <summary>
        /// Expects a VONPC. Its TemplateId is npc_id, and the template found for it overwrites
        /// Template. Any other type makes the `as` cast null, and the assignment throws.
        /// </summary>
        public GameEntity CreateEntity(VOParkObject data)
        {
            var template = templates.GetTemplate(data.TemplateId);
            (data as VONPC).Template = template;

            return CreateEntity(template.skin, _instanceManager.Own.PathNetwork, data as VONPC);
        }

        /// <summary>
        /// Explicit interface member forwarding to the base factory's definition lookup.
        /// </summary>
        GameObjectDefinition IQuataTiaEntityFactory.GetGameObjectDefinition(string id)
        {
            return GetGameObjectDefinition(id);
        }

        #endregion

        #endregion
    }
}
