/*
 * Carries out the action for a pin given by name.
 */
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IPinActionHandler
    {
        void CommitPinAction(string pinName);
    }
}
