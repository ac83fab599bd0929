/*
 * Data holder with a single settable flag telling whether an operation succeeded.
 */
namespace GalsaNia.Quatatia.Services
{
    public class SuccessResponse
    {
        public bool Success { get; set; }
    }
}
