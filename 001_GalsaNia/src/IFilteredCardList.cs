using GalsaNia.Quatatia.Modules.Cards;

/// <summary>
/// A list of cards that shows only the cards a filter lets through.
/// </summary>
public interface IFilteredCardList
{
    void OnFilterCards(ICardFilter filter);
}
