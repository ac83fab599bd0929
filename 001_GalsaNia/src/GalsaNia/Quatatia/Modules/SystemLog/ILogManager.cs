/*
 * Pages log entries by row count and offset, keeps a total message count, and retrieves
 * notifications by count and offset.
 */
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public interface ILogManager
    {
        IEnumerable<ILogEntry> GetEntries(int rowCount, int offset);
        int TotalMessages { get; set; }
        void RetrieveNotifications(int count, int offset);
    }
}
