/*
 * A card value object that can be created empty, copied from any ICard with its nested price data
 * flattened into its own fields, or rebuilt during serialization through the VOCard base
 * constructor.
 */
using System.Runtime.Serialization;

namespace GalsaNia.Quatatia.Modules.Booster
{
    using JsonObject = Newtonsoft.Json.JsonObjectAttribute;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Trade;
    
    [System.Serializable]
    [JsonObject]
    public class VOFriendGiftCard : VOCard
    {
        public VOFriendGiftCard()
        {
        }

        /// <summary>
        /// The card argument must be non-null, since every field is read from it without a check.
        /// </summary>
        public VOFriendGiftCard(ICard card)
        {
            this.Id = card.Id;
            this.category = card.category;
            this.name = card.name;
            this.rarity = card.rarity;
            this.stack_size = card.stack_size;
            this.type = card.type;
            this.count = card.Count;
            this.LastAction = card.LastAction;
            this.Translation = card.Translation;
            this.Description = card.Description;
            this.unique = card.unique;
            this.in_shop = card.in_shop;
            this.in_trade = card.in_trade;
            this.ManuallyUnlocked = card.ManuallyUnlocked;
            // These five values are copied from the card's nested Price object into separate
            // fields on this object.
            this.price = card.Price.Price;
            this.Currency = card.Price.Currency;
            this.price_id = card.Price.Id;
            this.level = card.Price.MinLevel;
            this.normalized = card.Price.Normalized;
            // The parts value is always set to 1, whatever the source card holds.
            this.parts = 1;
        }

        /// <summary>
        /// The deserialization constructor adds nothing of its own, so all restoring is done by
        /// VOCard.
        /// </summary>
        public VOFriendGiftCard(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }
    }
}
