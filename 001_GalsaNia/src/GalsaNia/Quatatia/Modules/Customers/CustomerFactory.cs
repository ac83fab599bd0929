/*
 * Builds customer entities on top of the character setup. It attaches a pin module and a customer
 * module that share that same pin module instance. It also gives the agent a park-visitor
 * behaviour and a stroll behaviour over the park's path network.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class CustomerFactory : CharacterFactory
    {
        private IJobProviderRegistry _jobProviderRegistry;
        private IMessageBus _messageBus;

        public CustomerFactory(IInstanceManager instanceManager, IJobProviderRegistry jobProviderRegistry, IMessageBus messageBus)
            : base(instanceManager)
        {
            _jobProviderRegistry = jobProviderRegistry;
            _messageBus = messageBus;
        }

        protected override void AddModules(GameEntity entity, GameObjectDefinition definition, object data, PathNetwork pathNetwork)
        {
            base.AddModules(entity, definition, data, pathNetwork);
            var pinModule = new PinModule(_messageBus);
            entity.AddModule(pinModule);
            // Gender comes from the skin name: any skin containing "woman" yields Woman, and every
            // other skin yields Man.
            entity.AddModule(new CustomerModule(_messageBus, pinModule, definition.skin.Contains("woman") ? CustomerGender.Woman : CustomerGender.Man));

        }

        protected override AgentModule CreateAgentModule(string id, PathNetwork pathNetwork, object data, GameObjectDefinition def)
        {
            // The last stroll argument is drawn per customer from the range 0.6 to 0.8, so
            // customers built from the same definition differ.
            var behaviour = new IAgentBehaviour[]
            {
                new ParkVisitorBehaviour(_jobProviderRegistry),
                new StrollBehaviour(pathNetwork, -100, UnityEngine.Random.Range(0.6f, 0.8f))
            };

            return new AgentModule(behaviour, null);
        }
    }
}
