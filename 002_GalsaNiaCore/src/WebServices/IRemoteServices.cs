using System;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The connection to the game server.
    /// </summary>
    public interface IRemoteServices
    {
        String Endpoint { get; set; }
    }
}
