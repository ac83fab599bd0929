/*
 * Declares the production service. It lists recipes per building template and looks one up by id
 * or by result template. It traces which products a template feeds or comes from, and checks
 * missing sources and the maximum possible amount. It starts, accelerates and collects slot
 * production, and updates slots from JSON tokens.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production.DataTransfer;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public interface IProductionManager
    {
        IEnumerable<IProductConversion> GetProductConversionsForBuilding (int buildingTemplateId);
        IProductConversion GetConversion (int productConversionId);
        void UpdateProductionSlots (List<JToken> slots);
        IProductConversion GetConversion (IProductTemplate template);
        /// <summary>
        /// quantity defaults to 1, so callers asking about a single run may omit it.
        /// </summary>
        IEnumerable<ProductCount> GetMissingProducts (IProductConversion conversion, int quantity = 1);
        int GetMaxPossibleAmount (IProductConversion conversion);
        IEnumerable<IProductTemplate> GetResultsForProduct (IProductTemplate template);
        IEnumerable<IProductTemplate> GetSourcesForProduct (IProductTemplate template);
        void AccelerateProduction (IProductionSlot slot);
        void StartProduction (IProductionSlot slot, IProductConversion conversion, int quantity);
        void CollectProducts (IProductionSlot slot, BuildingDataProvider building);
    }
}
