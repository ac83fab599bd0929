/*
 * Receives simulation advances with a ParkState, plus plain update calls.
 */
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface ISimulationListener
    {
        void AdvanceSimulation(Simulation.ParkState state);
        void UpdateSimulation();
    }
}
