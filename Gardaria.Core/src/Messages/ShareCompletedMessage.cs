/*
 * Published by Sharer.OnSharingCompleted to report a finished share: the social network, a
 * nullable result and the invited-friend value, all fixed at construction.
 */
using Gardaria.Connect;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class ShareCompletedMessage : TinyMessageBase
    {
        public ShareCompletedMessage (object sender, SocialNetworks socialNetwork, bool? result, string invitedFriend)
			: base(sender)
		{
			SocialNetwork = socialNetwork;
			Result = result;
		    InvitedFriend = invitedFriend;
		}

        public SocialNetworks SocialNetwork { get; }

        public bool? Result { get; }

        public string InvitedFriend { get; }
    }
}
