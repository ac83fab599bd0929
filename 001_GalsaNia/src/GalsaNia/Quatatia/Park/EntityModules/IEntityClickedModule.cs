/*
 * Handles an entity click given an ownPark flag and returns a bool.
 */
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IEntityClickedModule
    {
        bool EntityClicked(bool ownPark);
    }
}
