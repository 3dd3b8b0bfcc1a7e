/*
 * Bindable list row used for friends, ranked players and plain menu entries. Two static factories
 * build it from a WordHubFriend or a PlayerInfo and wire OnClick and the action button to
 * WordHubGameFlow, while the public constructor makes a static menu item with an action supplied
 * by the caller. The GetUid overloads prefix an id with a kind letter, so rows of different kinds
 * that share a numeric id still get distinct keys. GameViewModel uses the game overload for its
 * own Uid. Notifying setters raise PropertyChanged only on a real change, and the other properties
 * are set at creation.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Gardaria.Common.Responses;
using Gardaria.Connect;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Annotations;
using Gardaria.WordHub.Common;
using TinyIoC;
using Gardaria.Commons.Utilities;
using Android.Content.Res;
using Android.Graphics.Drawables.Shapes;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub;

namespace Gardaria.WordHub.ViewModel
{
    [System.Diagnostics.DebuggerDisplay("Title = {Title}, Uid = {Uid}")]
    public class MenuButtonViewModel : INotifyPropertyChanged, IButton
    {
        private string _title;
        private Drawable _image;
        private bool _isVisible;
        private bool _isExpandable;
        private string _description;
        private bool _isCheckable;
        private bool _isChecked;
        private bool _showIcon;

        #region Create

        /// <summary>
        /// Builds a friend row with the player's name, a rank icon, avatar, social badge and an
        /// invite button. The row is always visible, and its icon is always shown.
        /// </summary>
        public static IButton CreateButtonViewModel(WordHubFriend friend, int order = 0)
        {
            var viewModel = new MenuButtonViewModel()
            {
                Uid = GetUid(friend),
                Title = friend.Player.Name,
                Order = order,

            };
            // A description appears only when the last activity is known. It is an icon image
            // followed by the localized "last played" text with the elapsed time.
            if (friend.LastActivity.HasValue)
                viewModel.Description = GardariaResources.Current.GetImg(GardariaResources.Images.SmallIcon) + GardariaResources.Current.GetString("playerInfo_lastPlayed",
                    friend.LastActivity.Value.ToUniversalTime().GetDurationText());

            viewModel.ShowIcon = true;
            viewModel.Icon = ResourceHelper.GetIconByFriendRank(friend.Player.FriendRank);
            viewModel.Lang = friend.Player.PreferredGameLang;
            viewModel.AvatarUrl = friend.GetAvatarUrl();

            viewModel.ActionButton = ActionButtonViewModel.Create(friend, () =>
            {
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().OnInvitePlayer(friend);
            });
            viewModel.BadgeIcon = ResourceHelper.GetSocialBadge(friend.Player.SocialNetwork);
            viewModel.IsVisible = true;

            // Registered players, meaning those with a positive Id, open their statistics on
            // click. Others reuse the action button's click command instead.
            if (friend.Player.Id > 0)
                viewModel.ActionOnClick = () => TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowPlayerStatistics(friend.Player);
            else
                viewModel.ActionOnClick = viewModel.ActionButton.ClickCommand;

            return viewModel;
        }

        /// <summary>
        /// Builds a leaderboard or player row in which both Order and Number come from ListRank,
        /// falling back to 0 when it is null.
        /// </summary>
        public static IButton CreateButtonViewModel(PlayerInfo playerInfo, string description = null)
        {
            var viewModel = new MenuButtonViewModel();
            viewModel.Id = playerInfo.Id;
            viewModel.Uid = GetUid(playerInfo);

            viewModel.Order = playerInfo.ListRank ?? 0;
            viewModel.Title = playerInfo.Name;

            // An explicit description wins. Otherwise the rating is shown, and a rating of 0
            // becomes the localized "no rating" text.
            if (string.IsNullOrWhiteSpace(description))
                viewModel.Description = playerInfo.Rating == 0 ? GardariaResources.Current.GetString("statistics_no_rating") : playerInfo.Rating.ToString();
            else
                viewModel.Description = description;
            
            viewModel.AvatarUrl = playerInfo.AvatarUrl;

            // The player's own row gets the Me colour, and every other row gets a default Color
            // value.
            viewModel.Background = playerInfo.Me ? GardariaResources.Colors.Me : new Color();
            // Lang is null for the player's own row, so Flag never shows a flag there.
            viewModel.Lang = playerInfo.Me ? null : playerInfo.PreferredGameLang;
            viewModel.Number = playerInfo.ListRank ?? 0;
            viewModel.Icon = ResourceHelper.GetIconByFriendRank(playerInfo.FriendRank);

            // The icon is shown only for friend ranks 1 to 3. For example, ranks 0 and 4 both hide
            // it.
            viewModel.ShowIcon = playerInfo.FriendRank <= 3 && playerInfo.FriendRank > 0;
            // True when the friend rank equals the list position and an icon exists, for example
            // FriendRank 2 at ListRank 2, so the icon can stand in for the number.
            viewModel.ShowIconInNumber = playerInfo.FriendRank == viewModel.Number && !string.IsNullOrWhiteSpace(viewModel.Icon);
            viewModel.ActionButton = ActionButtonViewModel.Create(playerInfo);

            // Player info is refreshed and awaited before the statistics are shown, so the
            // statistics use the updated data.
            viewModel.ActionOnClick = async () =>
            {
                await TinyIoCContainer.Current.Resolve<GameManager>().RenewPlayerInfo(playerInfo);
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowPlayerStatistics(playerInfo);
            };

            // Replaces the click command given by Create. After the invitation completes, the same
            // playerInfo is passed back to the button.
            viewModel.ActionButton.ClickCommand = async () =>
            {
                await TinyIoCContainer.Current.Resolve<WordHubGameFlow>().OnInvitePlayer(playerInfo);
                viewModel.ActionButton.SetPlayerInfo(playerInfo);
            };
            return viewModel;
        }

        /// <summary>
        /// Adds "p" to the player Id, so Id 7 gives "p7". A null player gives just "p", because
        /// null concatenates as empty.
        /// </summary>
        public static string GetUid(PlayerInfo playerInfo)
        {
            return "p" + playerInfo?.Id;
        }

        public static string GetUid(WordHubFriend friend)
        {
            return "f" + friend?.Id;
        }

        public static string GetUid(int id)
        {
            return "m" + id;
        }

        public static string GetUid(GameInfo gameInfo)
        {
            return "g" + gameInfo?.Id;
        }

        /// <summary>
        /// Keyed by the opponent's player Id, so invitations from the same opponent share one Uid.
        /// A missing opponent gives "i".
        /// </summary>
        internal static string GetUid(InvitationInfo invitationInfo)
        {
            return "i" + invitationInfo?.Opponent?.Id;
        }

        #endregion

        /// <summary>
        /// Rows start visible. The setter is used here before anyone can subscribe, so no handler
        /// sees this change.
        /// </summary>
        private MenuButtonViewModel()
        {
            IsVisible = true;
        }

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised during construction.
        /// The defaults id -1 and order -1 give the Uid "m-1".
        /// </summary>
        public MenuButtonViewModel(string title, string description, Drawable image, bool isExpandable, Action action = null, bool isCheckable = false,
            Sections section = Sections.None, int order = -1, int id = -1) : this()
        {
            _title = title;
            _description = description;
            _image = image;
            _isExpandable = isExpandable;
            _isCheckable = isCheckable;
            ActionOnClick = action;
            Section = section;
            Order = order;
            Id = id;
            Uid = GetUid(id);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value == _description)
                    return;
                _description = value;
                OnPropertyChanged();
            }
        }

        public string AvatarUrl { get; private set; }

        public Drawable Image
        {
            get { return _image; }
            set
            {
                if (value == _image)
                    return;
                _image = value;
                OnPropertyChanged();
            }
        }

        public string BadgeIcon { get; private set; }

        public string Icon { get; private set; }

        /// <summary>
        /// Computed on each read and never announced. It returns a flag image only for a language
        /// that is set and differs from the player's preferred game language.
        /// </summary>
        public string Flag
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Lang) && Lang != AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang)
                    return GardariaResources.Images.Flag(Lang);
                return null;
            }
        }

        public bool ShowIcon
        {
            get { return _showIcon; }
            set
            {
                if (value == _showIcon)
                    return;
                _showIcon = value;
                OnPropertyChanged();
            }
        }

        public int? Number { get; private set; }

        public bool ShowIconInNumber { get; private set; }

        public ActionButtonViewModel ActionButton { get; private set; }

        /// <summary>
        /// Does nothing when no click action was supplied.
        /// </summary>
        public void OnClick()
        {
            if (ActionOnClick != null)
                ActionOnClick();
        }

        /// <summary>
        /// Does nothing when there is no action button or it has no command.
        /// </summary>
        public void OnActionClick()
        {
            if (ActionButton != null && ActionButton.ClickCommand != null)
                ActionButton.ClickCommand();
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value.Equals(_isVisible))
                    return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsCheckable
        {
            get { return _isCheckable; }
            set
            {
                if (value.Equals(_isCheckable))
                    return;
                _isCheckable = value;
                OnPropertyChanged();
            }
        }
    
        public bool IsExpandable
        {
            get { return _isExpandable; }
            set
            {
                if (value.Equals(_isExpandable))
                    return;
                _isExpandable = value;
                OnPropertyChanged();
            }
        }
  
        /// <summary>
        /// On a real change, bindings are notified first and then OnChecked receives the new value.
        /// Setting the same value again triggers neither.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value.Equals(_isChecked))
                    return;
                _isChecked = value;
                OnPropertyChanged();
                if (OnChecked != null)
                    OnChecked(value);
            }
        }
    
        public Action ActionOnClick { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public Sections Section { get; private set; }

        public int Id { get; private set; }

        public int Order { get; set; }

        public string Uid { get; set; }
    
        public bool HideAvatar { get; set; }

        public Action<bool> OnChecked { get; set; }

        public string Lang { get; private set; }


        public Color Background { get; private set; }
    }
}
