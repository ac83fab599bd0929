/*
 * Serializable template for a production slot: its id, slot type, whether it starts locked, and
 * its price.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    [System.Serializable]
    [JsonObject]
    public class VOProductionSlotTemplate
    {
        public int Id { get; set; }

        public ProductionSlotType Type { get; set; }

        public bool Locked { get; set; }

        public VOPrice Price { get; set; }
    }
}
