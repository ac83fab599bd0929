/*
 * Drives a Wonder in the park. Each simulation update picks the time to show, preferring the
 * charge completion and falling back to the cooldown. It keeps one scrolling countdown message
 * alive while that time exists and refreshes the harvest and fill pins. Tapping the fill pin sends
 * a RefillWonderRequest priced by the template's ChargePrice; tapping the harvest pin queues a
 * handleWonderProducts action in the immediate execution batch. The batch reports back through
 * ActionDone or ActionFailed, which forward the result to the decoration data and clear the
 * pending-harvest flag that keeps the harvest pin hidden in the meantime.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using Core.Game.Entities;
	using Core.Messages;
	using Core.Service;
	using Effects;
	using Effects.Messages;
	using Park;
	using Park.EntityModules;
	using Park.Simulation;
	using Payment;
	using Pins;
	using System.Collections.Generic;
	using Galsania.Quatatia.WebServices.Batches;
	using Galsania.Quatatia.WebServices.DataTransfer;
	using User;

	public class WonderModule : IGameEntityModule, ITimeProvider, ISimulationListener, IPinActionHandler, IExecutionBatchTarget
	{
		/// <summary>
		/// Pin names used both when showing pins and when matching the tapped pin in
		/// CommitPinAction.
		/// </summary>
		public const string PIN_TYPE_HARVEST = "pin_harvest_wonder";
		public const string PIN_TYPE_FILL = "pin_fill_wonder";

		private IPaymentManager _paymentManager;
		private WonderPaymentService _paymentService;

		private IMessageBus _messageBus;
		private DecorationDataProvider _decorationData;
		private TimeStateProvider _timeText;
		private PinModule _pinModule;
		private ExecutionBatchManager _executionBatchManager;

		/// <summary>
		/// Set from queuing a harvest until ActionDone or ActionFailed, so UpdatePins does not
		/// bring the harvest pin back in between.
		/// </summary>
		private bool _requestingHarvest = false;

		public WonderModule(IMessageBus messageBus, DecorationDataProvider decorationData, PinModule pinModule, ExecutionBatchManager executionBatchManager)
		{
			_messageBus = messageBus;
			_decorationData = decorationData;
			_pinModule = pinModule;
			_executionBatchManager = executionBatchManager;

			_paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
			_paymentService = ServiceLocator.Instance.GetService<WonderPaymentService>();
		}

		public GameEntity Owner
		{
			get;
			set;
		}

		public DeltaTime CompletionTime
		{
			get;
			private set;
		}

		public void AdvanceSimulation(ParkState state)
		{
		}

		public void UpdateSimulation()
		{
			CompletionTime = null;

			// A running charge takes priority over a running cooldown.
			if (_decorationData.Data.charge_completion_delta != null && _decorationData.Data.charge_completion_delta.GetRemainingSeconds() > 0)
			{
				CompletionTime = _decorationData.Data.charge_completion_delta;
			}
			else if (_decorationData.Data.cooldown_expires_delta != null && _decorationData.Data.cooldown_expires_delta.GetRemainingSeconds() > 0)
			{
				CompletionTime = _decorationData.Data.cooldown_expires_delta;
			}

			// Show the scrolling message if needed
			if (CompletionTime != null && _timeText == null)
			{
				_timeText = new TimeStateProvider(this);
				_messageBus.Publish<ShowScrollingMessageMessage>(new ShowScrollingMessageMessage(this, _timeText, UnityEngine.Color.white, new UnityEngine.Color(1, 1, 1, 0), 0, -1, new UnityEngine.Vector2(0, -60), true));
			}

			// Hide the scrolling message if needed
			if (_timeText != null && CompletionTime == null)
			{
				_timeText.End();
				_timeText = null;
			}

			// Pins are re-evaluated on every simulation update, so a pin hidden on tap reappears
			// if its condition still holds.
			UpdatePins();
		}

		/// <summary>
		/// Updates the pins.
		/// </summary>
		private void UpdatePins()
		{
			// Only chargeable templates get pins; for other Wonders this method neither shows nor
			// hides any pin.
			if (_decorationData.Template.chargeable)
			{
				// 1. Harvest pin
				if (!_requestingHarvest && _decorationData.Data.charge_completion_delta != null && _decorationData.Data.charge_completion_delta.GetRemainingSeconds() <= 0)
				{
					_pinModule.ShowPin(new PinConfig(PIN_TYPE_HARVEST, null) { IconPath = "Pins/pin_icon_fetch_wares" }, 1);
				}
				else
				{
					_pinModule.HidePin(PIN_TYPE_HARVEST);
				}

				// 2. Fill it up pin
				if (_decorationData.Data.charge_completion_delta == null && _decorationData.Template.ChargePrice != null)
				{
					_pinModule.ShowPin(new PinConfig(PIN_TYPE_FILL, null) { IconPath = "Pins/pin_icon_moon", PrefabId = "Production" }, 1);
				}
				else
				{
					_pinModule.HidePin(PIN_TYPE_FILL);
				}
			}
		}

		/// <summary>
		/// Commits the pin action.
		/// </summary>
		/// <param name="pinName">Pin name.</param>
		public void CommitPinAction(string pinName)
		{
			// The check on charge_completion_delta blocks a refill while a charge is still
			// running.
			if (pinName == PIN_TYPE_FILL && _decorationData.Data.charge_completion_delta == null)
			{
				RefillWonderRequest request = new RefillWonderRequest(_decorationData, _decorationData.Template.ChargePrice, _paymentService);
				_paymentManager.ExecuteRequest(request);

				// If charge_completion_delta is still null at the next update, UpdatePins shows
				// this pin again.
				_pinModule.HidePin(PIN_TYPE_FILL);
			}
			else if (pinName == PIN_TYPE_HARVEST)
			{
				var batchArguments = new Dictionary<string, object>();
				// The action name must match the checks in ActionDone and ActionFailed.
				batchArguments.Add("action", "handleWonderProducts");
				batchArguments.Add("id", _decorationData.Data.id);
				_executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y, batchArguments);

				_requestingHarvest = true;
				_pinModule.HidePin(PIN_TYPE_HARVEST);
			}
		}

		public GameEntity GetEntity()
		{
			return Owner;
		}

		/// <summary>
		/// This is called when a batch action was processed.
		/// </summary>
		/// <param name="result">Result.</param>
		public void ActionDone(ExecutionBatchResult result)
		{
			// Every batch result is forwarded to the decoration data before the harvest-specific
			// handling.
			_decorationData.ActionDone(result);

			if (result.action == "handleWonderProducts")
			{
				_requestingHarvest = false;

				if (result.granted_xp != null && result.granted_xp.XpGranted > 0)
				{
					// The XP effect is shown only for a positive amount, at the Wonder's cell.
					_messageBus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.XpGainEffect) { Amount = result.granted_xp.XpGranted, GameCell = Owner.Spatial.Cell });
				}
			}
		}

		/// <summary>
		/// This is called when a batch action failed.
		/// </summary>
		/// <param name="result">Result.</param>
		public void ActionFailed(ExecutionBatchResult result)
		{
			_decorationData.ActionFailed(result);

			if (result.action == "handleWonderProducts")
			{
				// A failed harvest clears the flag, so the harvest pin can be shown again on the
				// next update.
				_requestingHarvest = false;
			}
		}
	}
}
