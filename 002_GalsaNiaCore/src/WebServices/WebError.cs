namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// An error answer from the server, or a failed exchange with it (code 0 when no HTTP status
    /// came back). The lower-case fields match the wire format's error object.
    /// </summary>
    public class WebError
    {
        public int code;
        public string message;

        public WebError()
        {
        }

        public WebError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }
    }
}
