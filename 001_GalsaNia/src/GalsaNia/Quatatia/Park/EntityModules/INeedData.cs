/*
 * Park object data with a settable float CurrentNeed.
 */
using GalsaNia.Quatatia.ValueObjects;
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface INeedData : IVOParkObject
    {
        float CurrentNeed { get; set; }
    }
}
