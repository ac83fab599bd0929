/*
 * Park object data holding adult_date_delta as a DeltaTime.
 */
using GalsaNia.Quatatia.ValueObjects;
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IBabyData : IVOParkObject
    {
        DeltaTime adult_date_delta { get; set; }
    }
}
