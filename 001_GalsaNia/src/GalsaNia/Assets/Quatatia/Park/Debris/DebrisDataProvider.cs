/*
 * Drives a single debris entity in the park. Clicking the debris opens a context menu with one
 * remove button, which builds up to two price options and hands them to the payment flow. A paid
 * cleaning either finishes at once or starts a countdown measured in seconds. Each simulation tick
 * shows or ends a floating countdown text, and a finish pin appears once the timer has run out.
 * Committing that pin queues a "removeDebris" batch action and grants the template's XP locally.
 * The static CurrentRemoving field tracks which debris has a timed cleaning running, and the
 * payment popup reads it.
 */
using GalsaNia.Assets.Park.Debris;
using GalsaNia.Assets.Quatatia.Park.Debris.Payment;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.Info;
using Galsania.Quatatia.Input.Scripts;
using Galsania.Quatatia.WebServices.DataTransfer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Assets.Quatatia.Park.Debris
{
	public class DebrisDataProvider : ParkObjectDataProvider<VODebrisTemplate, VODebris>, IContextMenuButtonProvider, IContextMenuNameProvider, IContextMenuProvider, ITimeProvider, IInfoProvider, IEntityClickedModule, ISimulationListener, IPinActionHandler
	{
		public const string CLEAN_DEBRIS_BUY_OPTION = "";

		private const string PIN_TYPE_REMOVE = "remove_debris";

		/// <summary>
		/// Incremented by each constructor call.
		/// </summary>
		public static int InstanceCount;

		/// <summary>
		/// The debris whose timed cleaning is in progress. It is set when cleaning starts or when
		/// debris loads mid-clean, and cleared when its pin is committed.
		/// </summary>
		public static DebrisDataProvider CurrentRemoving;

		private TimeStateProvider _timeText;

		private IServiceLocator _serviceLocator;

		private IMessageBus _messageBus;

		private DebrisPaymentService _paymentService;

		private IPaymentManager _paymentManager;

		/// <summary>
		/// True from the pin commit until the server batch answers, so UpdatePins does not show the
		/// pin again in between.
		/// </summary>
		private bool _waitForRemoval;

		public DeltaTime CompletionTime
		{
			get
			{
				return base.Data.completion_delta_time;
			}
		}

		/// <summary>
		/// A debris with no completion time has not started cleaning, so it is not finished.
		/// </summary>
		public bool Finished
		{
			get
			{
				return base.Data.completion_delta_time != null && !(base.Data.completion_delta_time.GetRemainingSeconds() > 0);
			}
		}

		private bool _acceleratable
		{
			get
			{
				return !this.Finished && base.Data.next_acc_delta_time != null && !(base.Data.next_acc_delta_time.GetRemainingSeconds() > 0);
			}
		}

		public DebrisDataProvider(GameEntity owner, VODebrisTemplate template, VODebris debris, ExecutionBatchManager executionBatchManager) : base(owner, template, debris, GameEntityTypeZoo.DEBRIS, executionBatchManager)
		{
			DebrisDataProvider.InstanceCount++;
			this.removalAction = "removeDebris";
			// Debris loaded with a running timer becomes CurrentRemoving again.
			if (base.Data.completion_delta_time != null && !this.Finished)
			{
				DebrisDataProvider.CurrentRemoving = this;
			}
			this.RegisterServices();
		}

		private void RegisterServices()
		{
			this._serviceLocator = GalsaNia.Core.Service.ServiceLocator.Instance;
			this._messageBus = this._serviceLocator.GetService<IMessageBus>();
			this._paymentService = this._serviceLocator.GetService<DebrisPaymentService>();
			this._paymentManager = this._serviceLocator.GetService<IPaymentManager>();
		}

		public void CommitPinAction(string pinName)
		{
			if (pinName != "remove_debris")
			{
				return;
			}
			// Queued on the immediate batch, keyed by the debris cell, with the debris id as the
			// action's target.
			this._executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, base.Data.cell_x, base.Data.cell_y, new Dictionary<string, object>
			{
				{
					"action",
					"removeDebris"
				},
				{
					"id",
					base.Data.id
				}
			}, null);
			this._waitForRemoval = true;
			this.PlaySound("remove_debris");
			// Only clears CurrentRemoving when it refers to this debris, compared by id.
			if (DebrisDataProvider.CurrentRemoving != null && DebrisDataProvider.CurrentRemoving.Data.id == base.Data.id)
			{
				DebrisDataProvider.CurrentRemoving = null;
			}
			// The XP popup is shown only for a positive amount, but the local XP grant below runs
			// in every case.
			if (this.Template.clean_xp > 0)
			{
				this._messageBus.Publish<ShowEffectMessage>(new ShowEffectMessage(this, EffectType.XpGainEffect)
				{
					Amount = this.Template.clean_xp,
					GameCell = base.Owner.GetModule<PinModule>().GetPinCell()
				});
			}
			this._userlevel.GrantedXpLocal(this.Template.clean_xp);
		}

		public override void ActionDone(ExecutionBatchResult result)
		{
			// Re-enables pin display now that the server has answered the removal.
			this._waitForRemoval = false;
			base.ActionDone(result);
		}

		public void StartCleaning(bool instant)
		{
			// An instant clean sets a zero timer, so Finished becomes true on the next check. It
			// does not set CurrentRemoving.
			if (instant)
			{
				base.Data.completion_delta_time = new DeltaTime(0);
				base.IsRemoving = true;
				return;
			}
			// A timed clean turns the template duration from minutes into seconds, for example 3
			// becomes 180.
			base.Data.completion_delta_time = new DeltaTime(base.template.clean_duration * 60);
			DebrisDataProvider.CurrentRemoving = this;
		}

		/// <summary>
		/// Returns true only when the debris is not in the player's own park.
		/// </summary>
		public bool EntityClicked(bool ownPark)
		{
			return !ownPark;
		}

		public void UpdateSimulation()
		{
			this.UpdatePins();
			// Creates the countdown text once, while time remains and no text is showing yet.
			if (this.CompletionTime != null && this._timeText == null && this.CompletionTime.GetRemainingSeconds() > 0)
			{
				this._timeText = new TimeStateProvider(this);
				this._messageBus.Publish<ShowScrollingMessageMessage>(new ShowScrollingMessageMessage(this, this._timeText, Color.white, new Color(1f, 1f, 1f, 0f), 0f, -1f, new Vector2(0f, -60f), true));
			}
			// A non-null _timeText implies CompletionTime was set when the text was created.
			if (this._timeText != null && this.CompletionTime.GetRemainingSeconds() <= 0)
			{
				this._timeText.End();
				this._timeText = null;
			}
		}

		public void AdvanceSimulation(ParkState state)
		{
		}

		private void UpdatePins()
		{
			// All four conditions must hold: the server knows the entity, a PinModule exists, the
			// timer has run out, and no removal is pending.
			if (base.IsServerKnown && base.Owner.HasModule(typeof(PinModule)) && this.Finished && !this._waitForRemoval)
			{
				base.Owner.GetModule<PinModule>().ShowPin(new PinConfig("remove_debris", null, float.PositiveInfinity)
				{
					IconPath = "Pins/pin_icon_finish",
					Depth = 1
				}, 1);
			}
		}

		private void OnDebrisClicked(ContextMenuButton button)
		{
			List<IPrice> list = new List<IPrice>();
			// A price id of 0 means that option is absent. If both are 0, the list stays empty and
			// the click does nothing.
			if (this.template.price_id != 0)
			{
				list.Add(new VOPrice(this.template.price_id, this.template.price, this.template.currency, 0, 0, string.Empty));
			}
			if (this.template.alt_price_id != 0)
			{
				list.Add(new VOPrice(this.template.alt_price_id, this.template.alt_price, this.template.alt_currency, 0, 0, string.Empty));
			}
			if (list.Count > 0)
			{
				StartCleaningDebrisRequest data = new StartCleaningDebrisRequest(list, this._paymentService, this);
				this._paymentManager.ExecuteRequest(data);
			}
		}

		/// <summary>
		/// For a game_object_type of "x", this gives "base.x_0".
		/// </summary>
		public string GetCardImageName()
		{
			return "base." + this.template.game_object_type + "_0";
		}

		public override string GetName()
		{
			return Loca.Get(this.template.game_object_type + "_name");
		}

		/// <summary>
		/// While removal is under way, the handled click suppresses the context menu.
		/// </summary>
		public bool AvoidContextMenuWhenHandled
		{
			get
			{
				return this.IsRemoving;
			}
		}

		public IEnumerable<ContextMenuButtonConfig> GetButtons()
		{
			yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_remove_debris", new ContextMenuButton.ContextMenuButtonClicked(this.OnDebrisClicked), true, string.Empty, true, -1f, null);
			yield break;
		}

		public Type GetContextMenu()
		{
			return typeof(ContextMenuBase);
		}

		public string GetInfo()
		{
			List<string> list = new List<string>();
			// Once cleaning has started, shows the remaining seconds. Otherwise it shows the full
			// duration from the template, converted to seconds.
			if (this.CompletionTime != null)
			{
				list.Add(DateUtils.timeSpanString(this.CompletionTime.GetRemainingSeconds(), false));
			}
			else
			{
				list.Add(Loca.Get("tt_clean_debris_time", new string[]
				{
					"time",
					DateUtils.timeSpanString(this.template.clean_duration * 60, false)
				}));
			}
			list.Add(Loca.Get(this.template.game_object_type + "_description"));
			// The time line comes first and the localized description second, one per line.
			return string.Join(Environment.NewLine, list.ToArray());
		}
	}
}
