/*
 * Shows a countdown over a wishing well while it is charging, and gives it a context menu button
 * that opens WishingWellWindow. UpdateSimulation takes the charge completion time only while
 * seconds remain. It shows a single scrolling message fed by this module as the time provider, and
 * ends that message once no time is left.
 */
namespace GalsaNia.Quatatia.Modules.Wonder
{
	using Core.Game.Entities;
	using Core.Messages;
	using GalsaNia.Quatatia.Input.ContextMenu;
	using Input.Scripts;
	using Modules.Effects;
	using Park;
	using Park.EntityModules;
	using Park.Simulation;
	using System.Collections.Generic;
	using UnityEngine;

	public class WishingWellModule : IGameEntityModule, IContextMenuButtonProvider, ITimeProvider, ISimulationListener
	{
		private DecorationDataProvider _decorationData;
		private IMessageBus _messageBus;
		private TimeStateProvider _timeText;

		public WishingWellModule(IMessageBus messageBus, DecorationDataProvider decorationData)
		{
			_messageBus = messageBus;
			_decorationData = decorationData;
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

		public GameEntity GetEntity()
		{
			return Owner;
		}

		public void AdvanceSimulation(ParkState state)
		{
		}

		public void UpdateSimulation()
		{
			// CompletionTime is cleared on every update, so an expired or missing charge removes
			// it.
			CompletionTime = null;

			if (_decorationData.Data.charge_completion_delta != null && _decorationData.Data.charge_completion_delta.GetRemainingSeconds() > 0)
			{
				CompletionTime = _decorationData.Data.charge_completion_delta;
			}

			// Show the scrolling message if needed
			if (CompletionTime != null && _timeText == null)
			{
				// _timeText also marks whether the message is on screen, which keeps it to one
				// message at a time.
				_timeText = new TimeStateProvider(this);
				_messageBus.Publish<ShowScrollingMessageMessage>(new ShowScrollingMessageMessage(this, _timeText, Color.white, new Color(1, 1, 1, 0), 0, -1, new Vector2(0, -60), true));
			}

			// Hide the scrolling message if needed
			if (_timeText != null && CompletionTime == null)
			{
				_timeText.End();
				_timeText = null;
			}
		}

		public IEnumerable<ContextMenuButtonConfig> GetButtons()
		{
			yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_wishingwell", (ContextMenuButton button) =>
			{
				// The window gets this well's decoration data through WishingWellWindowAction.
				_messageBus.Publish<Navigate>(new Navigate(this, typeof(WishingWellWindow), NavigateAction.Show, WindowMode.RessourcesUsable, new WishingWellWindowAction(_decorationData), true));
			}, true);
		}
	}
}
