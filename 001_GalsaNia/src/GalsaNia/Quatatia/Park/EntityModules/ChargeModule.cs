/*
 * Adds a recharge button to an entity's context menu and forwards charging to an IChargeable. The
 * button is enabled only while the chargeable can activate, and its tooltip then shows the price
 * of the "recharge_enclosure_object_fee" buy option. Otherwise the tooltip says no recharge is
 * needed. Clicking calls Charge; RechargeByCard is a separate path that charges by card id and
 * uses one card.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class ChargeModule : IGameEntityModule, IContextMenuButtonProvider
    {
        /// <summary>
        /// Raised in the constructor and lowered in the finalizer, so it counts instances not yet
        /// collected.
        /// </summary>
        public static int InstanceCount = 0;

        private readonly IChargeable _chargeable;

        public ChargeModule(GameEntity entity, IChargeable chargeable)
        {
            Owner = entity;
            _chargeable = chargeable;

            InstanceCount++;
        }

        public GameEntity GetEntity()

        {

            return Owner;

        }

        public GameEntity Owner { get; set; }

        public bool CanActivate { get { return _chargeable.CanActivate; } }

        ~ChargeModule()
        {
            InstanceCount--;
        }

        public void RechargeByCard(ICard card)
        {
            _chargeable.ChargeByCard(card.Id);
            // The card count drops by one only after the chargeable has been charged with that
            // card id.
            card.Count -= 1;
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtons()
        {
            var payment = ServiceLocator.Instance.GetService<IPaymentManager>();
            // The price is fetched on every GetButtons call, even when the button is disabled and
            // the price goes unused.
            IPrice price = payment.GetBuyOption("recharge_enclosure_object_fee");

            // The currency label is the localization key "currency_" plus the currency enum name
            // in lower case.
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, "Pins/pin_icon_fill", OnRechargeClicked,
                _chargeable.CanActivate, _chargeable.CanActivate ? Loca.Get("tt_context_menu_encobject_recharge", new[]{ "amount", price.Price.ToString(), "currency", Loca.Get("currency_" + price.Currency.ToString().ToLower()) } ) :  Loca.Get("tt_context_menu_encobject_no_recharge_needed"), true, tooltipOnClick: OnRechargeDisabledClicked);
        }

        private void OnRechargeDisabledClicked(ContextMenuButton b)
        {
        }

        private void OnRechargeClicked(ContextMenuButton button)
        {
            _chargeable.Charge();
        }
    }
}
