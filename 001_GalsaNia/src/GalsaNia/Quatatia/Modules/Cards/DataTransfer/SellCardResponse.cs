/*
 * Reply to sellCard: the affected card and whether the sale succeeded.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
    public class SellCardResponse
    {
        public VOCard Card { get; set; }
        public bool Success { get; set; }
    }
}
