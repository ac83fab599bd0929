/*
 * A system log entry with a creation time, a type string and parsed string parameters.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public interface ILogEntry {
        DateTime Created { get; set; }
        Dictionary<string, string> ParsedParams { get; set; }
        string Type { get; set; }
    }
}
