/*
 * Result of getBuyOptions, holding the raw JSON tokens as a list.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Payment
{
    public class GetBuyOptionsResponse : List<JToken>
    {
    }
}
