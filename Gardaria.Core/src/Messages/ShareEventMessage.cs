/*
 * Share request read by Sharer.MessageReceived, which picks a platform hook by SocialNetwork; that
 * value is fixed at construction, and the other properties stay settable.
 */
using Gardaria.Connect;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class ShareEventMessage : TinyMessageBase
    {
        public ShareEventMessage(object sender, SocialNetworks socialNetwork)
            : base(sender)
        {

            SocialNetwork = socialNetwork;
        }

        public string BackUrl
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public SocialNetworks SocialNetwork { get; }

        /// <summary>
        /// For Facebook, true sends a friend request built from RecipientId, Title and
        /// UniqueFriendId instead of a post.
        /// </summary>
        public bool IsInvite { get; set; }

        public string RecipientName { get; set; }

        public string RecipientId { get; set; }

        public string Title { get; set; }

        public string UniqueFriendId { get; set; }
    }
}
