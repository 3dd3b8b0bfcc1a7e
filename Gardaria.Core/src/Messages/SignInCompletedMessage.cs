/*
 * Messenger message whose content is the AuthorizationManager.AuthorizationStatus reached by a
 * sign-in.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class SignInCompletedMessage : GenericTinyMessage<AuthorizationManager.AuthorizationStatus>
    {
        public SignInCompletedMessage(object sender, AuthorizationManager.AuthorizationStatus content)
            : base(sender, content)
        { }
    }
}
