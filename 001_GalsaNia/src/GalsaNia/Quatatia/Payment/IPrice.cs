/*
 * Price contract. Currency, id, price, normalized value, minimum level and identifier are
 * settable, while SellPrice, Benefit and IsIdProvided are read-only; Add, Clone and SetPrice each
 * work with IPrice values.
 */
namespace GalsaNia.Quatatia.Payment
{
    public interface IPrice
    {
        Currency Currency { get; set; }

        bool IsIdProvided { get; }

        int Id { get; set; }

        int Price { get; set; }

        int SellPrice { get; }

        int Normalized { get; set; }

        int MinLevel { get; set; }

        int Benefit { get; }

        string Identifier { get; set; }

        string GetCurrencyLocaKey();

        void Add(IPrice price);

        IPrice Clone();

        IPrice SetPrice(int price);
    }
}
