/*
 * Backs an action button shown for a player or a challenge: its title, enabled and visible state,
 * click action, color style and optional language flag. Changing ButtonType recomputes Style from
 * the resource colors for that type. SetPlayerInfo derives the whole button state from a
 * PlayerInfo, and SetLanguageChallenge sets up a challenge in a given language. Settable
 * properties raise PropertyChanged only when the value really changes. The static Create overloads
 * build a ready button from a player, a friend, or an explicit title and type.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.WordHub.Common;
using Color = Android.Graphics.Color;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class ActionButtonViewModel : INotifyPropertyChanged
    {
        private string _description;
        private string _title;
        private bool _isVisible;
        private bool _isEnabled;
        private Action _clickAction;
        private ActionButtonType _buttonType;
        private string _lang;
        private bool _showLang;
        /// <summary>
        /// Immutable set of three colors, built only from resource lookups for a button type.
        /// </summary>
        public struct ButtonStyleInfo
        {
            /// <summary>
            /// Computed once, when the struct is first used.
            /// </summary>
            public static readonly ButtonStyleInfo Default = CreateButtonStyleInfo(ActionButtonType.Action);

            public static ButtonStyleInfo CreateButtonStyleInfo(ActionButtonType buttonType)
            {
                return new ButtonStyleInfo(
                    GardariaResources.Colors.GetActionForegroundColor(buttonType),
                    GardariaResources.Colors.GetActionColor(buttonType),
                    GardariaResources.Colors.GetBorderColor(buttonType)
                );
            }
            public ButtonStyleInfo(Color foreground, Color background, Color border)
                : this()
            {
                Foreground = foreground;
                Background = background;
                Border = border;
            }

            public Color Foreground { get; private set; }
            public Color Background { get; private set; }
            public Color Border { get; private set; }
        }

        /// <summary>
        /// The aliases share values with earlier members, so Primary, Success and Play are one
        /// value, and switching between them raises no change.
        /// </summary>
        public enum ActionButtonType : byte
        {
            Unknown,
            Waiting,
            Play,
            Challenge,
            Gray,
            Action,
            Challenged,
            White,
            Block,
            Coins,
            DarkBlue,
            Primary = Play,
            Secondary = Challenge,
            Success = Play,
            Decline = Block,
            Dark = DarkBlue,
            Minor = Gray,
            TransparetnGrey = Block,
            CREATE_GAME_BUTTON = Action,
            CLOSE_BUTTON = Gray
        }

        /// <summary>
        /// Set only by the ButtonType setter.
        /// </summary>
        public ButtonStyleInfo Style { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The field starts as Unknown (0), so setting Action here counts as a change and fills
        /// Style. Without this, Style would stay the default struct.
        /// </summary>
        public ActionButtonViewModel()
        {
            IsVisible = true;
            IsEnabled = true;
            ButtonType = ActionButtonType.Action;
        }

        public Action ClickCommand { get; set; }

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

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value.Equals(_isEnabled))
                    return;
                _isEnabled = value;
                OnPropertyChanged();
            }
        }

        public ActionButtonType ButtonType
        {
            get { return _buttonType; }
            set
            {
                if (value.Equals(_buttonType))
                    return;
                _buttonType = value;
                // Style is recomputed before the notification, so listeners reacting to ButtonType
                // already see the new colors.
                Style = ButtonStyleInfo.CreateButtonStyleInfo(_buttonType);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed on every read and never announced through PropertyChanged. It is null without a
        /// language, or when player data hides that language and SetLanguageChallenge did not force
        /// it.
        /// </summary>
        public string Flag
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_lang))
                    return null;
                if (!AppEnvironment.PlayerData.ShowLang(_lang) && !_showLang)
                    return null;
                return GardariaResources.Images.FlagCircle(_lang);
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every call first resets enabled, visible and language state, so the result does not
        /// depend on the earlier player. The checks are ordered: waiting games win over active
        /// games, which win over a pending invite.
        /// </summary>
        public void SetPlayerInfo(PlayerInfo playerInfo)
        {
            IsEnabled = true;
            IsVisible = true;
            _lang = null;
            _showLang = false;
            // The local player gets no button: it is hidden, and ButtonType and Title keep their
            // earlier values.
            if(playerInfo.Me)
            {
                IsVisible = false;
                return;
            }
            if(playerInfo.HasOnlyWaitingGames)
            {
                ButtonType = ActionButtonType.Waiting;
                Title = GardariaResources.Current.GetString("playerInfo_waiting");
            }
            else if(playerInfo.HasActiveGames)
            {
                ButtonType = ActionButtonType.Play;
                Title = GardariaResources.Current.GetString("playerInfo_play");
                // Only the active-games case carries a language, and it still depends on player
                // data in Flag.
                _lang = playerInfo.InvitationLang;
            }
            else if(playerInfo.IsInvited)
            {
                IsEnabled = false;
                ButtonType = ActionButtonType.Challenged;
                Title = GardariaResources.Current.GetString("playerInfo_invited");
            }
            else
            {
                ButtonType = ActionButtonType.Challenge;
                Title = GardariaResources.Current.GetString("playerInfo_invite");
            }
        }

        /// <summary>
        /// Forces the flag to show for this language whatever the player's settings, until
        /// SetPlayerInfo resets it.
        /// </summary>
        public void SetLanguageChallenge(string title, string lang)
        {
            ButtonType = ActionButtonType.Challenge;
            Title = title;
            _lang = lang;
            _showLang = true;
        }

        public static ActionButtonViewModel Create(PlayerInfo playerInfo)
        {
            var result = new ActionButtonViewModel();
            result.SetPlayerInfo(playerInfo);
            return result;
        }

        public static ActionButtonViewModel Create(WordHubFriend friend, Action onClick)
        {
            // A friend without a positive player id gets a plain invite button instead of
            // player-derived state.
            if (friend.Player.Id > 0)
            {
                var result = new ActionButtonViewModel();
                result.SetPlayerInfo(friend.Player);
                result.ClickCommand = onClick;
                return result;
            }
            return Create(GardariaResources.Current.GetString("playerInfo_invite"), ActionButtonType.Challenge, onClick);
        }

        public static ActionButtonViewModel Create(string title, ActionButtonType buttonType, Action onClick)
        {
            return new ActionButtonViewModel
            {
                ClickCommand = onClick,
                IsEnabled = true,
                IsVisible = true,
                ButtonType = buttonType,
                Title = title
            };
        }
    }
}
