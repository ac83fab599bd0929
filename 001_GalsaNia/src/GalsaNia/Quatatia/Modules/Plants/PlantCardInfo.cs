/*
 * Holds a plant card's production settings: product id, product quantity, production maximum and
 * grow duration. The four values travel under the same keys through binary serialization (the
 * ISerializable constructor and GetObjectData), Newtonsoft JSON (the JsonProperty names) and
 * FromJToken, so a key renamed in one place must be renamed in all three. None of these paths
 * carries the Card link, so it must be set after loading.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Plants
{
    [Serializable]
    [JsonObject]
    public class PlantCardInfo :System.Runtime.Serialization.ISerializable, ICardInfo

    {
        public PlantCardInfo()
        { }

        /// <summary>
        /// Deserializing constructor for the formatter; each cast to int expects an int stored
        /// under the key that GetObjectData wrote.
        /// </summary>
        public PlantCardInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            ProductId = (int)info.GetValue("plant_product_id", typeof(int));
            ProductionsMax = (int)info.GetValue("plant_max_productions", typeof(int));
            ProductQuantity = (int)info.GetValue("plant_product_quantity", typeof(int));
            GrowDuration = (int)info.GetValue("plant_grow_duration", typeof(int));
        }

        public ICard Card
        {
            get; set;
        }

        [JsonProperty("plant_max_productions")]
        public int ProductionsMax { get; set; }

        [JsonProperty("plant_product_quantity")]
        public int ProductQuantity { get; set; }

        [JsonProperty("plant_grow_duration")]
        public int GrowDuration { get; set; }

        [JsonProperty("plant_product_id")]
        public int ProductId
        {
            get;
            set;
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {

            info.AddValue("plant_max_productions", ProductionsMax);
            info.AddValue("plant_product_quantity", ProductQuantity);
            info.AddValue("plant_grow_duration", GrowDuration);
            info.AddValue("plant_product_id", ProductId);
        }

        /// <summary>
        /// Builds an instance from a parsed JSON token by reading the same four keys; Card is left
        /// unset.
        /// </summary>
        public static PlantCardInfo FromJToken(JToken token)
        {
            return new PlantCardInfo
            {
                ProductionsMax = token.Value<int>("plant_max_productions"),
                ProductQuantity = token.Value<int>("plant_product_quantity"),
                GrowDuration = token.Value<int>("plant_grow_duration"),
                ProductId = token.Value<int>("plant_product_id"),
            };
        }
    }
}
