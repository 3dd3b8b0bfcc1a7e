/*
 * Messenger message whose content is an application lifecycle stage, one of the four values of the
 * nested Lifecycle enum.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class ApplicationLifecycleMessage : GenericTinyMessage<ApplicationLifecycleMessage.Lifecycle>
    {
        public ApplicationLifecycleMessage(object sender, Lifecycle content)
            : base(sender, content)
        {
        }

        public enum Lifecycle
        {
            Stop,
            Resume,
            Start,
            Created,
        }

    }

}
