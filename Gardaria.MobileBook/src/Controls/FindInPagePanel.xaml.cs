/*
 * Mirrors two bindable values into the search panel's child views and turns taps on those views
 * into the panel's callbacks. Setting Text copies the new string to the SearchWord label, and
 * setting MatchesCount enables or dims the next, previous and word views together. The private tap
 * handlers forward to CloseTapped, PreviousTapped or NextTapped with the panel as sender.
 */
using System;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
    public partial class FindInPagePanel
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create<FindInPagePanel, string>(
            p => p.Text, null, BindingMode.OneWay, propertyChanged: OnTextChanged);
        
        /// <summary>
        /// The default is 0, and the change callback runs only when the value actually changes, so
        /// the default alone never runs OnMatchesCountChanged.
        /// </summary>
        public static readonly BindableProperty MatchesCountProperty = BindableProperty.Create<FindInPagePanel, int>(
            p => p.MatchesCount, 0, BindingMode.OneWay, propertyChanged: OnMatchesCountChanged);

        private static void OnTextChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var control = (FindInPagePanel)bindable;
            // A null Text is passed to the label unchanged.
            control.FindByViewPrivate<Label>("SearchWord").Text = newValue;
        }
 
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnMatchesCountChanged(BindableObject bindable, int oldValue, int newValue)
        {
            var control = (FindInPagePanel)bindable;

            // Any positive count enables navigation, and zero or a negative count disables it; for
            // example 3 gives opacity 1 with enabled views, while 0 gives opacity 0.4 with
            // disabled views.
            var isEnabledState = newValue > 0;
            var opacity = isEnabledState ? 1 : 0.4;

            var nextImage = control.FindByViewPrivate<Image>("GoToNextImageButton");
            nextImage.Opacity = opacity;
            nextImage.IsEnabled = isEnabledState;
            var prevImage = control.FindByViewPrivate<Image>("GoToPrevImageButton");
            prevImage.Opacity = opacity;
            prevImage.IsEnabled = isEnabledState;
            var wordLabel = control.FindByViewPrivate<Label>("SearchWord");
            wordLabel.Opacity = opacity;
            wordLabel.IsEnabled = isEnabledState;
        }

        /// <summary>
        /// Gets or sets count of matches.
        /// </summary>
        public int MatchesCount
        {
            get { return (int)GetValue(MatchesCountProperty); }
            set { SetValue(MatchesCountProperty, value); }
        }

        public FindInPagePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occours when CloseBtn was tapped.
        /// </summary>
        public EventHandler CloseTapped;

        /// <summary>
        /// Occours when GoToPrevBtn was tapped.
        /// </summary>
        public EventHandler PreviousTapped;

        /// <summary>
        /// Occours when GoToNextBtn was tapped.
        /// </summary>
        public EventHandler NextTapped;

        /// <summary>
        /// Reading the field once into a local means the null check and the call use the same
        /// delegate even if it is cleared in between; the panel, not the tapped view, is the
        /// sender.
        /// </summary>
        private void ShowPrevious_OnTapped(object sender, EventArgs e)
        {
            var handler = PreviousTapped;
            if (handler != null)
                handler(this, e);
        }

        private void ShowNext_OnTapped(object sender, EventArgs e)
        {
            var handler = NextTapped;
            if (handler != null)
                handler(this, e);
        }

        private void Close_OnTapped(object sender, EventArgs e)
        {
            var handler = CloseTapped;
            if (handler != null)
                handler(this, e);
        }
    }
}
