using TinyMessenger;

namespace Gardaria.Core.Messages
{
    /// <summary>
    /// Is sent when the player receives or losts their pro status
    /// </summary>
    public class ProChangedMessage : TinyMessageBase
    {
        /// <summary>
        /// Both flags default to false; set them after construction, before publishing.
        /// </summary>
        public ProChangedMessage(object sender) : base(sender)
        {
        }

        /// <summary>
        /// Indicates whether the player is receiving or losing access to pro
        /// </summary>
        public bool IsPro { get; set; }

        /// <summary>
        /// Indicates whether the access was granted because of a free trial
        /// </summary>
        public bool TrialOn { get; set; }
    }
}
