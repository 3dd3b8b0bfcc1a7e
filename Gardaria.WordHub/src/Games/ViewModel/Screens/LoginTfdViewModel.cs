/*
 * Holds the state of a combined email sign-in and registration form. Every field change
 * revalidates the whole form and publishes per-field error texts and CanSubmit for the view.
 * Setting LoginMode switches the button caption and whether the name is checked, then revalidates.
 * OnSubmit revalidates, shows the global loading indicator, calls SignIn or RegisterAsync on the
 * resolved game flow, and clears the fields on success.
 */
using static Gardaria.Core.Infrastructure;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    public class LoginTfdViewModel : BaseNavigatingViewModel
    {
        private string _emailError;
        private string _passwordError;
        private string _nameError;
        private string _confirmPasswordError;

        private string _email;
        private string _password;
        private string _confirmPassword;
        private string _name;
        private bool _loginMode;
        private string _submitButtonText;
        private bool _canSubmit;

        public string Email
        {
            get { return _email; }
            set
            {
                // Each field setter runs OnValidate before raising its own change, so error texts
                // and CanSubmit follow every keystroke.
                if (_email == value) return;
                _email = value;
                OnValidate();
                OnPropertyChanged("Email");
            }
        }
        public string Password
        {
            get { return _password; }
            set 
            { 
                if (_password == value) return;
                _password = value;
                OnValidate();
                OnPropertyChanged("Password");
            }
        }
        public string Name 
        { 
            get { return _name; } 
            set 
            { 
                if (_name == value) return;
                _name = value;
                OnValidate();
                OnPropertyChanged("Name");
            } 
        }
        public string SubmitButtonText
        {
            get { return _submitButtonText; }
            set
            {
                if (_submitButtonText == value) return;
                _submitButtonText = value;
                OnPropertyChanged("SubmitButtonText");
            }
        }

        public LoginTfdViewModel()
        {
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
        }

        /// <summary>
        /// Every field is checked on every call, even untouched ones, so empty fields show their
        /// errors as soon as any field changes. It returns the new CanSubmit.
        /// </summary>
        public bool OnValidate()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                EmailError = "Email address is required.";
            }
            else 
            {
                var index = Email.IndexOf("@", System.StringComparison.Ordinal);
                if (index< 0 || Email.IndexOf(".", index, System.StringComparison.Ordinal)<0)
                {
                    EmailError = "Email is not correct.";
                }
                else
                {
                    EmailError = null;
                }
            }


            // The password needs at least 5 characters, and null counts as too short.
            if (Password == null || Password.Length < 5)
            {
                PasswordError = GardariaResources.Current.GetString("password_error");
            }
            else
            {
                PasswordError = null;
            }

            // The name is checked only when registering. It must be 2 to 32 characters inclusive,
            // so 1 or 33 characters fail.
            if (!LoginMode && (Name == null || (Name.Length < 2 || Name.Length > 32)))
            {
                NameError = GardariaResources.Current.GetString("name_error");
            }
            else
            {
                NameError = null;
            }

            CanSubmit = EmailError == null && PasswordError == null && NameError == null;
            return CanSubmit;
        }

        public void OnForgotPassword()
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowForgotPassword(Email);
        }

        /// <summary>
        /// Unlike the field setters, the error and CanSubmit setters raise a change even when the
        /// value is the same.
        /// </summary>
        public string EmailError
        {
            get { return _emailError; }
            protected set
            {
                _emailError = value;
                OnPropertyChanged("EmailError");
            }
        }

        public string PasswordError
        {
            get { return _passwordError; }
            protected set
            {
                _passwordError = value;
                OnPropertyChanged("PasswordError");
            }
        }

        public string NameError
        {
            get { return _nameError; }
            protected set
            {
                _nameError = value;
                OnPropertyChanged("NameError");
            }
        }

        public bool CanSubmit
        {
            get { return _canSubmit; }
            protected set
            {
                _canSubmit = value;
                OnPropertyChanged("CanSubmit");
            }
        }

        /// <summary>
        /// There is no equality guard, so every set reloads the caption and revalidates.
        /// </summary>
        public bool LoginMode
        {
            get { return _loginMode; }
            set
            {
                _loginMode = value;
                SubmitButtonText = GardariaResources.Current.GetString(value ? "newGame_login" : "newGame_register");
                OnValidate();
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The loading flag is cleared once the
        /// awaited sign-in or registration call returns.
        /// </summary>
        public async void OnSubmit()
        {
            if (OnValidate())
            {
                var gameFlow = TinyIoCContainer.Current.Resolve<WordHubGameFlow>();
                gameFlow.ViewManager.IsLoading = true;
                if (LoginMode)
                {
                    if (await gameFlow.SignIn(Email, Password))
                    {
                        // Clearing goes through the setters, so OnValidate runs again. The empty
                        // email then shows its required error and CanSubmit becomes false.
                        Name = "";
                        Email = "";
                        Password = "";
                    }
                }
                else
                {
                    if (await gameFlow.RegisterAsync(Name, Email, Password))
                    {
                        Name = "";
                        Email = "";
                        Password = "";
                    }
                }
                gameFlow.ViewManager.IsLoading = false;
            }
        }
    }
}
