/*
 * Messenger message carrying an ErrorTypes value and optional text, both of which stay settable
 * after construction.
 */
using Gardaria.Core.Events;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class ErrorMessage : TinyMessageBase
    {
        public ErrorTypes Type
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// The sender-only form defaults to NoInternet with no message text.
        /// </summary>
        public ErrorMessage(object sender) : this(sender, ErrorTypes.NoInternet, null) { }

        public ErrorMessage(object sender, ErrorTypes errorType, string errorMessage): base(sender)
        {
            Type = errorType;
            Message = errorMessage;
        }
    }
}
