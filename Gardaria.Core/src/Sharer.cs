/*
 * Abstract base for platform sharing. Each instance subscribes to ShareEventMessage on the shared
 * messenger in its constructor and routes every message to a platform hook chosen by social
 * network. Subclasses implement the three abstract hooks and may override the virtual ones, most
 * of which do nothing here. Platform code reports outcomes through OnSharingCompleted, which
 * publishes a ShareCompletedMessage, and Dispose ends the subscription.
 */
using System;
using Gardaria.Common.Enums;
using Gardaria.Connect;
using Gardaria.Core.Messages;
using TinyIoC;
using TinyMessenger;

namespace Gardaria.Core
{
    public abstract class Sharer : IReceiver<ShareEventMessage>
    {
		/// <summary>
		/// Held so that Dispose can unsubscribe; it is cleared afterwards, so a second Dispose does
		/// nothing.
		/// </summary>
		private TinyMessageSubscriptionToken _subscription;

        protected Sharer()
		{
			_subscription = TinyIoCContainer.Messenger.Subscribe<ShareEventMessage>(MessageReceived);
        }

        public void MessageReceived(ShareEventMessage shareEventMessage)
        {
            if (shareEventMessage == null)
                return;

            SocialNetworks socialNetwork = shareEventMessage.SocialNetwork;
            string message = shareEventMessage.Text;
            string backUrl = shareEventMessage.BackUrl;

            // Twitter, Facebook posts and every other network pass only Text and BackUrl. Google
            // also gets the recipient fields and UniqueFriendId, and a Facebook invite drops
            // BackUrl in favor of RecipientId, Title and UniqueFriendId.
            switch (socialNetwork) 
            {
                case SocialNetworks.Twitter:
                    TweetOnDevice(message, backUrl);
                    break;
                case SocialNetworks.Facebook:
                    if (shareEventMessage.IsInvite)
                    {
                        SendFacebookRequestOnDevice(shareEventMessage.RecipientId, shareEventMessage.Title, message, shareEventMessage.UniqueFriendId);
                    }
                    else
                    {
                        FacebookPostOnDevice(message, backUrl);
                    }

                    break;
                case SocialNetworks.Google:
                    GooglePostOnDevice(message, backUrl, shareEventMessage.RecipientId, shareEventMessage.RecipientName, shareEventMessage.UniqueFriendId);
                    break;
                default:
                    ShareOnDevice(message, backUrl);
                    break;
            }
        }

		protected abstract void ShareOnDevice(string message, string url);

		protected abstract void TweetOnDevice(string message, string url);

		protected abstract void FacebookPostOnDevice(string message, string url);

        /// <summary>
        /// Falls back to the generic share, dropping the recipient and invited-friend values.
        /// </summary>
        protected virtual void GooglePostOnDevice(String message, String url, string recipientId, string recipientName, string invitedFriend)
        {
            ShareOnDevice(message, url);
        }

        /// <summary>
        /// Empty unless overridden, so without an override a Facebook invite request has no effect.
        /// </summary>
        protected virtual void SendFacebookRequestOnDevice(string socialId, string title, string message, string invitedFriend)
        {
        }

        public virtual void SendEmail(string to, string subject, string message)
        {
            SendEmail(to, subject, message, null);
        }

        /// <summary>
        /// Opens the mail app with a chooser of the given title (dictionary apps).
        /// </summary>
        public virtual void SendEmail(string to, string subject, string message, string chooserTitle)
        {
        }

		/// <summary>
		/// Platform hooks call this to report an outcome; PublishAsync hands the message to
		/// subscribers without waiting for them here.
		/// </summary>
		public void OnSharingCompleted(SocialNetworks socialNetwork, bool? result, string invitedFriend = null)
		{
            TinyIoCContainer.Messenger.PublishAsync(new ShareCompletedMessage(this, socialNetwork, result, invitedFriend));
		}

        /// <summary>
        /// Calls the generic platform share directly, without going through the messenger.
        /// </summary>
        public void Share(String message, String url)
        {
            ShareOnDevice(message, url);
        }

        public virtual void OpenAppInStore(AppEnum app)
        {
        }

        /// <summary>
        /// Opens the store page of the app with the given id, or of this app when it is null.
        /// </summary>
        public virtual void OpenAppInStore(string id)
        {
        }

        public virtual void OpenRecommendedAppsInStore()
        {
        }

        public void Dispose()
        {
            if (_subscription != null)
            {
				TinyIoCContainer.Messenger.Unsubscribe<ShareEventMessage>(_subscription);
            }
            _subscription = null;
        }
    }
}
