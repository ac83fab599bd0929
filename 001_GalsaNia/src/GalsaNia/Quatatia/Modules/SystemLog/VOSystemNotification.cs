/*
 * One system notification as sent by the server, usable as a log entry.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;
    using GalsaNia.Core.WebServices;

    public class VOSystemNotification : ILogEntry
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime Viewed { get; set; }
        public Dictionary<string, string> ParsedParams { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Write-only. Null or an empty JSON array yields null ParsedParams; otherwise the token
        /// text is deserialized as a string-to-string dictionary.
        /// </summary>
        public JToken Params
        {
            set
            {
                if (value != null && value.ToString() != "[]")
                {
                    ParsedParams = RemoteServices.Converter.DeserializeObject<Dictionary<string, string>>(value.ToString());
                }
                else
                {
                    ParsedParams = null;
                }
            }
        }
    }
}
