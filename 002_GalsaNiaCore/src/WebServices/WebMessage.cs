namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// One request to the server: the service and method names and the ordered arguments.
    /// </summary>
    public class WebMessage
    {
        public WebMessage(int id)
        {
            Id = id;
            Args = new object[0];
        }

        public int Id { get; private set; }
        public string Service { get; set; }
        public string Method { get; set; }
        public object[] Args { get; set; }
    }
}
