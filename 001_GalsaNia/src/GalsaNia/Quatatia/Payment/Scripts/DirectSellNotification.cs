/*
 * Fills a sell or remove confirmation popup for an entity before handing it to
 * StandardNotification's own processing. ProcessData takes the entity's first ISellable and,
 * through its ParkObjectDataProvider, its card. The card type picks the title and text (animal,
 * plant, building or generic), and buildings also show Flames. The direct sell price is attached
 * only when it is positive, and then base.ProcessData runs.
 */
namespace GalsaNia.Quatatia.Payment.Scripts
{
    using Galsania.Quatatia.Payment;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Services;
    using System.Linq;
    using UnityEngine;

    public class DirectSellNotification : StandardNotification
    {
        public GameObject Flames;

        private GameEntity _entity;
        private ISellable _sellable;

        protected override void ProcessData(StandardNotificationData data)
        {
            _entity = ((DirectSellNotificationData)data).Entity;

            // Only the first ISellable module is used when the entity has several.
            _sellable = _entity.GetModules<ISellable>().FirstOrDefault();

            // Stays null when the entity has no ParkObjectDataProvider; the type checks below
            // then fall through to the generic sell text.
            var card = (ICard)null;
            var message = string.Empty;
            var title = string.Empty;

            // Reset on each call so only the building branch shows the flames.
            this.Flames.SetActive(false);

            if (this._entity.HasModule<ParkObjectDataProvider>())
            {
                card = this._serviceLocator.GetService<ICardManager>().GetCard(this._entity.GetModule<ParkObjectDataProvider>().CardId);
            }

            if (card?.type == CardType.Animal)
            {
                message = Loca.Get("popup_sell_animal_text");
                title = Loca.Get("popup_sell_animal_title");
            }
            else if (card?.type == CardType.Plant)
            {
                var provider = _entity.GetModule<PlantDataProvider>();

                // A tree with no productions left gets the cycle-ended text, where amount and
                // maxAmount both receive max_productions as a string.
                if (PlantType.TREE == provider.Template.plant_type && provider.Data.productions_left == 0)
                {
                    message = Loca.Get("popup_sell_plant_cylcle_ended_text",
                        "name", provider.GetName(),
                        "amount", provider.Template.max_productions + "",
                        "maxAmount", provider.Template.max_productions + "");
                }
                else
                {
                    message = Loca.Get("popup_sell_plant_text");
                }

                title = Loca.Get("popup_sell_plant_title");
            }
            else if (card?.type == CardType.Building)
            {
                // A price of zero or less selects the plain removal text; anything higher selects
                // the upgraded-building text.
                if (this._sellable.GetDirectSellPrice().Price <= 0)
                {
                    message = Loca.Get("popup_remove_building_text");
                }
                else
                {
                    message = Loca.Get("popup_remove_upgraded_building_text");
                }

                title = Loca.Get("popup_remove_building_title");
                Flames.SetActive(true);
            }
            else
            {
                // card is null here when no card was found, so the item argument is null too.
                message = Loca.Get("popup_sell_card_text", "item", card?.Translation);
                title = Loca.Get("popup_sell_card_title");
            }

            data.Card = card;
            data.Title = title;
            data.Content = message;

            // Asked for again here for every card type; data.Price keeps its previous value when
            // the price is 0 or below.
            var price = this._sellable.GetDirectSellPrice();

            if (price.Price > 0)
            {
                data.Price = price;
            }

            base.ProcessData(data);
        }
    }
}
