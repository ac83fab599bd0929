/*
 * Character factory for visitors. Each agent gets its own ParkVisitorBehaviour, which shares the
 * factory's job provider registry, plus a stroll behaviour on the given path network.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorFactory : CharacterFactory
    {
        private IJobProviderRegistry _jobProviderRegistry;
        
        public VisitorFactory(IInstanceManager instanceManager, IJobProviderRegistry jobProviderRegistry)
            : base(instanceManager)
        {
            _jobProviderRegistry = jobProviderRegistry;
        }
        
        protected override AgentModule CreateAgentModule(string id, PathNetwork pathNetwork, object data, GameObjectDefinition def)
        {
            // -100 and a value drawn per visitor from 0.6 to 0.8 are passed straight to
            // StrollBehaviour; the AgentModule's second argument is null.
            return new AgentModule(new IAgentBehaviour[] {
                new ParkVisitorBehaviour(_jobProviderRegistry),
                new StrollBehaviour(pathNetwork, -100,Random.Range(0.6f, 0.8f))}, null);
        }
    }
}
