/*
 * Builds employee entities. On top of the base modules it adds a pin module, an employee data
 * provider tied to the job registry and path network, and a placeable module. The agent module
 * receives three behaviours and a colour chosen by employee quality. The job type is fixed to
 * Gardening for every worker built here.
 */
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class WorkerFactory : CharacterFactory<IEmployee>
	{
		IJobProviderRegistry _jobProviderRegistry;
		
		public WorkerFactory(IInstanceManager instanceManager, IJobProviderRegistry jobProviderRegistry) : base (instanceManager)
		{
			_jobProviderRegistry = jobProviderRegistry;
		}
		
		protected override void AddModules(GameEntity entity, GameObjectDefinition definition, IEmployee data, PathNetwork pathNetwork)
		{
			base.AddModules(entity, definition, data, pathNetwork);
			
			var pinModule = new PinModule(ServiceLocator.Instance.GetService<IMessageBus>());
			entity.AddModule(pinModule);
			
			var employeeDataProvider = new EmployeeDataProvider(data, _jobProviderRegistry, pathNetwork, _instanceManager, pinModule);
			entity.AddModule(employeeDataProvider);

			entity.AddModule(new GenericEntityPlacableModule(entity));
		}
		
		protected override AgentModule CreateAgentModule (string id, PathNetwork pathNetwork, IEmployee data, GameObjectDefinition def)
		{
			// Every worker gets Gardening regardless of its data, so GetAnimation returns "water".
			JobType jt = JobType.Gardening;

			// Gives the behaviours in array order: working at a provider, moving to the nearest
			// Gardening job through the registry, and strolling on the path network. Workers of
			// QUALITY_NORMAL get an orange tone, and every other quality gets blue.
			return new AgentModule(
				new IAgentBehaviour[] {
					new ParkWorkerBehaviour(_jobProviderRegistry, jt, JobType.GetAnimation(jt), data.Template.Power),
					new MoveToJobBehaviour(_jobProviderRegistry, pathNetwork, jt, -100),
					new StrollBehaviour(pathNetwork, -100, 1.3f)
				},
				data.Template.Quality == EmployeeQuality.QUALITY_NORMAL ? new Color(0.9f, 0.7f, 0.3f) : new Color(0.4f, 0.7f, 1f)
			);

		}
	}
}
