/*
 * Declares a market shelf with its stock, product, pricing tier and sale progress.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Market
{
    /// <summary>
    /// Implicit values 0 to 4 run from cheapest to overpriced.
    /// </summary>
    public enum MarketSellType
    { 
        Cheapest,
        Cheap,
        Normal,
        Expensive,
        Overpriced
    }

    public interface IMarketShelf
    {
        int Id { get; }
        float PriceFactor { get; }
        IProductTemplate Product { get; set; }
        float SellAmountFactor { get; }
        MarketSellType SellType { get; set; }
        float SoldFraction { get; set; }
        int Stock { get; set; }
    }
}
