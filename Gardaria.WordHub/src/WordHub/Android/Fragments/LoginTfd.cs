/*
 * Shows a login/registration form bound to LoginTfdViewModel and keeps the two in sync.
 * OnCreateView inflates the layout once and caches the widgets, so later calls return the same
 * view. ViewWillAppear copies the view-model values into the fields, attaches the handlers and
 * applies the current mode. ViewDidDisappear hides the keyboard and detaches the same handlers, so
 * each appear/disappear pair leaves no duplicate subscriptions. Typing writes straight into the
 * view model, and switching the radio group flips LoginMode and re-lays out the form.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Util;
using Gardaria.Games.ViewModel.Screens;
using Android.Content;
using Android.Graphics;
using System.Linq;
using Android.Text;

namespace Gardaria.WordHub.Android.Fragments
{
	public class LoginTfd : BaseFragment<LoginTfdViewModel>
	{
		View _view;

		EditText _loginText;
		EditText _passwordText;
		Button _forgotPassword;

		RadioButton _loginButton;
		RadioButton _registerButton;
		Button _submitButton;
		EditText _nameText;

		RadioGroup _radioGroup;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (_view == null) {
				_view = inflater.Inflate (Resource.Layout.LayoutTfdLogin, container, false);

				// State sets are matched in order, so an enabled and checked radio button gets
				// white text, and every other state falls through to the wildcard and gets blue
				// (52, 152, 219).
				var colorList = new ColorStateList (
					new[] 
            {
                new[] { global::Android.Resource.Attribute.StateEnabled, global::Android.Resource.Attribute.StateChecked },
                StateSet.WildCard.ToArray ()
            },
					new[] 
            {
						Color.White.ToArgb (),
						new Color (52, 152, 219).ToArgb ()
            }
				);

				_radioGroup = _view.FindViewById<RadioGroup> (Resource.Id.radioGroup);

				_loginButton = _view.FindViewById<RadioButton> (Resource.Id.buttonLogin);
				_loginButton.SetTextColor (colorList);
				_registerButton = _view.FindViewById<RadioButton> (Resource.Id.buttonRegister);
				_registerButton.SetTextColor (colorList);

				_nameText = _view.FindViewById<EditText> (Resource.Id.editTextName);

				_loginText = _view.FindViewById<EditText> (Resource.Id.editTextEmail);
				_passwordText = _view.FindViewById<EditText> (Resource.Id.editTextPassword);

				_submitButton = _view.FindViewById<Button> (Resource.Id.buttonSubmit);
				_forgotPassword = _view.FindViewById<Button> (Resource.Id.forgotPasswordButton);
			}

			return _view;
		}

		protected override void ViewWillAppear ()
		{
			base.ViewWillAppear ();

			// The fields are filled before TextChanged is attached, so the initial fill does not
			// write the values back into the view model.
			_nameText.Text = ViewModel.Name;
			_loginText.Text = ViewModel.Email;
			_passwordText.Text = ViewModel.Password;

			_passwordText.EditorAction += Text_EditorAction;
			_nameText.TextChanged += TextChanged;
			_loginText.TextChanged += TextChanged;
			_passwordText.TextChanged += TextChanged;

			_forgotPassword.Click += ForgotPassword_Click;
			_submitButton.Click += SubmitButton_Click;

			_radioGroup.CheckedChange += LoginMode_CheckedChange;

			// Runs after CheckedChange is attached, so checking a radio button here can raise
			// LoginMode_CheckedChange, which writes LoginMode back and applies the mode again.
			ChangeMode ();
		}

		/// <summary>
		/// Any editor action on the password field goes through the normal submit path, which still
		/// checks CanSubmit.
		/// </summary>
		void Text_EditorAction (object sender, TextView.EditorActionEventArgs e)
		{
			if (sender == _passwordText) {
				SubmitButton_Click (_submitButton, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Login mode hides the name field and shows forgot-password; register mode does the
		/// reverse. Button text and enabled state are re-read from the view model in both cases.
		/// </summary>
		void ChangeMode ()
		{
			if (ViewModel.LoginMode) {
				_loginButton.Checked = true;
				_nameText.Visibility = ViewStates.Gone;
				_loginText.Visibility = ViewStates.Visible;
				_passwordText.Visibility = ViewStates.Visible;
				_forgotPassword.Visibility = ViewStates.Visible;
			} else {
				_registerButton.Checked = true;
				_nameText.Visibility = ViewStates.Visible;
				_loginText.Visibility = ViewStates.Visible;
				_passwordText.Visibility = ViewStates.Visible;
				_forgotPassword.Visibility = ViewStates.Gone;
			}
			_submitButton.Text = ViewModel.SubmitButtonText;
			_submitButton.Enabled = ViewModel.CanSubmit;
		}

		protected override void ViewDidDisappear ()
		{
			base.ViewDidDisappear ();

			HideKeyboard ();

			_passwordText.EditorAction -= Text_EditorAction;
			_nameText.TextChanged -= TextChanged;
			_loginText.TextChanged -= TextChanged;
			_passwordText.TextChanged -= TextChanged;

			_forgotPassword.Click -= ForgotPassword_Click;
			_submitButton.Click -= SubmitButton_Click;
			_radioGroup.CheckedChange -= LoginMode_CheckedChange;
		}

		private void ForgotPassword_Click(object sender, System.EventArgs e)
		{
			ViewModel.OnForgotPassword ();
		}

		private void SubmitButton_Click (object sender, System.EventArgs e)
		{
			if (ViewModel.CanSubmit) {
				ViewModel.OnSubmit ();
			}
		}

		private void HideKeyboard ()
		{
			if (Activity.Window.DecorView != null) {
				var imm = (InputMethodManager)Activity.GetSystemService (Context.InputMethodService);
				imm.HideSoftInputFromWindow (Activity.Window.DecorView.WindowToken, 0);
			}
		}

		/// <summary>
		/// One handler serves all three fields, and sender picks the view-model property to update.
		/// Submit is re-enabled or disabled on every keystroke.
		/// </summary>
		private void TextChanged (object sender, TextChangedEventArgs e)
		{
			if (sender == _loginText) {
				ViewModel.Email = _loginText.Text;
			} else if (sender == _passwordText) {
				ViewModel.Password = _passwordText.Text;
			} else if (sender == _nameText) {
				ViewModel.Name = _nameText.Text;
			}

			_submitButton.Enabled = ViewModel.CanSubmit;
		}

		void LoginMode_CheckedChange (object sender, RadioGroup.CheckedChangeEventArgs e)
		{
			// Any checked id other than the login button, such as the register button, means
			// register mode.
			ViewModel.LoginMode = e.CheckedId == Resource.Id.buttonLogin;
			ChangeMode ();
		}
	}
}
