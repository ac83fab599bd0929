/*
 * Message types for the application lifecycle, each handing its sender to MessageBase. One signals
 * de-initialization, one carries the IInitializable that has finished, and one has no payload.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// 应用程序反初始化消息
    /// </summary>
    public class DeInitializeApplicationMessage : MessageBase
    {
        public DeInitializeApplicationMessage(object sender)
            : base(sender)
        {

        }
    }

    /// <summary>
    /// 初始化消息
    /// </summary>
    public class InitializedMessage : MessageBase
    {
        public IInitializable InitializedObject;

        public InitializedMessage(object sender, IInitializable initialized)
            : base(sender)
        {
            this.InitializedObject = initialized;
        }
    }

    public class AllInitializedMessage : MessageBase
    {
        public AllInitializedMessage(object sender)
            : base(sender)
        {

        }
    }
}
