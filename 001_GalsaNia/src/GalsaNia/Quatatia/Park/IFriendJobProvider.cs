using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// A module that offers the tasks a visiting friend may do on its entity.
    /// </summary>
    public interface IFriendJobProvider
    {
        IEnumerable<FriendTask> GetPotentialFriendJobs();
    }
}
