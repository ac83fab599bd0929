using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace Galsania.Quatatia.Modules.Merchant
{
	/// <summary>
	/// Marks the park's merchant stand, where the merchants come to offer their tasks.
	/// </summary>
	public class MerchantBuildingModule : IGameEntityModule
	{
		private readonly IMessageBus _bus;

		public MerchantBuildingModule(IMessageBus bus)
		{
			_bus = bus;
		}

		public GameEntity Owner { get; set; }
	}
}
