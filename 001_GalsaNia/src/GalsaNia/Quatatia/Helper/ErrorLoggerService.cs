using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Web service wrapper for the "errorlog" endpoint group, registered beside ErrorLogger.
    /// </summary>
    public class ErrorLoggerService : BaseService
    {
        public ErrorLoggerService(IRemoteServices remoting) : base(remoting, "errorlog")
        {
        }
    }
}
