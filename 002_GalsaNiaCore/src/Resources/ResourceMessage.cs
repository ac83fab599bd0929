using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Announces that the resource of that name has been added to a repository.
    /// </summary>
    public class ResourceMessage : MessageBase
    {
        public ResourceMessage(object sender, string resourceName) : base(sender)
        {
            ResourceName = resourceName;
        }

        public string ResourceName { get; private set; }
    }
}
