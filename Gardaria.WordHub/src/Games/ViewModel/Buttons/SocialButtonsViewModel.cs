using System;
using System.Collections.Generic;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;

namespace Gardaria.Games.ViewModel.Buttons
{
    /// <summary>
    /// A row of social network buttons, for signing in or for sharing; a tap hands its network to
    /// the action given at construction. Networks are shown unless switched off.
    /// </summary>
    public class SocialButtonsViewModel
    {
        private readonly Action<SocialNetworks> _action;

        public SocialButtonsViewModel(Action<SocialNetworks> action)
        {
            _action = action;
        }

        public bool FacebookVisible { get; set; } = true;
        public bool GoogleVisible { get; set; } = true;
        public bool TwitterVisible { get; set; } = true;
        public bool YahooVisible { get; set; } = true;
        public bool TfdVisible { get; set; } = true;
        public bool NativeVisible { get; set; } = true;

        /// <summary>
        /// Built on every read from the visibility flags, in a fixed order.
        /// </summary>
        public IList<IButton> Buttons
        {
            get
            {
                var buttons = new List<IButton>();
                Add(buttons, FacebookVisible, SocialNetworks.Facebook, "share_facebook", GardariaResources.Images.FacebookIcon);
                Add(buttons, GoogleVisible, SocialNetworks.Google, "share_google", GardariaResources.Images.GoogleIcon);
                Add(buttons, TwitterVisible, SocialNetworks.Twitter, "share_twitter", GardariaResources.Images.TwitterIcon);
                Add(buttons, YahooVisible, SocialNetworks.Yahoo, "share_yahoo", GardariaResources.Images.YahooIcon);
                Add(buttons, TfdVisible, SocialNetworks.Tfd, "share_tfd", GardariaResources.Images.TfdFriendsIcon);
                Add(buttons, NativeVisible, SocialNetworks.Native, "share_other", GardariaResources.Images.ShareIcon);
                return buttons;
            }
        }

        /// <summary>
        /// Shows only the networks the player has not shared to yet.
        /// </summary>
        public void SetShareButtons(MyPlayerInfo.ShareStatuses shared)
        {
            FacebookVisible = !shared.HasFlag(MyPlayerInfo.ShareStatuses.Facebook);
            GoogleVisible = !shared.HasFlag(MyPlayerInfo.ShareStatuses.GooglePlus);
            TwitterVisible = !shared.HasFlag(MyPlayerInfo.ShareStatuses.Twitter);
        }

        private void Add(List<IButton> buttons, bool visible, SocialNetworks network, string title, string image)
        {
            if (visible)
                buttons.Add(new MenuButtonViewModel(GardariaResources.Current.GetString(title), null, GardariaResources.Current.GetImageSource(image), false, () => _action(network)));
        }
    }
}
