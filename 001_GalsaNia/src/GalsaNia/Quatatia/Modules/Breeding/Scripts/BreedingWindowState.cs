/*
 * Lists the two modes of the breeding window: choosing a pair and watching a running breeding.
 */
namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    internal enum BreedingWindowState
    {
        BreedingSelection,
        BreedingRunning
    }
}
