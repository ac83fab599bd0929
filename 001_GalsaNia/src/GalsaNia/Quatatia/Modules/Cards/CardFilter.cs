/*
 * Selects cards by a type flag and a category bit mask, and compares or merges filter settings.
 * Filter and FilterCard apply the same rule. A card passes when the filter's type is Unknown or
 * shares a bit with the card's type, and when category is ignored or shares a bit with the card's
 * category. Equals and Matches instead test another filter for overlapping bits. OverwriteWith
 * builds a new filter that takes each non-default setting from the other filter and keeps this
 * filter's value otherwise.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public class CardFilter : ICardFilter
    {
        /// <summary>
        /// Set only by the constructors, and true whenever the category given there is 0. Setting
        /// CardCategory afterwards never changes it.
        /// </summary>
        private bool _ignoreCategory;

		public CardFilter()
			: this(CardType.Unknown, 0)
		{
            _ignoreCategory = true;
		}

        public CardFilter(CardType cardType)
			: this(cardType, 0)
        {
            _ignoreCategory = true;
        }
                
        public CardFilter(CardType cardType, int cardCategory)
        {
            if (cardCategory == 0)
            {
                _ignoreCategory = true;
            }

            this.CardType = cardType;
            this.CardCategory = cardCategory;
        }

        public CardType CardType
        {
            get;
            set;
        }

        public int CardCategory
        {
            get;
            set;
        }

        /// <summary>
        /// Two filters are equal when they share at least one category bit and at least one type
        /// bit. For example, categories 3 and 6 share bit 2. A category of 0 on either side never
        /// matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ICardFilter filter = obj as ICardFilter;
            if (filter == null)
            {
                return false;
            }

            bool matchCat = ((filter.CardCategory & this.CardCategory) > 0);
            bool matchType = ((filter.CardType & this.CardType) > 0);

            return matchCat && matchType;
        }

        public bool Matches(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ICardFilter filter = obj as ICardFilter;
            if (filter == null)
            {
                return false;
            }

            bool matchCat = ((filter.CardCategory & this.CardCategory) > 0);
            // Unlike Equals, a type of Unknown on the other filter matches any type of this one.
            bool matchType = ((filter.CardType & this.CardType) > 0) || filter.CardType == CardType.Unknown;

            return matchCat && matchType;
        }

        public override int GetHashCode()
        {
            return this.CardCategory.GetHashCode() + this.CardType.GetHashCode();
        }

        public IEnumerable<ICard> Filter(IEnumerable<ICard> cards)
        {
            // The query is deferred. The cards and this filter's properties are read when the
            // result is enumerated, not when Filter returns.
            var cardQuery = from card in cards
                            where (CardType == CardType.Unknown || (card.type & CardType) > 0) &&
                            (_ignoreCategory || (CardCategory > 0) && ((card.category & CardCategory) > 0))
                            select card;
            return cardQuery;
        }

        public bool FilterCard(ICard card)
        {
            return
                (CardType == CardType.Unknown || (card.type & CardType) > 0) &&
                (_ignoreCategory || CardCategory > 0 && (card.category & CardCategory) > 0);
        }

        /// <summary>
        /// The result starts from the parameterless constructor, so it ignores category when
        /// filtering even when a category is copied into CardCategory.
        /// </summary>
        public ICardFilter OverwriteWith(ICardFilter anotherFilter)
        {
            return new CardFilter()
            {
                CardType = anotherFilter.CardType != CardType.Unknown ? anotherFilter.CardType : this.CardType,
                CardCategory = anotherFilter.CardCategory > 0 ? anotherFilter.CardCategory : this.CardCategory
            };
        }
    }
}
