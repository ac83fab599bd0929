/*
 * Card info holding a bulldozer Dimension. It is built empty, from .NET serialization data through
 * the ISerializable constructor, or from a JToken. Every path reads dimension_bulldozer, and
 * GetObjectData writes Dimension back under the same key.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Cards;

namespace Galsania.Quatatia.Modules.Bulldozer
{
    [Serializable, JsonObject]
    public class BulldozerCardInfo : ISerializable, ICardInfo
    {
        public BulldozerCardInfo() {}

        public BulldozerCardInfo(SerializationInfo info, StreamingContext ctxt)
        {
            this.Dimension = (int) info.GetValue("dimension_bulldozer", typeof(int));
        }

        /// <summary>
        /// Neither deserialization path sets or stores Card, so it is assigned after construction.
        /// </summary>
        public ICard Card {
            get;
            set;
        }

        public int Dimension { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("dimension_bulldozer", Dimension);
        }

        public static BulldozerCardInfo FromJToken(JToken token)
        {
            BulldozerCardInfo cardInfo = new BulldozerCardInfo();
            cardInfo.Dimension = token.Value<int>("dimension_bulldozer");
            return cardInfo;

        }
    }
}
