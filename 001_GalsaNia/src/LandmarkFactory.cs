/*
 * Builds landmark entities. After the base modules it adds placement support, a pin module in the
 * own park only, and a LandmarkDataProvider. The pin module must be added before the provider,
 * because the provider's constructor looks up PinModule on the entity and keeps the result.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Games.FarmMobile;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;

public class LandmarkFactory : GenericFactory<VOLandmarkTemplate, VOLandmark>
{
	private readonly IMessageBus messageBus;

	public LandmarkFactory(IMessageBus messageBus, ExecutionBatchManager executionBatchManager,
		ISoundManager soundManager)
		: base(messageBus, "landmark", executionBatchManager, soundManager)
	{
		this.messageBus = messageBus;
	}

	/// <summary>
	/// Order matters here: LandmarkDataProvider reads PinModule in its constructor and also calls
	/// SetupState, which uses the pin.
	/// </summary>
	protected override void AddModules(GalsaNia.Core.Game.Entities.GameEntity entity, VOLandmarkTemplate template,
		VOLandmark data, GameObjectDefinition gameObjectDefinition)
	{
		base.AddModules(entity, template, data, gameObjectDefinition);

		entity.AddModule(new GenericEntityPlacableModule(entity));

		if (FarmMobileParkManager.InOwnPark)
		{
			entity.AddModule(new PinModule(messageBus));
		}

		var landmarkDataProvider = new LandmarkDataProvider(entity, template, data, gameObjectDefinition,
			_executionBatchManager);
		entity.AddModule(landmarkDataProvider);
	}
}
