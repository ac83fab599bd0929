using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    /// <summary>
    /// Asks for the loading screen with a text; UserName names the user whose park is loading.
    /// </summary>
    internal class ShowLoadingScreenMessage : IMessage
    {
        private readonly object _sender;

        public ShowLoadingScreenMessage(string text, object sender)
        {
            Text = text;
            _sender = sender;
        }

        public string Text { get; private set; }

        public string UserName { get; set; }

        public object Sender
        {
            get { return _sender; }
        }
    }
}
