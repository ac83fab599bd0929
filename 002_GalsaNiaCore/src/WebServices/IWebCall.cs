using Newtonsoft.Json.Linq;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// A server method that takes the answers of the messages queued for it.
    /// </summary>
    public interface IWebCall
    {
        void HandleResult(WebMessage message, JToken result);

        void HandleError(WebMessage message, WebError error);
    }
}
