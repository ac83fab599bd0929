/*
 * Card info for a building, holding BuildingType and an integer Indestructible value. The
 * JsonProperty names, the ISerializable constructor, GetObjectData and FromJToken all use the same
 * building_type and indestructible keys, so every path reads and writes the same fields.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Plants
{
    [Serializable, JsonObject]
    public class BuildingCardInfo: ISerializable, ICardInfo
    {
        public BuildingCardInfo() {}

        public BuildingCardInfo(SerializationInfo info, StreamingContext ctxt)
        {
            this.BuildingType = (int) info.GetValue("building_type", typeof(int));
            // Indestructible is read and stored as an int, not a bool, on every path.
            this.Indestructible = (int) info.GetValue("indestructible", typeof(int));
        }

        #region ICardInfo implementation
        /// <summary>
        /// No serialization path sets or stores Card.
        /// </summary>
        public ICard Card {
            get;
            set;
        }
        #endregion

        [JsonProperty("building_type")]
        public int BuildingType { get; set; }
        [JsonProperty("indestructible")]
        public int Indestructible { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("building_type", BuildingType);
            info.AddValue("indestructible", Indestructible);
        }

        public static BuildingCardInfo FromJToken(JToken token)
        {
            // Builds the info from a JToken with the same keys as the attributes, leaving Card
            // unset.
            BuildingCardInfo cardInfo = new BuildingCardInfo();
            cardInfo.BuildingType = token.Value<int>("building_type");
            cardInfo.Indestructible = token.Value<int>("indestructible");
            return cardInfo;
        }
    }
}
