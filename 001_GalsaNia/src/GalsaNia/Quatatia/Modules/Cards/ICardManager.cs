/*
 * Declares the card catalogue service. It refreshes cards and looks them up by id, by type and
 * name, or by product template. It lists all cards, user cards and shop cards, and sells, trashes,
 * adds and unlocks cards. It also handles condition rewards.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Application;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// Receives a card's raw JSON token together with the card, so a handler registered through
    /// RegisterCardInfoHandler can build an info block bound to that card.
    /// </summary>
    public delegate ICardInfo CardInfoHandler (JToken cardData, ICard card);

    public interface ICardManager : IInitializable
    {
        void RefreshCards ();

        void UpdateUserCard (ICard card);

        VOParkObjectTemplate GetCardTemplate(ICard card);

        IEnumerable<ICard> GetCards ();

        IEnumerable<ICard> GetUserCards ();

        IEnumerable<ICard> GetShopCards ();

        void SellCard (ICard card, int amount);

        void TrashCard (ICard card);

        ICard GetCard (int cardId);

        int GetCardIdByCardTypeAndName (CardType type, string name);

        ICard GetCardByProductTemplate (IProductTemplate template);

        void AddCard (ICard card, int amount);

        void AddCardFromServer (ICard card);

        /// <summary>
        /// Returns the price of unlocking a card. UnlockCard performs the unlock.
        /// </summary>
        IPrice CalcUnlockPriceForCard (ICard card);

        void UnlockCard (ICard card);

        void RegisterCardInfoHandler (CardInfoHandler handler);
        
        void PickupConditionReward(int id);
        
        /// <summary>
        /// Condition rewards can be checked by numeric id or by name, but PickupConditionReward
        /// takes only the id.
        /// </summary>
        bool HasConditionRewardWithId (int id);
        
        bool HasConditionRewardWithName (string name);
    }
}
