/*
 * Holds two raw JSON tokens, Data and Objects, for later parsing.
 */
namespace GalsaNia.Quatatia.Payment
{
    using Newtonsoft.Json.Linq;

    public class UpgradeEnclosureObjectData
    {
        public JToken Data { get; set; }
        public JToken Objects { get; set; }
    }
}
