using Gardaria.Connect.Responses;
using Gardaria.Core.Messages;
using TinyIoC;

namespace Gardaria.Core
{
    public partial class PlayerData
    {
        /// <summary>
        /// Takes the share status of the current player, None when anonymous, and publishes it
        /// only when it changes.
        /// </summary>
        private void SetShareStatus()
        {
            var shareStatus = Infrastructure.AuthorizationManager.CurrentPlayerInfo?.ShareStatus ?? MyPlayerInfo.ShareStatuses.None;
            if (shareStatus == AvailableShareStatuses) return;
            AvailableShareStatuses = shareStatus;
            TinyIoCContainer.Messenger.PublishAsync(new ShareStatusChangedMessage(this, shareStatus));
        }
    }
}
