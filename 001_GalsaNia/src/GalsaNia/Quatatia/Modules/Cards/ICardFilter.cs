/*
 * Declares a filter by card type and category. It can test one card, filter a sequence, or be
 * merged with another filter.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public interface ICardFilter
    {
        CardType CardType { get; set; }
        int CardCategory {get; set;}

        IEnumerable<ICard> Filter(IEnumerable<ICard> cards);


        ICardFilter OverwriteWith (ICardFilter anotherFilter);

        bool FilterCard (ICard card);
    }
}
