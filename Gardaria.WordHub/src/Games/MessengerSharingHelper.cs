/*
 * Builds share and invite messages from localized resource strings and publishes them on the
 * TinyMessenger hub without waiting for delivery; whatever handles ShareEventMessage does the
 * actual posting. The dispatching Share picks a builder from the runtime type of the shared
 * object. Every builder picks the back link the same way: "app_url" when there is no signed-in
 * player info, and "app_player_url" otherwise.
 */
using System;
using System.Linq;
using Gardaria.Commons;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.WordHub.Common;
using TinyMessenger;

namespace Gardaria.Games
{
    public static class MessengerSharingHelper
    {
        public static void Share(this ITinyMessengerHub messenger, object sender, SocialNetworks socialNetwork, IShareable shareObject)
        {
            // A null share object becomes a plain invite with no recipient; an object of any type
            // other than the three below publishes nothing.
            if (shareObject == null)
            {
                Share(messenger, sender, socialNetwork);
                return;
            }

            if (shareObject is RoundResult)
            {
                ShareRoundResult(messenger, sender, socialNetwork, (RoundResult)shareObject);
            }
            else if (shareObject is GameInfo)
            {
                ShareGameResult(messenger, sender, socialNetwork, (GameInfo)shareObject);
            }
            else if (shareObject is WordHubFriend)
            {
                Invite(messenger, sender, socialNetwork, (WordHubFriend)shareObject);
            }
        }

        public static void ShareRoundResult(this ITinyMessengerHub messenger, object sender, SocialNetworks socialNetwork, RoundResult myResult)
        {
            var backUrl = AuthorizationManager.CurrentPlayerInfo == null ? GardariaResources.Current.GetString("app_url") : GardariaResources.Current.GetString("app_player_url");
            // The "sharing_round" string is formatted with the round score and the number of found
            // words, for example 120 and 7.
            var text = GardariaResources.Current.GetString("sharing_round", myResult.Score, myResult.FoundWords.Count);
            var message = new ShareEventMessage(sender, socialNetwork)
            {
                BackUrl = backUrl,
                Text = text,
            };
            messenger.PublishAsync((message));
        }

        public static void ShareGameResult(this ITinyMessengerHub messenger, object sender, SocialNetworks socialNetwork, GameInfo game)
        {
            var backUrl = AuthorizationManager.CurrentPlayerInfo == null ? GardariaResources.Current.GetString("app_url") : GardariaResources.Current.GetString("app_player_url");
            int totalScore = 0;
            // Null rounds and rounds with no result count as zero, and a null game or round list
            // gives zero: scores of 10, missing and 5 sum to 15.
            if (game?.Rounds != null)
            {
                totalScore = game.Rounds.Sum(gameRound => gameRound?.MyResult?.Score ?? 0);
            }
            var text = GardariaResources.Current.GetString("sharing_game", totalScore);
            var message = new ShareEventMessage(sender, socialNetwork)
            {
                BackUrl = backUrl,
                Text = text
            };
            messenger.PublishAsync((message));
        }

        /// <summary>
        /// Same as Invite with no friend: an untargeted share with IsInvite false and no recipient.
        /// </summary>
        public static void Share(this ITinyMessengerHub messenger, object sender, SocialNetworks socialNetwork)
        {
            Invite(messenger, sender, socialNetwork, null);
        }

        public static void Invite(this ITinyMessengerHub messenger, object sender, SocialNetworks socialNetwork, WordHubFriend friend)
        {
            var title = GardariaResources.Current.GetString("sharing_name");
            var text = GardariaResources.Current.GetString("sharing_newgame");
            string recipientName;
            string recipientId;
            // A friend is targeted only on Facebook or Google, using that network's id for the
            // friend, which may be null; for any other network the method returns without
            // publishing.
            if (friend != null)
            {
                if (socialNetwork == SocialNetworks.Facebook)
                {
                    recipientName = friend.Player.Name;
                    recipientId = friend.Social?.Facebook?.Id;
                }
                else if (socialNetwork == SocialNetworks.Google)
                {
                    recipientName = friend.Player.Name;
                    recipientId = friend.Social?.Google?.Id;
                }
                else return;
            }
            else
            {
                recipientName = null;
                recipientId = null;
            }
            var backUrl = AuthorizationManager.CurrentPlayerInfo == null ? GardariaResources.Current.GetString("app_url") : GardariaResources.Current.GetString("app_player_url");
            // IsInvite is true only when a friend was given, and the friend's avatar URL is sent
            // as UniqueFriendId.
            var message = new ShareEventMessage(sender, socialNetwork)
            {
                IsInvite = friend != null,
                RecipientName = recipientName,
                RecipientId = recipientId,
                UniqueFriendId = friend?.GetAvatarUrl(),
                BackUrl = backUrl,
                Title = title,
                Text = text,
            };
            messenger.PublishAsync(message);

        }
    }
}
