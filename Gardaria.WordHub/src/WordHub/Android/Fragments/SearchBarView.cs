/*
 * Drives a search bar made of views found in a supplied layout: a label, an edit field, and search
 * and cancel buttons. The search button and the keyboard's Search action follow the same path:
 * copy the edit text into SearchText, expand, hide the keyboard, then raise SearchClicked. Cancel
 * collapses the bar, which clears both the text and SearchText, hides the label and cancel button,
 * and raises Collapsed. Expand and Collapse post their view changes through
 * DeviceHelper.RunOnUiThread but raise their events outside the posted action. OnDestroy unhooks
 * every handler and disposes the views, leaving the view fields null.
 */
using System;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Gardaria.CommonShared;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.Games.WordHub.ViewModel.Buttons;

namespace Gardaria.WordHub.Android.Fragments
{
    /// <summary>
    /// Search bar view.
    /// </summary>
    public class SearchBarView
    {
        /// <summary>
        /// Used only to find the focused view and the input method service when hiding the
        /// keyboard. OnDestroy sets it to null.
        /// </summary>
        private Activity _activity;

        private global::Android.Widget.TextView _textView;
        
        private Button _searchButton;
        private Button _cancelButton;
        
        private EditText _searchEdit;
        /// <summary>
        /// Occurs when collapsed.
        /// </summary>
        public event EventHandler Collapsed;
        /// <summary>
        /// Occurs when expanded.
        /// </summary>
        public event EventHandler Expanded;
        /// <summary>
        /// Occurs when search clicked.
        /// </summary>
        public event EventHandler SearchClicked;
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Gardaria.WordHub.Android.Fragments.SearchBarView"/> class.
        /// </summary>
        /// <param name="activity">Activity.</param>
        /// <param name="view">View.</param>
        /// <param name="viewModel">View model.</param>
        public SearchBarView(Activity activity, View view, NewGameMenuViewModel viewModel)
        {
            _activity = activity;
            _textView = view.FindViewById<TextView>(Resource.Id.find_search_text);
            _searchEdit = view.FindViewById<EditText>(Resource.Id.find_search_edit);
            _searchEdit.EditorAction += SearchEdit_EditorAction;
            _searchEdit.FocusChange += SearchEdit_FocusChange;
            _searchButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.find_search_button);
            _searchButton.Click += SearchButton_Click;
            _searchButton.SetButtonStyle(ActionButtonViewModel.ActionButtonType.CREATE_GAME_BUTTON);
            _cancelButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.find_search_cancel_button);
            _cancelButton.Click += CancelButton_Click;
            _cancelButton.SetButtonStyle(ActionButtonViewModel.ActionButtonType.CLOSE_BUTTON);
        }

        private void SearchEdit_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                return;
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Collapse();
        }

        private void SearchEdit_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other editor actions, such as Done or Next, are left unhandled so their default
            // behaviour applies. Marking Search as handled stops default processing for it.
            if (e.ActionId != ImeAction.Search)
            {
                return;
            }
            e.Handled = true;
            SearchButton_Click(sender, EventArgs.Empty);
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            // SearchText is set before SearchClicked is raised, so handlers read the query that
            // was just entered.
            SearchText = _searchEdit.Text;
            Expand();
            HideKeyboard();
            SearchClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText { get; set; }

        /// <summary>
        /// Collapse this instance.
        /// </summary>
        public void Collapse()
        {
            DeviceHelper.RunOnUiThread(() =>
            {
                // Clears the field and the stored query together, so a later SearchText read
                // returns an empty string.
                SearchText = _searchEdit.Text = "";
                _textView.Visibility = ViewStates.Gone;
                _cancelButton.Visibility = ViewStates.Gone;
                _searchEdit.ClearFocus();
                HideKeyboard();
            });
            // Raised on the calling thread right after the view changes are posted, not from
            // inside the posted action.
            Collapsed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Expand this instance.
        /// </summary>
        public void Expand()
        {
            DeviceHelper.RunOnUiThread(() =>
            {
                _textView.Visibility = ViewStates.Visible;
                // Expand shows the search button as well as the label and cancel button.
                _searchButton.Visibility = ViewStates.Visible;
                _cancelButton.Visibility = ViewStates.Visible;
            });
			Expanded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        public void HideKeyboard()
        {
            if (_activity.CurrentFocus == null)
            {
                return;
            }
            var imm = (InputMethodManager)_activity.GetSystemService(global::Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(_activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        public void OnDestroy()
        {
            // Handlers are removed before each view is disposed, so the Java widgets no longer
            // reference this object. The null checks make a second call harmless.
            _activity = null;
            _textView?.Dispose();
            _textView = null;
            if (_searchEdit != null)
            {
                _searchEdit.EditorAction -= SearchEdit_EditorAction;
                _searchEdit.FocusChange -= SearchEdit_FocusChange;
                _searchEdit.Dispose();
                _searchEdit = null;
            }
            if (_searchButton != null)
            {
                _searchButton.Click -= SearchButton_Click;
                _searchButton.Dispose();
                _searchButton = null;
            }
            if (_cancelButton != null)
            {
                _cancelButton.Click -= CancelButton_Click;
                _cancelButton.Dispose();
                _cancelButton = null;
            }
        }
    }
    
}
