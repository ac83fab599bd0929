/*
 * Generic trade contract for any ITradable: it refreshes trade slots and offers, starts trades,
 * accepts, declines or cancels offers, and requests the insert price.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Trade
{
    public interface ITradeManager<TTradable>
        where
            TTradable : ITradable
    {
        IEnumerable<VOTradeSlot<TTradable>> TradeSlots { get; }
        IEnumerable<VOTradeOffer<TTradable>> Offers { get; }

        void RefreshTradeSlots();
        /// <summary>
        /// Takes lists of own and requested card ids plus group-mode and friends-only flags.
        /// </summary>
        void RefreshOffers(List<int> ownCards, List<int> requestedCards, bool groupMode, bool onlyFriends);
        void Trade(TTradable offer, TTradable request, IPrice insertPrice, string slotType, bool randomTrade, IFriend friend);
        void AcceptOffer(VOTradeOffer<TTradable> offer, IPrice insertPrice, string slotType);
        void DeclineOffer(VOTradeOffer<TTradable> offer);
        /// <summary>
        /// Cancelling uses an offer id, while accepting and declining take the whole VOTradeOffer.
        /// </summary>
        void CancelOffer(int offerId);

        void GetInsertPrice();
    }
}
