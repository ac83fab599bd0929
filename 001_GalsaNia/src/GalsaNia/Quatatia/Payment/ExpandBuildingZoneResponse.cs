/*
 * Result of the expandPark call, with a VODataResponse in its data field.
 */
using GalsaNia.Assets.Quatatia.Park.Debris.DataTransfer;

namespace GalsaNia.Quatatia.Payment
{
    public class ExpandBuildingZoneResponse : PaymentResponse
    {
        public VODataResponse data;
    }
}
