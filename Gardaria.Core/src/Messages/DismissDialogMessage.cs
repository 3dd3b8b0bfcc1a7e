/*
 * Messenger message that carries only its sender, so its type alone is the signal.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class DismissDialogMessage : TinyMessageBase
    {
        public DismissDialogMessage(object sender)
            : base(sender)
        {
           
        }
    }
}
