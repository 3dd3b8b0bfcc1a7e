/*
 * Drives a find-in-page bar. Two bindable properties push their new values straight into named
 * child elements, and three tap handlers pass taps from the markup on to public delegate fields.
 * Setting Text rewrites the SearchWord label. Setting MatchesCount dims and disables the next,
 * previous and search-word elements whenever the count is zero or less. The panel keeps no state
 * of its own beyond the bindable values, so callers drive it through bindings and by attaching
 * handlers.
 */
using System;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public partial class FindInPagePanel : UserControl
    {
        /// <summary>
        /// These are plain delegate fields, not events, so callers assign or combine handlers
        /// directly. Each handler is raised with the panel as sender and the original tap
        /// arguments.
        /// </summary>
        public EventHandler CloseTapped;
        public EventHandler PreviousTapped;
        public EventHandler NextTapped;
        
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create<FindInPagePanel, string>(p => p.Text, default(string), BindingMode.OneWay, null,
                                                             (x, oldValue, newValue) =>
                                                             ((FindInPagePanel)x).FindByViewPrivate<Label>("SearchWord").Text = newValue);
        /// <summary>
        /// Both controls and the label share one on/off state. For example, a count of 3 gives
        /// opacity 1 and enabled, while 0 or -1 gives opacity 0.40 and disabled.
        /// </summary>
        public static readonly BindableProperty MatchesCountProperty =
           BindableProperty.Create<FindInPagePanel, int>(p => p.MatchesCount, 0, BindingMode.OneWay, null,
                                                         (x, oldValue, newValue) =>
                                                         {
                                                             var panel = (FindInPagePanel)x;
                                                             var hasMatches = newValue > 0;
                                                             var opacity = hasMatches ? 1 : 0.40;

                                                             // The controls are cast to VisualElement so that all
                                                             // three get Opacity and IsEnabled set in the same
                                                             // way.
                                                             var goToNextImageButton = (VisualElement)panel.FindByViewPrivate<Image>("GoToNextImageButton");
                                                             goToNextImageButton.Opacity = opacity;
                                                             goToNextImageButton.IsEnabled = hasMatches;

                                                             var goToPrevImageButton = (VisualElement)panel.FindByViewPrivate<Image>("GoToPrevImageButton");
                                                             goToPrevImageButton.Opacity = opacity;
                                                             goToPrevImageButton.IsEnabled = hasMatches;

                                                             var searchWordLabel = (VisualElement)panel.FindByViewPrivate<Label>("SearchWord");
                                                             searchWordLabel.Opacity = opacity;
                                                             searchWordLabel.IsEnabled = hasMatches;
                                                         });
        
        public FindInPagePanel()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public int MatchesCount
        {
            get { return (int)GetValue(MatchesCountProperty); }
            set { SetValue(MatchesCountProperty, value); }
        }

        private void ShowPrevious_OnTapped(object sender, EventArgs e)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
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
