/*
 * Declares objects that offer jobs of a type, perform them with a float power, and give a
 * direction from a cell. A registry maps cells to these providers.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Jobs
{
    public interface IJobProvider
    {
        bool HasJob (JobType jobType);
        void DoJob (JobType jobType, float power);
        Cell GetJobDirection (Cell directionFrom);
    }

    public interface IJobProviderRegistry
    {
        void RegisterJobProviderAt (IJobProvider provider, Cell cell);
        void DeregisterJobProviderFrom (IJobProvider provider, Cell cell);
        IEnumerable<IJobProvider> GetJobProvidersAt (Cell cell);
        IEnumerable<Cell> GetCellsWithJobProviders ();
        /// <summary>
        /// KeyValuePair is a struct, so the returned pair is never null; callers inspect the cell
        /// and provider inside it.
        /// </summary>
        KeyValuePair <Cell, IJobProvider> GetNearestJobProvider (Cell cell, JobType jobType);
    }
}
