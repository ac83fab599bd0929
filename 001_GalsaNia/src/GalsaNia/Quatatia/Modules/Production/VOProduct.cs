/*
 * Declares an empty product class in the production namespace, with no members.
 */
namespace GalsaNia.Quatatia.Modules.Production
{
    public class VOProduct
    {
    }
}
