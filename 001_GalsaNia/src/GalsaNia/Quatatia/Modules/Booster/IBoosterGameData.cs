/*
 * Declares the state of an opened booster: its id, its cards and names, how many reveals and cards
 * remain, and the price of a reveal.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Booster
{
    /// <summary>
    /// Explicit values 1 to 3 order the qualities from bronze to gold.
    /// </summary>
    public enum BoosterQuality
    {
        Bronze = 1,
        Silver = 2,
        Gold = 3
    }

    public interface IBoosterGameData
    {
        int RevealsLeft { get; set; }
        int CardsLeft { get; set; }
        VOPrice RevealPrice { get; set; }
        List<VOBoosterCard> Cards { get; set; }
        List<VOBoosterListEntry> Names { get; set; }
        int BoosterId { get; set; }
    }
}
