using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Cards
{
    /// <summary>
    /// Enclosure data of a card: the space it offers to animals. Read from JSON by FromJToken or
    /// Json.NET, or through ISerializable; all paths use the same key name.
    /// </summary>
    [Serializable]
    [JsonObject]
    public class EnclosureCardInfo : System.Runtime.Serialization.ISerializable, ICardInfo
    {
        public EnclosureCardInfo()
        { }

        public EnclosureCardInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            FreeSpace = (int)info.GetValue("free_space", typeof(int));
        }

        public ICard Card { get; set; }

        [JsonProperty("free_space")]
        public int FreeSpace { get; set; }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("free_space", FreeSpace);
        }

        public static EnclosureCardInfo FromJToken(JToken token)
        {
            return new EnclosureCardInfo
            {
                FreeSpace = token.Value<int>("free_space"),
            };
        }
    }
}
