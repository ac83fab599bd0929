/*
 * Runs a placed landmark's reward cycle. It tracks a countdown and a charge count, shows the
 * matching pin, context-menu buttons and renderer state, and queues collect, recharge and remove
 * requests. SetupState turns the current data (LandmarkId, RewardDeltaTime, Charges) and the
 * template flags into a visual state, pin visibility and button availability. It re-runs after
 * server replies, failures, popup closes and simulation updates. Batched actions report back
 * through ActionDone, and recharges report through the ParkService rechargeLandmark event, which
 * the constructor subscribes to and CommitEntityRemoval unsubscribes from. One countdown label in
 * _timeText lives per countdown and is ended whenever the landmark opens, updates or is removed.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.FarmMobile;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using Galsania.Quatatia.Info;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = System.Object;

public class LandmarkDataProvider : ParkObjectDataProvider<VOLandmarkTemplate, VOLandmark>,
	IContextMenuButtonProvider, IContextMenuProvider, ITimeProvider, IInfoProvider,
	IEntityClickedModule, ISimulationListener, IPinActionHandler, IVisualStateProvider
{
	/// <summary>
	/// Action name for collecting; ActionDone compares against it to decide whether a reply carries
	/// rewards to display.
	/// </summary>
	private const string UseAction = "collectLandmarkReward";
	/// <summary>
	/// Pin name shown when charges run out; CommitPinAction routes a tap on it to the recharge
	/// popup.
	/// </summary>
	private const string RefillPinSprite = "shop_half_empty";

	private readonly IMessageBus _bus;
	private readonly GameObjectDefinition _definition;
	private readonly PinModule _pin;
	/// <summary>
	/// Countdown label shown while the reward is pending; null means no label is currently on
	/// screen, which keeps SetupState from creating a second one.
	/// </summary>
	private TimeStateProvider _timeText;
	/// <summary>
	/// Enables the collect button in GetButtons; SetupState sets it to true only when a reward is
	/// ready and charges remain.
	/// </summary>
	private bool _activateMenuButton;

	public LandmarkDataProvider(GameEntity owner, VOLandmarkTemplate template, VOLandmark data,
		GameObjectDefinition definition, ExecutionBatchManager executionBatchManager)
		: base(
			owner,
			template,
			data,
			GameEntityTypeZoo.LANDMARK,
			executionBatchManager)
	{
		removalAction = "removeLandmark";
		updateAction = "updateLandmark";
		createAction = "createLandmark";

		_definition = definition;
		_bus = ServiceLocator.Instance.GetService<IMessageBus>();

		// Pins exist only in the player's own park, so _pin stays null elsewhere and every pin
		// call is guarded.
		if (FarmMobileParkManager.InOwnPark)
		{
			_pin = Owner.GetModule<PinModule>();
		}

		// Recharge results come through this shared event for all landmarks, so the handler
		// filters by id.
		ServiceLocator.Instance.GetService<ParkService>()
			.rechargeLandmark.OnComplete += RechargeLandmarkOnComplete;

		SetupState();
	}

	public bool AvoidContextMenuWhenHandled
	{
		get { return IsRemoving; }
	}

	/// <summary>
	/// Calls SetupState only when SetupState would not call back here, since SetupState reads this
	/// property only while RewardDeltaTime is positive in the own park.
	/// </summary>
	public DeltaTime CompletionTime
	{
		get
		{
			if (data.RewardDeltaTime <= 0 || !FarmMobileParkManager.InOwnPark)
			{
				SetupState();
			}

			return new DeltaTime(data.RewardDeltaTime);
		}
	}

	/// <summary>
	/// Copies the server's landmark fields into data for every action except removal, shows rewards
	/// only for a successful collect, and then refreshes the state.
	/// </summary>
	public override void ActionDone(ExecutionBatchResult result)
	{
		base.ActionDone(result);

		if (result.action == createAction)
		{
			ServiceLocator.Instance.GetService<RatingManager>().Show();
		}

		if (result.action != removalAction)
		{
			data.LandmarkId = int.Parse((string)result.data["landmark_id"]);
			data.ParkId = int.Parse((string)result.data["park_id"]);
			// The server delta is parsed invariantly and rounded up, so "12.2" becomes 13 seconds
			// and a fractional countdown never ends early.
			var deltaTime = (int) Mathf.Ceil(float.Parse((string) result.data["reward_delta_time"], System.Globalization.CultureInfo.InvariantCulture));
			var charges = (string) result.data["charges_left"];
			// An empty charges_left becomes null, which SetupState treats as unlimited charges.
			int? chargesResult = string.IsNullOrEmpty(charges) ? null : int.Parse(charges);

			data.RewardDeltaTime = deltaTime;
			data.Charges = chargesResult;

			if (result.action != UseAction || !result.success)
			{
				SetupState();
				return;
			}

			// Any exception while building or showing rewards is dropped, so SetupState below
			// still runs and the landmark never stays stuck in its old state.
			try
			{
				var rewards = new Dictionary<string, object>();
				var parsedRewards = new List<VOReward>(result.RewardData.ParsedRewards);
				for (int i = 0; i < parsedRewards.Count; i++)
					rewards.Add(parsedRewards[i].Type.ToString(), parsedRewards[i]);
				OnShowReward(rewards);
			}
			catch (Exception)
			{
			}


			SetupState();
		}
		else
		{
			// After removal the countdown is zeroed and its label ended, so nothing keeps ticking
			// for an entity that is gone.
			data.RewardDeltaTime = 0;

			if (_timeText != null)
			{
				_timeText.End();
				_timeText = null;
			}
		}
	}

	/// <summary>
	/// On failure the local data is left unchanged, and SetupState restores the pins and button
	/// hidden by Interact.
	/// </summary>
	public virtual void ActionFailed(ExecutionBatchResult result)
	{
		SetupState();
	}

	public void AdvanceSimulation(ParkState state)
	{
	}

	public override void CommitEntityRemoval()
	{
		data.RewardDeltaTime = 0;

		if (_timeText != null)
		{
			_timeText.End();
			_timeText = null;
		}

		// Unsubscribing stops recharge replies from reaching a removed landmark; a failure to
		// reach the service is ignored so removal still completes.
		try
		{
			ServiceLocator.Instance.GetService<ParkService>()
				.rechargeLandmark.OnComplete -= RechargeLandmarkOnComplete;
		}
		catch (Exception)
		{
		}

		base.CommitEntityRemoval();
	}

	public void CommitPinAction(string pinName)
	{
		if (pinName == _definition.PinIcon)
		{
			Interact();
		}
		else if (pinName == RefillPinSprite)
		{
			Recharge();
		}
	}

	public override void CommitUpdate(IPlacementInputMode placement = null)
	{
		if (_timeText != null)
		{
			_timeText.End();
			_timeText = null;
		}

		base.CommitUpdate(placement);
	}

	/// <summary>
	/// Returns true outside the own park, which reports the click as handled and so ignores it; in
	/// the own park it returns false and lets the click through.
	/// </summary>
	public bool EntityClicked(bool ownPark)
	{
		if (!ownPark)
		{
			return true;
		}

		return false;
	}

	public IEnumerable<ContextMenuButtonConfig> GetButtons()
	{
		yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight,
			"einlagern", OnRemoveLandmark, true,
			Loca.Get("tt_context_menu_deco_inventory_disabled"));

		yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight,
			"verschieben_n",
			ContextMenuButtonConfig.BaseButtonType.Move, true, "tt_context_menu_deco_move");
		yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight,
			"objekt_drehen",
			ContextMenuButtonConfig.BaseButtonType.Flip, true, "tt_context_menu_deco_flip");

		// Collect and recharge buttons appear only for reward-enabled templates; recharge is
		// enabled only when Charges is exactly 0, not null (unlimited) and not positive.
		if (template.RewardsActive)
		{
			yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft,
				"pin_icon_star", OnCollectLandmark, _activateMenuButton, "tt_context_menu_deco_flip");

			if (template.Chargeable)
			{
				yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft,
					"icon_currency_normal",
					button => Recharge(), data.Charges == 0 && !(data.Charges == null), "tt_context_menu_deco_flip");
			}
		}
	}

	public Type GetContextMenu()
	{
		return typeof(Galsania.Quatatia.Input.Scripts.ContextMenuBase);
	}

	public string GetInfo()
	{
		return Loca.Get(template.Name + "_description");
	}

	public bool HasVisualState(string state)
	{
		if (Owner == null || Owner.Renderer == null)
			return false;

		return Owner.Renderer.State == state;
	}

	public void UpdateSimulation()
	{
		SetupState();
	}

	/// <summary>
	/// Queues the collect action on the standard batch; the reply comes back through ActionDone
	/// with UseAction as its action.
	/// </summary>
	private void CommitUseAction()
	{
		var actionValues = new Dictionary<string, Object>
		{
			{"action", UseAction},
			{"id", data.id}
		};

		AddRemovalData(actionValues);
		StandardExecutionBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, actionValues);
	}

	/// <summary>
	/// Hides the pin and disables the button before the request goes out, so the reward cannot be
	/// collected twice while the reply is pending.
	/// </summary>
	private void Interact()
	{
		if (_pin != null)
		{
			_pin.HidePin("PinStar");
		}
		_activateMenuButton = false;
		CommitUseAction();
	}

	private void OnCollectLandmark(ContextMenuButton button)
	{
		Interact();
	}

	private void OnRecharge(INotification notification)
	{
		// Any ChargeCurrency other than "premium" is charged in the default currency.
		var currency = template.ChargeCurrency == "premium" ? Currency.Premium : Currency.Default;

		// If the balance is too low, the popup from the balance check is shown and SetupState
		// re-applies the current state instead of recharging.
		if (ServiceLocator.Instance.GetService<IBalanceProvider>().Balance.IsSufficientCheckWithPopup(currency, template.ChargePrice))
		{
			ServiceLocator.Instance.GetService<ParkService>().RechargeLandmark(data.id);
		}
		else
		{
			SetupState();
		}
	}

	/// <summary>
	/// Sets IsRemoving first, so AvoidContextMenuWhenHandled suppresses the menu while removal runs
	/// on the immediate batch.
	/// </summary>
	private void OnRemoveLandmark(ContextMenuButton button)
	{
		IsRemoving = true;

		var actionValues = new Dictionary<string, Object>
				{
					{"action", "removeLandmark"},
					{"id", data.id}
				};
		_executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, actionValues);
	}

	/// <summary>
	/// Reads the pin cell as the anchor for effects, so it relies on _pin, which is set only in the
	/// own park. The keys are reward type names; "seasonal" and unknown keys show nothing.
	/// </summary>
	private void OnShowReward(Dictionary<string, Object> rewards)
	{
		Cell position = _pin.GetPinCell();

		foreach (string rewardKey in rewards.Keys)
		{
			switch (rewardKey)
			{
				case "xp":
					_bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
					{
						Amount = int.Parse(rewards[rewardKey].ToString()),
						GameCell = position
					});
					break;

				case "money":
					_bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect)
					{
						Amount = int.Parse(rewards[rewardKey].ToString()),
						GameCell = position
					});
					// Money is credited locally as well as animated, with the change's second
					// value set to 0.
					ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(new BalanceChange(int.Parse(rewards[rewardKey].ToString()), 0));
					break;

				case "Card":
					// The card id is read from the reward's string form, e.g. "CardReward: 17"
					// becomes 17.
					int cardId = int.Parse(rewards[rewardKey].ToString().Replace("CardReward: ", string.Empty));
					var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(cardId);
					_bus.Publish(
						new ShowScrollingMessageMessage(this, "+1 " + card.Translation, Color.white, position,
							new Vector2(0, 60), 1.8f, 3.0f));
					ServiceLocator.Instance.GetService<ICardManager>().AddCard(card, 1);
					break;

				case "randomcard":
					// Random card rewards hold a JSON token, and the id comes from its card_id
					// field.
					int randomCardId = int.Parse((rewards[rewardKey] as JToken)["card_id"].ToString());
					var randomCard = ServiceLocator.Instance.GetService<ICardManager>().GetCard(randomCardId);
					_bus.Publish(
						new ShowScrollingMessageMessage(this, "+1 " + randomCard.Translation, Color.white, position,
							new Vector2(0, 60), 1.8f, 3.0f));
					ServiceLocator.Instance.GetService<ICardManager>().AddCard(randomCard, 1);
					break;

				case "seasonal":

					break;
			}
		}
	}

	/// <summary>
	/// Fills the recharge popup text from the card's own "_recharge" string if one exists,
	/// otherwise from the generic landmark text, with the name, premium price and template charge
	/// count put in place.
	/// </summary>
	private void Recharge()
	{
		var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(template.card_id);

		var bodyText = Loca.Has(card.name + "_recharge")
			? Loca.Get(card.name + "_recharge")
				.Replace("%%name%%", Loca.Get(card.name + "_name"))
				.Replace("%%price%%", Loca.Get("label_premium_amount").Replace("%%amount%%", template.ChargePrice.ToString()))
				.Replace("%%amount%%", template.Charges.ToString())
			: Loca.Get("label_recharge_landmark")
				.Replace("%%name%%", Loca.Get(card.name + "_name"))
				.Replace("%%price%%", Loca.Get("label_premium_amount").Replace("%%amount%%", template.ChargePrice.ToString()))
				.Replace("%%amount%%", template.Charges.ToString());

		// Confirming runs OnRecharge; closing without confirming runs RechargeOnClose so the pins
		// and button are restored.
		ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(
		typeof(StandardNotification),
		new[] { new NotificationButton(Loca.Get("alert_button_recharge"), OnRecharge) },
		new StandardNotificationData
		{
			Title = Loca.Get("title_recharge_landmark").Replace("%%name%%", Loca.Get(card.name + "_name")),
			Content = bodyText,
			Icon = "icon_currency_premium",
			OnClose= this.RechargeOnClose
		})));
	}

	private void RechargeLandmarkOnComplete(JToken response)
	{
		// Compares ids as strings, because every landmark receives every recharge completion.
		if (response["data"]["id"].ToString() != data.id.ToString())
		{
			return;
		}

		string charges = (string) response["data"]["charges_left"];
		// Applies the same empty-means-unlimited rule as ActionDone.
		data.Charges = string.IsNullOrEmpty(charges) ? null : int.Parse(charges);

		ServiceLocator.Instance.GetService<IBalanceProvider>().RefreshBalance();
		SetupState();
	}

	private void RechargeOnClose(INotification notification)
	{
		SetupState();		
	}
	/// <summary>
	/// Without a LandmarkId the landmark is unsaved and stays closed with no pins. With rewards
	/// inactive or outside the own park it is shown open with nothing to collect. Otherwise a
	/// positive delta means closed with a countdown, remaining or null charges mean open with the
	/// collect pin, and 0 charges mean empty with the refill pin.
	/// </summary>
	private void SetupState()
	{
		if (data.LandmarkId > 0)
		{
			if (template.RewardsActive && FarmMobileParkManager.InOwnPark)
			{
				if (data.RewardDeltaTime > 0)
				{
					if (_pin != null)
					{
						_pin.HidePin(_definition.PinIcon);
					}
					_activateMenuButton = false;

					// The label is created only once per countdown and only while seconds remain.
					if (CompletionTime != null && _timeText == null && CompletionTime.GetRemainingSeconds() > 0)
					{
						_timeText = new TimeStateProvider(this);
						ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowScrollingMessageMessage(this,
							_timeText, Color.white, new Color(1, 1, 1, 0), 0, -1, new Vector2(0, -60), true));
					}

					SetVisualState("closed");
				}
				else
				{
					if (_timeText != null)
					{
						_timeText.End();
						_timeText = null;
					}
					// A null Charges value counts as unlimited, so the landmark opens.
					if (data.Charges == null || (data.Charges != null && data.Charges > 0))
					{
						SetVisualState("open");

						if (_pin != null)
						{
							_pin.HidePin(RefillPinSprite);
							_pin.ShowPin(_definition.PinIcon, 1);
						}
						_activateMenuButton = true;
					}
					else
					{
						if (_pin != null)
						{
							_pin.HidePin(_definition.PinIcon);
						}
						SetVisualState("empty");

						if (_pin != null)
						{
							_pin.ShowPin(RefillPinSprite, 1);
						}
						_activateMenuButton = false;
					}
				}
			}
			else
			{
				SetVisualState("open");
				if (_pin != null)
				{
					_pin.HidePin(RefillPinSprite);
					_pin.HidePin(_definition.PinIcon);
				}
				_activateMenuButton = false;
				if (_timeText != null)
				{
					_timeText.End();
					_timeText = null;
				}
			}
		}
		else
		{
			if (_pin != null)
			{
				_pin.HidePin(RefillPinSprite);
				_pin.HidePin(_definition.PinIcon);
			}
			SetVisualState("closed");
			_activateMenuButton = false;
		}
	}

	/// <summary>
	/// Publishing the state change lets listeners redraw. Failures, for example a missing renderer,
	/// are ignored so state updates never throw.
	/// </summary>
	private void SetVisualState(string state)
	{
		try
		{
			Owner.Renderer.State = state;
			_bus.Publish(new EntityStateChangedMessage(this, Owner));
		}
		catch (Exception)
		{
		}
	}
}
