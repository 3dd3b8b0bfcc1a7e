/*
 * Holds the state of a shared message box and loading indicator: texts, the three button labels,
 * visibility, an alert text and a done action. The view binds to these properties, which raise
 * PropertyChanged only on a real change. Choosing a dialog button goes through
 * DialogResultCommand, which hides the box and passes the choice to OnDialogResult.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Gardaria.Common;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class UserInterfaceViewModel : INotifyPropertyChanged
    {
        private bool _isMessageBoxVisible;
        private string _text;
        private string _title;
        private string _buttonPositive;
        private string _buttonNeutral;
        private string _buttonNegative;
        private string _alertText;
        private bool _isLoading;
        private Action _doneButtonAction;

        public UserInterfaceViewModel()
        {
            // Hides the box before calling the handler, so a handler that opens a new message sets
            // it visible again and it stays shown.
            DialogResultCommand = new DelegateCommand<bool?>((b) =>
            {
                IsMessageBoxVisible = false;
                OnDialogResult?.Invoke(b);
            });
        }

        public ICommand DialogResultCommand { get; private set; }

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

        public string ButtonPositive
        {
            get { return _buttonPositive; }
            set
            {
                if (value == _buttonPositive)
                    return;
                _buttonPositive = value;
                OnPropertyChanged();
            }
        }

        public string ButtonNeutral
        {
            get { return _buttonNeutral; }
            set
            {
                if (value == _buttonNeutral)
                    return;
                _buttonNeutral = value;
                OnPropertyChanged();
            }
        }

        public string ButtonNegative
        {
            get { return _buttonNegative; }
            set
            {
                if (value == _buttonNegative)
                    return;
                _buttonNegative = value;
                OnPropertyChanged();
            }
        }

        public bool IsMessageBoxVisible
        {
            get { return _isMessageBoxVisible; }
            set
            {
                if (value.Equals(_isMessageBoxVisible))
                    return;
                _isMessageBoxVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (value.Equals(_isLoading))
                    return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Receives the nullable choice from DialogResultCommand; when unset, closing the box just
        /// hides it.
        /// </summary>
        public Action<bool?> OnDialogResult { get; set; }

        public string AlertText
        {
            get { return _alertText; }
            set
            {
                if (value == _alertText)
                    return;
                _alertText = value;
                OnPropertyChanged();
            }
        }

        public Action DoneButtonAction
        {
            get { return _doneButtonAction; }
            set
            {
                // Delegate equality compares method and target, so assigning an equal delegate
                // raises no notification.
                if (value == _doneButtonAction)
                    return;
                _doneButtonAction = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
