/*
 * Holds an animal card's five integer values and reads them in three ways: Json.NET through the
 * attributes, the serialization constructor paired with GetObjectData, or FromJToken. Card is not
 * written by GetObjectData and is not read by the serialization constructor or FromJToken, so it
 * stays null on those paths until the owner sets it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Animals
{
    /// <summary>
    /// Animal data of a card: the space it needs in an enclosure and what it produces. Read from
    /// JSON by FromJToken or Json.NET, or through ISerializable; all paths use the same key names.
    /// </summary>
    [Serializable]
    [JsonObject]
    public class AnimalCardInfo : System.Runtime.Serialization.ISerializable, ICardInfo
    {
        /// <summary>
        /// Used by the object initializer in FromJToken and by Json.NET.
        /// </summary>
        public AnimalCardInfo()
        { }

        /// <summary>
        /// SerializationInfo.GetValue throws a SerializationException when a key is absent, so
        /// every one of the five keys must be present.
        /// </summary>
        public AnimalCardInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            RequiredSpace = (int)info.GetValue("required_space", typeof(int));
            ProductId = (int)info.GetValue("animal_product_id", typeof(int));
            ProductionsMax = (int)info.GetValue("animal_max_productions", typeof(int));
            ProductQuantity = (int)info.GetValue("animal_product_quantity", typeof(int));
            GrowDuration = (int)info.GetValue("animal_grow_duration", typeof(int));
        }

        /// <summary>
        /// Back-reference to the card this data belongs to.
        /// </summary>
        public ICard Card { get; set; }

        [JsonProperty("required_space")]
        public int RequiredSpace { get; set; }

        [JsonProperty("animal_product_id")]
        public int ProductId { get; set; }

        [JsonProperty("animal_max_productions")]
        public int ProductionsMax { get; set; }

        [JsonProperty("animal_product_quantity")]
        public int ProductQuantity { get; set; }

        [JsonProperty("animal_grow_duration")]
        public int GrowDuration { get; set; }

        /// <summary>
        /// Writes exactly the keys the serialization constructor reads, so a round trip keeps all
        /// five values.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("required_space", RequiredSpace);
            info.AddValue("animal_product_id", ProductId);
            info.AddValue("animal_max_productions", ProductionsMax);
            info.AddValue("animal_product_quantity", ProductQuantity);
            info.AddValue("animal_grow_duration", GrowDuration);
        }

        /// <summary>
        /// JToken.Value&lt;int&gt; gives 0 for an absent key, so {"required_space": 4} yields
        /// RequiredSpace 4 and every other value 0.
        /// </summary>
        public static AnimalCardInfo FromJToken(JToken token)
        {
            return new AnimalCardInfo
            {
                RequiredSpace = token.Value<int>("required_space"),
                ProductId = token.Value<int>("animal_product_id"),
                ProductionsMax = token.Value<int>("animal_max_productions"),
                ProductQuantity = token.Value<int>("animal_product_quantity"),
                GrowDuration = token.Value<int>("animal_grow_duration"),
            };
        }
    }
}
