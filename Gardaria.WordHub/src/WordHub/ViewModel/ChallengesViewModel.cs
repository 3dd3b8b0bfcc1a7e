/*
 * Represents one row in a challenges list: either the fixed random-opponent entry or an invitation
 * from or to a player, built only through the two factory methods. The factories fill the title,
 * avatar, section, ids and an ActionButtonViewModel whose click runs OnActionClick. That method
 * starts an online game with the opponent, or a random game, through the WordHubGameFlow resolved
 * from TinyIoC. Property setters raise PropertyChanged only on real changes, and Update raises it
 * for the computed Description so bound views refresh the elapsed-time text.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Graphics.Drawables;
using Gardaria.Common.Responses;
using Gardaria.Commons.Utilities;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Annotations;
using Gardaria.WordHub.Common;
using TinyIoC;

namespace Gardaria.WordHub.ViewModel
{
    public class ChallengesViewModel : IButton, INotifyPropertyChanged
    {
        /// <summary>
        /// Sentinel id for the random entry. It also serves as that entry's Order, the lowest int
        /// value, and its Uid "i-2147483648".
        /// </summary>
        public const int RandomGameId = int.MinValue;

        private readonly GameManager _gameManager;
        private GameInfo _gameInfo;
        private int _gameId;
        private string _title;
        private string _duration;
        private string _avatarUrl;
        private string _durationText;
        private bool _isVisible;
        private bool _isActionButtonVisible;
        private bool _showIcon;
        private string _icon;
        private DateTime _createdDateTime;

        public Drawable Image => null;
        public string BadgeIcon { get; private set; }
        public bool IsExpandable => false;
        public int? Number { get; private set; }
        public ActionButtonViewModel ActionButton { get; set; }

        public bool RandomGame => Id == RandomGameId;
        

        /// <summary>
        /// Private so instances come only from the factories; every row starts visible.
        /// </summary>
        private ChallengesViewModel()
        {
            IsVisible = true;
        }

        /// <summary>
        /// Has no Opponent or Lang, so OnActionClick starts a random game, OnClick does nothing and
        /// Description shows the "game_randomRound" text.
        /// </summary>
        public static ChallengesViewModel CreateRandomChallenge()
        {
            var result = new ChallengesViewModel();
            result.AvatarUrl = GardariaResources.Images.RandomOpponent;
            result.Title = GardariaResources.Current.GetString("game_randomText");
            result.ActionButton = new ActionButtonViewModel();
            result.ActionButton.IsVisible = true;
            result.ActionButton.Title = GardariaResources.Current.GetString("games_play");
            result.ActionButton.ButtonType = ActionButtonViewModel.ActionButtonType.Play;
            result.ActionButton.ClickCommand = result.OnActionClick;
            result.Section = Sections.Random;
            result.Id = RandomGameId;
            result.Order = RandomGameId;
            result.Uid = "i" + RandomGameId;
            return result;
        }

        public static ChallengesViewModel CreateInvitation(InvitationInfo invitationInfo)
        {
            var result = new ChallengesViewModel();
            result.Opponent = invitationInfo.Opponent;
            result.Lang = invitationInfo.Lang;
            result.AvatarUrl = result.Opponent.AvatarUrl;
            result.Title = invitationInfo.Opponent.Name;
            // Outgoing invitations go to the New section and incoming ones to Random.
            result.Section = invitationInfo.Outgoing ? Sections.New : Sections.Random;
            
            var button = new ActionButtonViewModel();
            // Sets IsInvited on the PlayerInfo object passed in, which the invitation also holds,
            // before handing it to the button.
            invitationInfo.Opponent.IsInvited = invitationInfo.Outgoing;
            button.SetPlayerInfo(invitationInfo.Opponent);
            result.ActionButton = button;
            result.Icon = ResourceHelper.GetIconByFriendRank(invitationInfo.Opponent.FriendRank);

            result.ActionButton.ClickCommand = result.OnActionClick;
            result.Id = invitationInfo.Opponent.Id;
            result.Uid = MenuButtonViewModel.GetUid(invitationInfo);
            // Orders invitations by their creation Unix timestamp, cast to int.
            result.Order = (int)invitationInfo.CreatedDateTime.GetUnixTimestamp();
            // Kept so that Description can recompute the elapsed-time text on each read.
            result._createdDateTime = invitationInfo.CreatedDateTime;
            return result;
        }

        public string Lang { get; private set; }

        /// <summary>
        /// The game flow is resolved from the container on each click rather than stored.
        /// </summary>
        public void OnActionClick()
        {
            var gameFlow = TinyIoCContainer.Current.Resolve<WordHubGameFlow>();
            if (Opponent != null)
            {
                gameFlow.StartOnline(Opponent.Id, Lang);
            }
            else
            {
                gameFlow.StartRandom();
            }
        }

        /// <summary>
        /// Tapping the row opens player statistics only for invitations, never for the random
        /// entry.
        /// </summary>
        public void OnClick()
        {
            if (!RandomGame && Opponent != null)
            {
                var gameFlow = TinyIoCContainer.Current.Resolve<WordHubGameFlow>();
                gameFlow.ShowPlayerStatistics(Opponent);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title)
                    return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Description
        {
            get
            {
                if (Opponent != null)
                {
                    var time = _createdDateTime.GetDurationText();
                    // A flag image tag is prefixed only when the invitation's language is set and
                    // differs from the player's preferred game language.
                    if (!string.IsNullOrWhiteSpace(Lang) &&
                        Lang != AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang)
                    {
                        time = GardariaResources.Current.GetImg(GardariaResources.Images.Flag(Lang)) + time;
                    }
                    return time;
                }
                return GardariaResources.Current.GetString("game_randomRound");
            }
        }

        public string AvatarUrl
        {
            get { return _avatarUrl; }
            set
            {
                if (value == _avatarUrl)
                    return;
                _avatarUrl = value;
                OnPropertyChanged(nameof(AvatarUrl));
            }
        }

        public int Order { get; private set; }

        public string Icon
        {
            get { return _icon; }
            private set
            {
                if (value == _icon)
                    return;
                _icon = value;
                OnPropertyChanged(nameof(Icon));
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
                OnPropertyChanged(nameof(ShowIcon));
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value.Equals(_isVisible))
                    return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public PlayerInfo Opponent { get; private set; }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public Sections Section { get; private set; }
        public int Id { get; private set; }
        public string Uid { get; private set; }

        /// <summary>
        /// Only re-announces Description, so bindings read a fresh elapsed time; the other values
        /// stay as the factory set them.
        /// </summary>
        public void Update(InvitationInfo invitation)
        {
            OnPropertyChanged(nameof(Description));
        }
    }
}
