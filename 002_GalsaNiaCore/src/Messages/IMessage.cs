namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// A message sent over the message bus.
    /// </summary>
    public interface IMessage
    {
        object Sender { get; }
    }
}
