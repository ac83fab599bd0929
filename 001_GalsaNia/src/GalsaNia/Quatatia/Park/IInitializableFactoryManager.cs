/*
 * Setup side of factory management: clears prototypes, loads them from a
 * GetGamePrototypesResponse, and sets definitions by type and id.
 */
using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park {
public interface IInitializableFactoryManager {
    void ClearProtoypes();

    void HandlePrototypes(GetGamePrototypesResponse response);

	void SetGameObjectDefinition(string type, string id, GameObjectDefinition def);
}
}
