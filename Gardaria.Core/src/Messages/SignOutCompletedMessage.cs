/*
 * Messenger message whose content is a nullable boolean, so the sign-out result may also be null.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class SignOutCompletedMessage : GenericTinyMessage<bool?>
    {
        public SignOutCompletedMessage(object sender, bool? content)
            : base(sender, content)
        { }
    }
}
