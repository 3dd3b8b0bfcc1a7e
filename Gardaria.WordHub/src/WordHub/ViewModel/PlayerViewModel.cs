/*
 * Keeps a bindable player panel in step with one PlayerInfo. The PlayerInfo setter moves the
 * ObjectChanged subscription to the new instance and then runs the parameterless refresh. That
 * refresh copies the name, avatar, rating text and flags into properties that raise
 * PropertyChanged only on a real change. The same refresh runs again whenever the current instance
 * raises ObjectChanged. Taps go through the game flow given to the constructor.
 */
using System.ComponentModel;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.WordHub.Annotations;

namespace Gardaria.WordHub.ViewModel
{
    /// <summary>
    /// Player panel. It mirrors PlayerInfo by listening to its ObjectChanged.
    /// </summary>
    public class PlayerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only in the constructor and used only by OnClick to open statistics.
        /// </summary>
        private WordHubGameFlow _gameFlow;
        private PlayerInfo _playerInfo;
        private string _text;
        private string _name;
        private bool _showAllAnswers;
        private string _avatarUrl;
        private bool _showPlayerInfo;

        public PlayerViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
        }

        public PlayerInfo PlayerInfo
        {
            get { return _playerInfo; }
            set
            {
                // This compares references, so assigning the same instance again neither
                // resubscribes nor refreshes; later changes on it arrive through ObjectChanged.
                if (_playerInfo == value)
                    return;
                // Unsubscribes from the old instance first, so it no longer updates this panel.
                if (_playerInfo != null)
                    _playerInfo.ObjectChanged -= PlayerInfo_ObjectChanged;
                _playerInfo = value;
                if (_playerInfo != null)
                    _playerInfo.ObjectChanged += PlayerInfo_ObjectChanged;

                // Refreshes immediately, including for null, which hides the panel.
                PlayerInfo_ObjectChanged();
            }
        }

        /// <summary>
        /// The event handler only forwards to the parameterless refresh, which the setter also
        /// calls directly.
        /// </summary>
        void PlayerInfo_ObjectChanged(object sender, System.EventArgs e)
        {
            PlayerInfo_ObjectChanged();
        }

        void PlayerInfo_ObjectChanged()
        {
            if (_playerInfo != null)
            {
                // This compares references with the signed-in player's object.
                Me = PlayerInfo == Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo;
                Name = _playerInfo.Name;
                // An exception in any step here is swallowed and skips the steps after it, so
                // ShowPlayerInfo then keeps its previous value.
                try
                {
                    // Id 0 turns on showing all answers.
                    ShowAllAnswers = _playerInfo.Id == 0;
                    AvatarUrl = _playerInfo.AvatarUrl;
                    // The label is a fixed English string, not a resource.
                    Text = "Rating: " + _playerInfo.Rating;
                    ShowPlayerInfo = true;
                }
                catch
                {
                }
            }
            else
            {
                // On null, the other fields keep their old values and only the panel is hidden.
                ShowPlayerInfo = false;
            }
        }

        /// <summary>
        /// Unlike the other displayed values, Me has a plain private setter and raises no
        /// PropertyChanged.
        /// </summary>
        public bool Me { get; private set; }
        
        /// <summary>
        /// Each setter below returns early on an equal value, so a refresh with unchanged data
        /// raises no events.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                if (value == _text)
                    return;
                _text = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                    return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public bool ShowAllAnswers
        {
            get { return _showAllAnswers; }
            set
            {
                if (value.Equals(_showAllAnswers))
                    return;
                _showAllAnswers = value;
                OnPropertyChanged();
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
                OnPropertyChanged();
            }
        }

        public bool ShowPlayerInfo
        {
            get { return _showPlayerInfo; }
            set
            {
                if (value.Equals(_showPlayerInfo))
                    return;
                _showPlayerInfo = value;
                OnPropertyChanged();
            }
        }

        public void OnClick()
        {
            // Statistics exist only for players with a positive Id.
            if (PlayerInfo != null && PlayerInfo.Id > 0)
                _gameFlow.ShowPlayerStatistics(PlayerInfo);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
