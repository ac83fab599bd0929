/*
 * Card inside a booster pack, extending the plain card with reveal state, pack id and part count.
 * It can be built empty, copied from any card, or restored from SerializationInfo, and the reader
 * and writer use the same three keys. JSON goes through a converter that returns null for an array
 * and attaches card-part info when redeem_card_id has a value.
 */
using GalsaNia.Quatatia.Modules.Cards;
using System.Runtime.Serialization;
using GalsaNia.Core.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Booster
{
    [System.Serializable]
    [Newtonsoft.Json.JsonObject]
    [JsonConverter(typeof (VOBoosterCardConverter))]
    public class VOBoosterCard : VOCard
    {
        public VOBoosterCard() { }

        /// <summary>
        /// Copies the card and price fields, then sets parts to 1.
        /// </summary>
        public VOBoosterCard(ICard card)
        {
            Id = card.Id;
            category = card.category;
            name = card.name;
            rarity = card.rarity;
            stack_size = card.stack_size;
            type = card.type;
            count = card.Count;
            LastAction = card.LastAction;
            Translation = card.Translation;
            Description = card.Description;
            unique = card.unique;
            in_shop = card.in_shop;
            in_trade = card.in_trade;
            ManuallyUnlocked = card.ManuallyUnlocked;
            price = card.Price.Price;
            Currency = card.Price.Currency;
            price_id = card.Price.Id;
            level = card.Price.MinLevel;
            normalized = card.Price.Normalized;
            parts = 1;
            // redeemCardId is declared here and in the base, so both are set and reads through
            // either type see the id.
            redeemCardId = card.redeemCardId;
            base.redeemCardId = card.redeemCardId;
        }

        public VOBoosterCard(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            // Key names must match GetObjectData below.
            Revealed = (bool)info.GetValue("Revealed", typeof(bool));
            BoosterId = (int)info.GetValue("BoosterId", typeof(int));
            parts = (int?)info.GetValue("parts", typeof(int?));
        }

        public bool Revealed { get; set; }

        [JsonProperty("booster_id")]
        public int BoosterId { get; set; }

        public int? parts { get; set; }

        public int? redeemCardId { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("Revealed", Revealed);
            info.AddValue("BoosterId", BoosterId);
            info.AddValue("parts", parts);
        }
    }

    public class VOBoosterCardConverter : JsonCreationConverter<VOBoosterCard>
    {
        protected override VOBoosterCard Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            var bc = new VOBoosterCard();

            //CARDPARTS
            if (jObject["redeem_card_id"].Value<int?>().HasValue)
            {
                var cpi = RemoteServices.Converter.DeserializeObject<GalsaNia.Quatatia.CardParts.CardPartInfo>(jObject.ToString());

                cpi.RedeemCard = ServiceLocator.Instance.GetService<ICardManager>().GetCard(cpi.redeem_card_id);

                bc.AddCardInfo(cpi);
            }

            return bc;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // An array where an object is expected, such as [], yields null after one token is
            // read.
            if(reader.TokenType == JsonToken.StartArray)
            {
                reader.Read();
                return null;
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
