/*
 * Declares access to card parts, which are held as full ICard objects, with redemption,
 * completion, lookup and filtering.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.CardParts
{
    public interface ICardPartManager
    {
        List<Cards.ICard> AllCardParts{get;}

        void RedeemCard (int cardId);
        void CompleteCard (Cards.ICard card);
        void RetrieveCardParts ();
        Cards.ICard GetCard (int cardId);
        IEnumerable<Cards.ICard> GetUserCardParts ();

        /// <summary>
        /// When arguments are omitted, only owned cards are returned, no text filter applies, and
        /// the result is not restricted to cards in trade.
        /// </summary>
        IEnumerable<Cards.ICard> FilterCards (Cards.CardRarity rarity, List<Cards.CardType> typeFilter, bool ownedCardsOnly = true,
            string textFilter = "", bool onlyInTrade = false);
    }
}
