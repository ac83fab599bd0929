/*
 * Park contract that is IInitializable and also has an Initialize taking a System.Action callback;
 * it resizes the park and updates state and entities from JToken data.
 */
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Park {
public interface IParkManager : IInitializable {
    void ResizePark(VOPark newData);

    VOPark ParkData { get; }

    int TotalVisitors { get; }

    void UpdateParkState(Simulation.ParkState _mainParkState);

    void Initialize(System.Action callback);

    void UpdateEntitiesWithData(JToken objectsToken);
}
}
