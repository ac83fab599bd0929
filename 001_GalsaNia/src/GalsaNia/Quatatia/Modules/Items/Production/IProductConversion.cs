/*
 * Declares a production recipe. A recipe has a building, a duration, an upgrade stage, finishing
 * XP, several source products with quantities, and one result entry. Each entry links a product
 * template, a quantity and its recipe.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public interface IProductConversionEntry
    {
        IProductTemplate Product { get; }
        IProductConversion ProductConversion { get; }
        int Quantity { get; }
    }

    public interface IProductConversion
    {
        int BuildingId { get; }
        int Duration { get; }
        int Id { get; }
        int UpgradeStage { get; }

		int FinishXp { get; }
        IEnumerable<IProductConversionEntry> ProductSources { get; }
        IProductConversionEntry ProductResult { get; }
    }
}
