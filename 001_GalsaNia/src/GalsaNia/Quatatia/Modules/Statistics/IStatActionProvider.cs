/*
 * Source of action counts: it reports which action strings it provides, counts by one id, several
 * ids or the whole set, and records progress.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Statistics
{
    public interface IStatActionProvider
    {
        bool ProvidesAction(string action);
        int GetActionAmount(string action, int id);
        int GetActionAmount(string action, IEnumerable<int> ids);
        int GetActionSetAmount(string action);
        void ProgressAction(string action, object data, int progress);
    }
}
