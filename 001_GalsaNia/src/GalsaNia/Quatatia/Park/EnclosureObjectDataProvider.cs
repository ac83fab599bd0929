/*
 * Manages a park object placed inside an enclosure, such as a drinking trough, feeding trough or
 * barn. It keeps the object registered with its enclosure, buys recharges and stage upgrades
 * through the payment manager, and lets the player meet one need for every animal in the enclosure
 * at once. Each simulation update refreshes the owner's pins: a refill pin while the object is
 * uncharged and animals are present, otherwise a need pin when some animal may take that need. Pin
 * taps and context menu buttons both end in Charge or HandleMany. Creation and update data carry
 * the enclosure id, so EnclosureEntity must be set before the server sees the object.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Quatatia.Info;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using UnityEngine;

#endregion

namespace GalsaNia.Quatatia.Park {
	public class EnclosureObjectDataProvider :
		ParkObjectDataProvider<VOEnclosureObjectTemplate, VOEnclosureObject>, IDisposable, IContextMenuButtonProvider,
		IContextMenuProvider, ICanCancelEntityRemoval, IInfoProvider, IChargeable, IEnclosureObjectModule,
		IEntityClickedModule, ISimulationListener, IPinActionHandler {
		public const string RECHARGE_ENCLOSURE_OBJECT_FEE = "recharge_enclosure_object_fee";
		public const string PIN_FEED_ALL = "feed";
		public const string PIN_CLEAN_ALL = "tend_animals";
		public const string PIN_REFILL = "refill";
		public const string UPGRADE_ENCLOSURE_OBJECT_FEE_BASEIDENTIFIER = "upgrade_enclosure_object_fee";
		/// <summary>
		/// Counts live instances: raised in the constructor and lowered only in the finalizer, so
		/// it drops after garbage collection rather than at Dispose.
		/// </summary>
		public static int InstanceCount;
		private GameEntity _enclosureEntity;

		/// <summary>
		/// Sets the removal, update and creation action names and fetches services from the
		/// ServiceLocator, so those services must be registered before any instance is built.
		/// </summary>
		public EnclosureObjectDataProvider( GameEntity owner, VOEnclosureObjectTemplate template,
			VOEnclosureObject deco, ExecutionBatchManager executionBatchManager ) : base(
			owner, template, deco, GameEntityTypeZoo.ENCLOSURE_OBJECTS, executionBatchManager ) {
			removalAction = "removeEnclosureObject";
			updateAction = "updateEnclosureObject";
			createAction = "createEnclosureObject";
			InstanceCount++;
			_constants = ServiceLocator.Instance.GetService<IGameConstants>();
			_paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
		}

		/// <summary>
		/// Always refuses explicit removal; the nested result supplies the message key shown as the
		/// reason.
		/// </summary>
		EntityRemovalCancelResult ICanCancelEntityRemoval.GetCancelResult() {
			return new CantBeRemovedExplicitly();
		}

		/// <summary>
		/// Looks up the fee for the next stage by appending its number to the base identifier; for
		/// example, stage 2 looks up "upgrade_enclosure_object_fee3". From stage 5 upward there is
		/// no next stage and null is returned.
		/// </summary>
		public IPrice EnclosureObjectUpgradePrice {
			get {
				if (Data.Stage + 1 <= 5) {
					string identifier = UPGRADE_ENCLOSURE_OBJECT_FEE_BASEIDENTIFIER + (Data.Stage + 1);
					return _paymentManager.GetBuyOption( identifier );
				}
				return null;
			}
		}

		/// <summary>
		/// Moves the registration: the old enclosure's container drops the owner before the new one
		/// registers it. Assigning the current value does nothing, and assigning null only
		/// unregisters, which Dispose relies on.
		/// </summary>
		public GameEntity EnclosureEntity {
			get { return _enclosureEntity; }
			set {
				if ( _enclosureEntity == value ) return;

				if ( _enclosureEntity != null ) {
					var oldContainer = _enclosureEntity.GetModule<EnclosureContainerModule>();
					if ( oldContainer != null )
						oldContainer.UnregisterContainedEntity( Owner );
				}
				_enclosureEntity = value;
				if ( _enclosureEntity != null ) {
					var newContainer = _enclosureEntity.GetModule<EnclosureContainerModule>();
					if ( newContainer != null )
						newContainer.RegisterContainedEntity( Owner );
				}
			}
		}

		/// <summary>
		/// True when uncharged and at least one contained unit is an animal; needs EnclosureEntity
		/// set with a container module.
		/// </summary>
		public bool CanActivate {
			get {
				return !Charged && EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.Any( each => each.HasModule<AnimalDataProvider>() );
			}
		}

		public void UpdateSimulation() {
			UpdatePins();
		}

		/// <summary>
		/// Empty: pins are refreshed from UpdateSimulation only.
		/// </summary>
		public void AdvanceSimulation( ParkState state ) {
		}

		/// <summary>
		/// The price is read when the request is built, so it matches the stage at that moment.
		/// </summary>
		public void UpgradeObject() {
			var request = new BuyUpgradeEnclosureObjectRequest( this, EnclosureObjectUpgradePrice,
				_paymentManager.PaymentService );
			_paymentManager.ExecuteRequest( request );
		}

		/// <summary>
		/// Needs EnclosureEntity set and carrying an EnclosureDataProvider, whose id links the
		/// object to its enclosure on the server.
		/// </summary>
		protected override void AddCreationData( Dictionary<string, object> list ) {
			base.AddCreationData( list );
			list.Add( "enclosure_id", EnclosureEntity.GetModule<EnclosureDataProvider>().Id );
		}

		/// <summary>
		/// Same enclosure link as creation data, so a moved object stays tied to its current
		/// enclosure.
		/// </summary>
		protected override void AddUpdateData( Dictionary<string, object> list ) {
			base.AddUpdateData( list );
			list.Add( "enclosure_id", EnclosureEntity.GetModule<EnclosureDataProvider>().Id );
		}

		/// <summary>
		/// A null delta or one with no seconds left both count as uncharged.
		/// </summary>
		public bool Charged {
			get { return Data.charged_until_delta != null && Data.charged_until_delta.GetRemainingSeconds() > 0; }
		}

		/// <summary>
		/// Queues a fillEnclosureObject action on the immediate batch at the owner's cell, then
		/// publishes a recharge effect delayed by half a second. The charged state itself is not
		/// changed here; Charged reads it from Data.
		/// </summary>
		public void ChargeByCard( int cardId ) {
			_executionBatchManager.ImmediateBatch.AddBatchActionForEntity( this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y,
				new Dictionary<string, object> {
					{ "action", "fillEnclosureObject" },	
					{ "card_id", cardId },
					{ "enclosure_object_id", Id }
				}, null );

			var message = new ShowEffectMessage( this, EffectType.RechargeEffect);
				
			message.GameCell = Owner.Spatial.Cell;
			message.Delay = 0.5f;
			var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
			messageBus.Publish( message );
		}

	    /// <summary>
	    /// Takes prices from the first animal found only, since the loop breaks after it, adding
	    /// its normal and its alternative charge price as two options. With no animals a scrolling
	    /// message is shown instead of a payment request.
	    /// </summary>
	    public void Charge() {
			var prices = new List<IPrice>();
			foreach ( GameEntity unit in EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits ) {
				if ( unit.HasModule<AnimalDataProvider>() ) {
					prices.Add( unit.GetModule<AnimalDataProvider>().Template.ChargePrice );
					prices.Add( unit.GetModule<AnimalDataProvider>().Template.AltChargePrice );
					break;
				}
			}

			if( prices.Count > 0 ) {
				var paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>();
				IPaymentRequest request = new RechargeEnclosureObjectRequest( this, prices, paymentManager.PaymentService );
				paymentManager.ExecuteRequest( request );
			} else {
				var messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
				messageBus.Publish(
					new ShowScrollingMessageMessage( this, Loca.Get( "tt_context_menu_encobject_no_recharge_needed_no_animals" ),
						Color.white, Owner.Spatial.Cell ) );
			}
		}

		/// <summary>
		/// The refill pin starts a paid recharge; a need pin is mapped back to its need, and an
		/// unknown name maps to null and is ignored.
		/// </summary>
		public void CommitPinAction( string pinName ) {
			if( pinName == PIN_REFILL )
				Charge();
			else {
				string need = GetNeedForPinType( pinName );
				if( need != null )
					HandleMany( need );
			}
		}

		/// <summary>
		/// DRINKING checks "care" and FEEDING checks "food"; any other type, such as BARN, gets an
		/// empty list and so no need pins.
		/// </summary>
		public List<string> GetNeedsToCheck() {
			var needs = new List<string>();
			if( EnclosureObjectType == EnclosureObjectType.DRINKING ) {
				needs.Add( "care" );
			} else if( EnclosureObjectType == EnclosureObjectType.FEEDING ) {
				needs.Add( "food" );
			}

			return needs;
		}

		/// <summary>
		/// Inverse of GetNeedForPinType; an unknown need gives null.
		/// </summary>
		private string GetPinTypeForNeed( string need ) {
			string result = null;
			switch( need ) {
				case "care":
					result = PIN_CLEAN_ALL;
					break;
				case "food":
					result = PIN_FEED_ALL;
					break;
			}
			return result;
		}

		/// <summary>
		/// An unknown pin name gives null, which callers treat as nothing to do.
		/// </summary>
		private string GetNeedForPinType( string pintype ) {
			string result = null;
			switch( pintype ) {
				case PIN_CLEAN_ALL:
					result = "care";
					break;
				case PIN_FEED_ALL:
					result = "food";
					break;
			}
			return result;
		}

		private string GetIconForPinType( string pintype ) {
			string result = null;
			switch( pintype ) {
				case PIN_CLEAN_ALL:
					result = "Pins/pin_icon_care";
					break;
				case PIN_FEED_ALL:
					result = "Pins/pin_icon_feed";
					break;
			}
			return result;
		}

		/// <summary>
		/// The default threshold of -1 is passed through to each animal's MayHandleNeed. Without an
		/// enclosure the result is false.
		/// </summary>
		private bool MayHandleAnimalNeed( string need, float threshold = -1.0f ) {
			if( EnclosureEntity != null ) {
				IEnumerable<AnimalDataProvider> animals =
					EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany( each => each.GetModules<AnimalDataProvider>() ).ToArray();
				return animals.Any( animal => animal.MayHandleNeed( need, threshold ) );
			}
			return false;
		}

		private void HandleManyFood( ContextMenuButton button ) {
			HandleMany( "food" );
		}

		private void HandleManyCare( ContextMenuButton button ) {
			HandleMany( "care" );
		}

		/// <summary>
		/// Hides the matching pin with an animal pin effect, plays the first animal's sound once
		/// rather than once per animal, then has every animal handle the need with this object's id
		/// as the source. Unlike MayHandleAnimalNeed, this reads EnclosureEntity without a null
		/// check.
		/// </summary>
		private void HandleMany( string need ) {
			if (Owner.HasModule<PinModule>()) {
				Owner.GetModule<PinModule>().HidePin(GetPinTypeForNeed(need), new EffectConfig { EffectType = EffectType.AnimalPinEffect });
			}

			IEnumerable<AnimalDataProvider> animals =
				EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany( each => each.GetModules<AnimalDataProvider>() ).ToArray();
			if( animals.Count() > 0 ) {
				animals.FirstOrDefault().PlaySound();
			}
			foreach( AnimalDataProvider animal in animals ) {
				animal.HandleNeed( need, Id );
			}
		}

		/// <summary>
		/// Runs only once the server knows the object and the owner has a pin module. For each
		/// need: if uncharged with animals present, the refill pin is shown, the need pin hidden
		/// and the need check skipped; otherwise the need pin shows when any animal may take the
		/// need, and the refill pin is hidden in both branches.
		/// </summary>
		private void UpdatePins() {
			if ( IsServerKnown && Owner.HasModule(typeof(PinModule)) ) {
				List<string> needs = GetNeedsToCheck();
				foreach ( string need in needs ) {
					string pintype = GetPinTypeForNeed( need );
					if( !Charged ) {
						if( EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.Any( each => each.HasModule<AnimalDataProvider>() ) ) {
							Owner.GetModule<PinModule>().ShowPin(new PinConfig(PIN_REFILL) { Depth = 1, IconPath = "Pins/pin_icon_fill" }, 1);
							Owner.GetModule<PinModule>().HidePin(pintype);
							continue;
						}
					}
					if( MayHandleAnimalNeed( need ) ) {
						Owner.GetModule<PinModule>().ShowPin(new PinConfig(pintype) { PinBase = "Pins/pin_base_enclosure_object", Depth = 1, IconPath = GetIconForPinType( pintype ) }, 1);
						Owner.GetModule<PinModule>().HidePin(PIN_REFILL );
					} else {
						Owner.GetModule<PinModule>().HidePin( PIN_REFILL );
						Owner.GetModule<PinModule>().HidePin( pintype );
					}
				}
			}
		}

		public EnclosureObjectType EnclosureObjectType {
			get { return (EnclosureObjectType)template.enclosure_object_type; }
		}

		public uint AllowedEnclosureType {
			get { return template.allowed_enclosure_types; }
		}

		#region IDisposable

		/// <summary>
		/// Stops Dispose from running its work twice, whether called explicitly or from the
		/// finalizer.
		/// </summary>
		[NonSerialized] private bool _disposed;
		private IGameConstants _constants;
		private IPaymentManager _paymentManager;

		public void Dispose() {
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Only an explicit call detaches from the enclosure; the finalizer path leaves other
		/// objects alone, as in the standard dispose pattern.
		/// </summary>
		protected virtual void Dispose( bool explicitCall ) {
			if( _disposed ) return;

			if( explicitCall )
				EnclosureEntity = null;

			_disposed = true;
		}

		~EnclosureObjectDataProvider() {
			Dispose( false );
			InstanceCount--;
		}

		#endregion

		#region Nested type: CantBeRemovedExplicitly

		private class CantBeRemovedExplicitly : EntityRemovalCancelResult {
			public CantBeRemovedExplicitly() {
			}

			public override bool CanEntityBeRemoved {
				get { return false; }
			}

			public override string ReasonDisplay {
				get { return "cancel_result_scrollingmessage_cant_be_removed_explicitly"; }
			}
		}

		#endregion

		/// <summary>
		/// Returns true only when ownPark is false.
		/// </summary>
		public bool EntityClicked( bool ownPark ) {
			return !ownPark;
		}

		/// <summary>
		/// Follows IsRemoving, so the context menu is avoided while the object is being removed.
		/// </summary>
		public bool AvoidContextMenuWhenHandled {
			get { return IsRemoving; }
		}

		/// <summary>
		/// The need button is enabled only when charged and some animal may take that need; move
		/// and flip are always enabled. Tooltip keys are built from "encobject", for example
		/// "tt_context_menu_encobject_move".
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtons() {
			var toolTipType = "encobject";

			if( EnclosureObjectType == EnclosureObjectType.DRINKING ) {
				yield return new ContextMenuButtonConfig( ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_tend_animals_n", HandleManyCare, Charged && MayHandleAnimalNeed("care"), Loca.Get( "tt_context_menu_encobject_handle_care_all" ) );
			} else if( EnclosureObjectType == EnclosureObjectType.FEEDING ) {
				yield return new ContextMenuButtonConfig( ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_feed_animals_n", HandleManyFood, Charged && MayHandleAnimalNeed("food"), Loca.Get( "tt_context_menu_encobject_handle_food_all" ) );
			}

			yield return
				new ContextMenuButtonConfig( ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight, "verschieben_n",
					ContextMenuButtonConfig.BaseButtonType.Move, true, "tt_context_menu_" + toolTipType + "_move" );
			yield return
				new ContextMenuButtonConfig( ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight, "objekt_drehen",
					ContextMenuButtonConfig.BaseButtonType.Flip, true, "tt_context_menu_" + toolTipType + "_flip" );
		}

		public Type GetContextMenu() {
			return typeof( Galsania.Quatatia.Input.Scripts.ContextMenuBase );
		}

		/// <summary>
		/// Builds newline-joined info lines: for drinking and feeding, the remaining charge time,
		/// or a message for an empty trough or one with no animals; for a barn, the remaining
		/// breeding time with negative values shown as 0. The description line always comes last.
		/// </summary>
		public string GetInfo() {
			var list = new List<string>();
			if( EnclosureObjectType == EnclosureObjectType.DRINKING || EnclosureObjectType == EnclosureObjectType.FEEDING ) {
				DeltaTime deltaCharged = Data.charged_until_delta;
				if (deltaCharged != null && deltaCharged.GetRemainingSeconds() > 0) {
					list.Add(Loca.Get("tt_game_enclosure_object", "chargedUntil",
						DateUtils.timeSpanString(deltaCharged.GetRemainingSeconds())));
				} else {
					if( !EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.Any( each => each.HasModule<AnimalDataProvider>() ) ) {
						list.Add( Loca.Get( "tt_context_menu_encobject_no_recharge_needed_no_animals" ) );
					} else {
						list.Add( Loca.Get( "tt_game_enclosure_object_empty" ) );
					}
				}
			} else if( EnclosureObjectType == EnclosureObjectType.BARN ) {
				var breedingModule = Owner.GetModule<EnclosureObjectBreedingModule>();
				if (breedingModule.CurrentBreeding != null) {
					var remainingSeconds = breedingModule.CurrentBreeding.CompletionDeltaTime.GetRemainingSeconds();
					list.Add(Loca.Get("tt_animal_breeding",
						"time",
						DateUtils.timeSpanString(
							remainingSeconds <= 0 ? 0 : remainingSeconds)));
				}
			}
			list.Add( Loca.Get( template.game_object_type + "_description" ) );

			return string.Join(Environment.NewLine, list.ToArray());
		}
	}
}
