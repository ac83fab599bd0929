/*
 * Holds card-part data for a card: the number of parts, an optional minimum, the card id to redeem
 * and whether it can be completed. It is built either from server JSON through FromJToken or
 * restored by binary serialization through the ISerializable constructor. GetObjectData writes the
 * same four keys that constructor reads; the Card and RedeemCard references are not part of either
 * path.
 */
using System;
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.CardParts
{
    [Serializable, JsonObject]
    public class CardPartInfo : ICardInfo, ISerializable
    {
        public CardPartInfo()
        {
        }

        /// <summary>
        /// Used during deserialization; the key names and types must match those written in
        /// GetObjectData.
        /// </summary>
        public CardPartInfo(SerializationInfo info, StreamingContext ctxt)
        {
            parts = (int) info.GetValue("parts", typeof (int));
            min_parts = (int?) info.GetValue("min_parts", typeof (int?));
            redeem_card_id = (int) info.GetValue("redeem_card_id", typeof (int));
            completable = (bool) info.GetValue("completable", typeof (bool));
        }

        /// <summary>
        /// Object references set after loading; they are neither serialized nor read from JSON.
        /// </summary>
        public ICard Card { get; set; }
        public ICard RedeemCard { get; set; }

        //NOTICE: These members correspond with the data retrieved from the server. Change with care!
        public int parts { get; set; }
        public int? min_parts { get; set; }
        public int redeem_card_id { get; set; }
        public bool completable { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("parts", parts);
            info.AddValue("min_parts", min_parts);
            info.AddValue("redeem_card_id", redeem_card_id);
            info.AddValue("completable", completable);
        }

        /// <summary>
        /// The server sends completable as a number, and only the value 1 becomes true. min_parts
        /// is read as nullable, so it may stay null.
        /// </summary>
        public static CardPartInfo FromJToken(JToken token)
        {
            return new CardPartInfo
            {
                parts = token.Value<int>("parts"),
                min_parts = token.Value<int?>("min_parts"),
                redeem_card_id = token.Value<int>("redeem_card_id"),
                completable = (token.Value<int>("completable") == 1),
            };
        }
    }
}
