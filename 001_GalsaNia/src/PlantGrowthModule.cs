/*
 * Answers whether a plant has reached a growth state, where the state name is a whole percentage.
 * Non-numeric names fail. With no completion timer, only "0" holds. Otherwise grow_duration is
 * taken as minutes: 10 minutes gives 600 seconds, and 150 seconds remaining gives 75%, so "50"
 * holds.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using UnityEngine;

/// <summary>
/// Provides visual states of this plant by its growth percentage
/// </summary>
public class PlantGrowthModule : IVisualStateProvider
{
	private readonly GameEntity _entity;
	private readonly VOPlant _valueObject;
	private readonly VOPlantTemplate _template;

	public PlantGrowthModule(GameEntity entity)
	{
		_entity = entity;
		_valueObject = entity.GetModule<VOPlant>();
		_template = entity.GetModule<VOPlantTemplate> ();
	}

	public bool HasVisualState(string state)
	{
		int required_percentage;
		if (!int.TryParse (state, out required_percentage)) {
			return false;
		}

		if (_valueObject.completion_delta_time == null) {
			return required_percentage == 0;
		}

		float remaining_seconds = _valueObject.completion_delta_time.GetRemainingSeconds ();
		float grow_seconds = _template.grow_duration * 60;
		float current_percentage = (1 - (remaining_seconds / grow_seconds)) * 100;

		return current_percentage >= required_percentage - float.Epsilon;
	}
}
