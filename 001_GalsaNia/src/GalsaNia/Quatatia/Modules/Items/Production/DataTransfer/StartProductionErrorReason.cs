/*
 * Lists why starting a production can fail. Unknown is 0 and the default.
 */
namespace GalsaNia.Quatatia.Modules.Items.Production.DataTransfer
{
    public enum StartProductionErrorReason
    {
        Unknown,
        Missing_Amount
    }
}
