/*
 * Shows a caption panel whose text follows a bindable Text value and whose colours follow the
 * chosen InformationPanelStyle, and reports taps through PanelTapped. Assigning PanelStyle
 * recolours the outer layout and the caption at once.
 */
using System;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
    public partial class InformationPanel
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create<InformationPanel, string>(
            p => p.Text, null, BindingMode.OneWay, propertyChanged: OnTextChanged);

        private static void OnTextChanged(BindableObject bindable, string oldValue, string newValue)
        {
            var control = (InformationPanel)bindable;
            control.FindByViewPrivate<Label>("PanelCaption").Text = newValue;
        }
 
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Occours when PanelContainer was tapped.
        /// </summary>
        public EventHandler PanelTapped;
        /// <summary>
        /// Until PanelStyle is assigned this reads General, the first enum value, while the views
        /// keep their initial colours.
        /// </summary>
        private InformationPanelStyle _panelStyle;

        public InformationPanel()
        {
            InitializeComponent();
            HasShadow = false;
        }

        protected string PanelBackgroundColorGeneral
        {
            get
            {
                // Used only for the background of styles other than Important.
                return Device.OS == TargetPlatform.iOS ? "DEDEDE" : "D1D1D1";
            }
        }

        public InformationPanelStyle PanelStyle
        {
            get { return _panelStyle; }
            set
            {
                _panelStyle = value;
                // Important gets a reddish background with darker caption text, and any other
                // value falls back to the platform grey with lighter text.
                OuterLayout.BackgroundColor = _panelStyle == InformationPanelStyle.Important ?
                    Color.FromHex("FF9C9C") : Color.FromHex(PanelBackgroundColorGeneral);                
                PanelCaption.TextColor = _panelStyle == InformationPanelStyle.Important ?
                    Color.FromHex("595959") : Color.FromHex("828282");
            }
        }
        private void Panel_OnTapped(object sender, EventArgs e)
        {
            // Same copy-then-check pattern, with the panel passed as sender.
            var handler = PanelTapped;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// It is a color-scheme of information panel.
    /// </summary>
    public enum InformationPanelStyle
    {
        General,
        Important
    }
}
