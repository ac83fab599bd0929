/*
 * Bus message that carries the previous storage and the new storage when storage space changes.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Storage.Messages
{
    public class StorageSpaceChangedMessage : MessageBase
    {
        public readonly IStorage Old;
        public readonly IStorage New;

        public StorageSpaceChangedMessage(object sender, IStorage old, IStorage @new) : base(sender)
        {
            Old = old;
            New = @new;
        }
    }
}
