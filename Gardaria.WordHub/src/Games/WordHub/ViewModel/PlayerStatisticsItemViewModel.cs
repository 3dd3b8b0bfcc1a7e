/*
 * Holds one label and value row of a player statistics list, with an optional separator and click
 * command. The text properties raise PropertyChanged only on a real change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class PlayerStatisticsItemViewModel : INotifyPropertyChanged
    {
        private string _text;
        private string _value;
        /// <summary>
        /// New rows show a separator unless it is turned off.
        /// </summary>
        private bool _showSeparator = true;

        public PlayerStatisticsItemViewModel()
        {
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;
                _text = value;
                OnPropertyChanged();
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                _value = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSeparator
        {
            get { return _showSeparator; }
            set
            {
                if (value.Equals(_showSeparator))
                    return;
                _showSeparator = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain property with no change notification, so it must be set before the view binds.
        /// </summary>
        public ICommand ClickCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
