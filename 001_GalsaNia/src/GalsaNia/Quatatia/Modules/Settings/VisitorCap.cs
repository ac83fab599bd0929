/*
 * Visitor limit levels numbered from 1; 0 is not a named value.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public enum VisitorCap
    {
        All = 1,
        CustomersOnly = 2,
        None = 3
    }
}
