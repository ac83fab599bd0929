/*
 * Builds debris entities under the "debris" object key. It adds the base modules first, then the
 * debris data provider, and then a pin module.
 */
using GalsaNia.Assets.Park.Debris;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Assets.Quatatia.Park.Debris
{
	public class DebrisFactory : GenericFactory<VODebrisTemplate, VODebris>
	{
		public DebrisFactory(IMessageBus messageBus, ExecutionBatchManager executionBatchManager, ISoundManager soundManager) : base(messageBus, "debris", executionBatchManager, soundManager)
		{
		}

		protected override void AddModules(GameEntity entity, VODebrisTemplate template, VODebris data, GameObjectDefinition gameObjectDefinition)
		{
			base.AddModules(entity, template, data, gameObjectDefinition);
			// The data provider receives the factory's batch manager, which it uses to queue the
			// removal action.
			entity.AddModule(new DebrisDataProvider(entity, template, data, this._executionBatchManager));
			// The data provider looks up PinModule on its owner at runtime, so both modules must
			// be on the same entity.
			entity.AddModule(new PinModule(this._messageBus));
		}
	}
}
