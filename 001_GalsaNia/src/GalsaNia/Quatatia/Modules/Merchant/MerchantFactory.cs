using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;

namespace Galsania.Quatatia.Modules.Merchant
{
	/// <summary>
	/// Builds the merchants that stand in the park while their task slot is active.
	/// </summary>
	public class MerchantFactory : CharacterFactory
	{
		public MerchantFactory(IInstanceManager instanceManager) : base(instanceManager)
		{
		}

		/// <summary>
		/// Merchants walk no path: the simulator puts each on its own cell.
		/// </summary>
		public GameEntity CreateEntity(string id)
		{
			return CreateEntity(id, null, null);
		}

		protected override void AddModules(GameEntity entity, GameObjectDefinition definition, object data, PathNetwork pathNetwork)
		{
			base.AddModules(entity, definition, data, pathNetwork);
			entity.AddModule(new MerchantEntityModule());
		}

		/// <summary>
		/// No behaviour, so the merchant stays where it was put.
		/// </summary>
		protected override AgentModule CreateAgentModule(string id, PathNetwork pathNetwork, object data, GameObjectDefinition def)
		{
			return new AgentModule(new IAgentBehaviour[0], null);
		}
	}
}
