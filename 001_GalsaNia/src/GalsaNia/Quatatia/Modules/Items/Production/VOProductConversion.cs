/*
 * Server data for one production recipe: the sources it consumes and the result it produces, plus
 * the building, duration, upgrade stage and experience. Sources are kept as an interface sequence
 * for ProductSources. The result's product id and quantity can be set through flat top-level
 * properties, which create Result on first use.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Products;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class VOProductConversion : IProductConversion
    {
        private IEnumerable<IProductConversionEntry> _sources;

        public int Id { get; set; }

        [JsonProperty("building_id")]
        public int BuildingId { get; set; }

        public int Duration { get; set; }
        [JsonProperty("upgrade_stage")]
        public int UpgradeStage { get; set; }

        [JsonProperty("finish_xp")]
        public int FinishXp { get; set; }
        public VOProductConversionEntry Result { get; set; }
        [JsonProperty("src_list")]
        public List<VOProductConversionEntry> Sources
        {
            // Links each entry back to this conversion before storing it; value must not be null,
            // since the loop reads it.
            set
            {
                foreach (VOProductConversionEntry conversionEntry in value)
                {
                    conversionEntry.ProductConversion = this;
                }
                _sources = value.Cast<IProductConversionEntry>();
            }
            // Returns a new list on each read, so adding to that list does not change the stored
            // sources.
            get { return _sources != null? _sources.Cast<VOProductConversionEntry>().ToList() : null; }
        }

        public IEnumerable<IProductConversionEntry> ProductSources
        {
            get { return _sources; }
        }

        public IProductConversionEntry ProductResult {
            get { return Result; }
        }
        
        [JsonProperty("product_id")]
        public int ProductId {
            get
            {
                // Returns 0 while no result exists.
                return Result != null ? Result.ProductId : 0;
            }
            set
            {
                // Lets a flat product_id field build the result entry when no nested Result is
                // present.
                if (Result == null)
                {
                    Result = new VOProductConversionEntry();
                }
                Result.ProductId = value;
            }
        }

        public int Quantity
        {
            get
            {
                return Result != null ? Result.Quantity : 0;
            }
            set
            {
                if (Result == null)
                {
                    Result = new VOProductConversionEntry();
                }
                Result.Quantity = value;
            }
        }
    }
}
