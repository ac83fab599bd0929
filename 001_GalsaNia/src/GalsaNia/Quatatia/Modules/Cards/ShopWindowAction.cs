/*
 * Carries shop window options: a card filter, a card id and whether to open the library.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public class ShopWindowAction : BaseWindowAction
    {
        public ShopWindowAction()
        {
        }

        public CardFilter Filter { get; set; }

        public int CardId { get; set; }

        public bool IsOpenLibrary { get; set; }
    }
}
