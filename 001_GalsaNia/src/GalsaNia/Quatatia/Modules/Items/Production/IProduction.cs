/*
 * Declares production and the production slots of buildings. A slot has a type, a completion time,
 * a nullable conversion id, a price, a capacity, lock and server-wait flags, and an acceleration
 * price.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    /// <summary>
    /// Fixed values: Normal 0, Upgrade 1, Premium 2.
    /// </summary>
    public enum ProductionSlotType
    {
        Normal = 0,
        Upgrade = 1,
        Premium = 2
    }

    public interface IProduction
    {
        IProductConversion ProductConversion { get; set; }
        int Quantity { get; set; }
		bool MayProduce { get; }
    }

    public interface IProductionSlot : IProduction
    {
        DeltaTime CompletionTime { get; set; }
        int BuildingInstanceId { get; }
        int Id { get; }
        /// <summary>
        /// Nullable, so a slot can carry no conversion id.
        /// </summary>
        int? ProductConversionId { get; set; }
        ProductionSlotType Type { get; }
        VOPrice Price { get; }
        int MaxProduction { get; set; }
        bool Locked { get; set; }
        bool WaitForServer { get; set; }

        /// <summary>
        /// Takes a base price and returns the price of speeding up this slot.
        /// </summary>
        IPrice GetAcceleratePrice (IPrice basePrice);
    }
}
