/*
 * JSON-serializable value object for a bonus: a list of card ids, a coin amount and a name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable, JsonObject]
public class VOBonusAction
{
    public List<int> Cards { get; set; }
    public int Coins { get; set; }
    public string Name { get; set; }
}
