/*
 * Declares changing a market shelf's product, quantity and pricing tier in one call.
 */
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Market
{
    public interface IMarketManager
    { 
        void ChangeMarketShelf (IMarketShelf shelf, IProductTemplate product, int quantity, MarketSellType sellType);
    }
}
