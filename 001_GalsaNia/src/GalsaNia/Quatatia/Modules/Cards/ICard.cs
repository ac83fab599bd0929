/*
 * Declares a card. Lowercase fields hold its template data, typed info blocks are looked up by
 * type, and user-side data covers count, last action and unlock state. Merge methods apply a newer
 * copy of a card. A card is both serializable and tradable.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Trade;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public interface ICard : ISerializable, ITradable
    {
        /// <summary>
        /// Returns the info block of type T. HasCardInfo&lt;T&gt; tells whether such a block
        /// exists, and GetCardInfos lists all of them.
        /// </summary>
        T GetCardInfo<T>() where T: ICardInfo;
        bool HasCardInfo<T>() where T : ICardInfo;
        IEnumerable<ICardInfo> GetCardInfos ();

        int category { get; set; }
        string name { get; set; }
        /// <summary>
        /// Nullable, so a card can have no rarity at all, which is distinct from CardRarity.None.
        /// </summary>
        CardRarity? rarity { get; set; }
        int stack_size { get; set; }
        int max_stock_amount { get; set; }
        int max_build_amount { get; set; }
        CardType type { get; set; }
        IPrice Price { get; }
        int Count { get; set; }
        int placement_xp { get; set; }
        int LastAction { get; set; }
        int ReleaseXp{ get; }
        string Translation { get; set; }
        string Description { get; set; }
        bool unique { get; set; }
        bool in_shop { get; set; }
        bool in_trade { get; set; }
        /// <summary>
        /// parts and redeemCardId are nullable, so a missing value stays distinct from 0.
        /// </summary>
        int? parts { get; set; }
        int? redeemCardId { get; set; }
        bool ManuallyUnlocked { get; set; }

        void Update (ICard card);
        void FullyUpdate (ICard card);

        void UpdateUserHasCardInfos (UserHasCardData data);
    }
}
