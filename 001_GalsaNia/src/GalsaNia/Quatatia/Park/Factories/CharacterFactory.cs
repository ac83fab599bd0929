/*
 * Creates moving character entities from game-object definitions registered by id. CreateEntity
 * builds a sprite-rendered agent, attaches its definition and an agent module, and then calls the
 * AddModules hook. Subclasses customise characters by overriding CreateAgentModule and AddModules.
 * MoveCharacterToRandomPathCell places an existing character on a random cell of the path network
 * of the instance that owns it.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Factories
{
    /// <summary>
    /// This is not a Factory but the base class for all other Character-Factories
    /// </summary>
    public abstract class CharacterFactory : CharacterFactory<object>
    {
        public CharacterFactory(IInstanceManager instanceManager) : base(instanceManager)
        {
        }
    }

    /// <summary>
    /// This is not a Factory but the base class for all other Character-Factories
    /// </summary>
    public abstract class CharacterFactory<TData> : IGameObjectDefinitionRepository
    {
        /// <summary>
        /// Shared with subclasses, and used here to find which instance a character belongs to.
        /// </summary>
        protected readonly IInstanceManager _instanceManager;

        private System.Collections.Generic.Dictionary<string,GameObjectDefinition> _gameObjectDefinitions;

        public CharacterFactory(IInstanceManager instanceManager)
        {
            _instanceManager = instanceManager;
            _gameObjectDefinitions = new System.Collections.Generic.Dictionary<string, GameObjectDefinition>();
        }

        /// <summary>
        /// The id must already be registered with SetGameObjectDefinition. The dictionary indexer
        /// throws KeyNotFoundException for an unknown id, unlike GetGameObjectDefinition. The
        /// sprite name is the definition's skin, or the id when the skin is null or empty.
        /// </summary>
        public GameEntity CreateEntity(string id, PathNetwork pathNetwork, TData data = default(TData))
        {
            var entity = new GameEntity();

            entity.Renderer = new Core.Game.Entities.Modules.SpriteRenderModule();
            entity.Renderer.Layer = "Agent";
            entity.Spatial = new Core.Game.Entities.Modules.SimpleSpatialModule(entity);

            var def = _gameObjectDefinitions[id];
            entity.Renderer.SpriteName =  def.skin != null && def.skin != string.Empty ? def.skin : id;
            entity.AddModule(def);

            // The agent module is added before AddModules runs, so subclass modules can rely on it
            // being present.
            entity.AddModule(CreateAgentModule(id, pathNetwork, data,def));
            AddModules(entity, def, data, pathNetwork);
            return entity;
        }

        protected virtual void AddModules(GameEntity entity, GameObjectDefinition definition, TData data, PathNetwork pathNetwork)
        {
        }

        /// <summary>
        /// Default agent with a single stroll behaviour on the given network. Its third argument is
        /// drawn at random between 1.1 and 1.5, so agents created this way differ from each other.
        /// </summary>
        protected virtual AgentModule CreateAgentModule(string id, PathNetwork pathNetwork, TData data, GameObjectDefinition def)
        {
            return new AgentModule(new[] {
                    new StrollBehaviour(pathNetwork,-100,Random.Range(1.1f, 1.5f))},default(Color?));
        }

        /// <summary>
        /// A later definition for the same id replaces the earlier one.
        /// </summary>
        public void SetGameObjectDefinition(string id, GameObjectDefinition def)
        {
           _gameObjectDefinitions[id] = def;
        }

        /// <summary>
        /// Finds the instance by matching the character's EntityManager. First throws if no
        /// instance matches. When the network has no random cell in the group, the character stays
        /// where it is.
        /// </summary>
        public void MoveCharacterToRandomPathCell(GameEntity character, int pathGroup = PathNetwork.PathGroups.Paths)
        {
            var pathCell = _instanceManager.Instances.First((each)=>each.EntityManager == character.EntityManager).PathNetwork.GetRandomCell(pathGroup);

            if (pathCell != null)
            {
                character.Spatial.MoveTo(pathCell);
            }
         }


        /// <summary>
        /// Returns null for an unregistered id instead of throwing.
        /// </summary>
        public GameObjectDefinition GetGameObjectDefinition(string id) {
            return _gameObjectDefinitions.ContainsKey(id) ? _gameObjectDefinitions[id] : null;
        }

    }
}
