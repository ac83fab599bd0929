/*
 * Entity data sync contract: commits creation, removal and updates, optionally with an
 * IPlacementInputMode, applies JToken data, and exposes a standard ExecutionBatch and a card id.
 */
using GalsaNia.Quatatia.Input.Scripts;
using Galsania.Quatatia.WebServices.Batches;

namespace GalsaNia.Quatatia.Park {
    public interface IGameEntityDataProvider
    {
        void CommitEntityCreation(IPlacementInputMode placement = null);
        void CommitEntityRemoval();
        void CommitUpdate(IPlacementInputMode placement = null);
        void UpdateData(Newtonsoft.Json.Linq.JToken jToken);

        ExecutionBatch StandardExecutionBatch
        {
            get;
        }

        int CardId
        {
            get;
        }
    }
}
