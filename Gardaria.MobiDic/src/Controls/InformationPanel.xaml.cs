/*
 * Drives a tappable caption panel. The Text bindable property writes straight into the
 * PanelCaption label. Taps handled by Panel_OnTapped are passed on through the PanelTapped
 * delegate field. Assigning PanelStyle recolours the background and the caption.
 */
using System;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public partial class InformationPanel : UserControl
    {
        public EventHandler PanelTapped;

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create<InformationPanel, string>(p => p.Text, default(string), BindingMode.OneWay, null,
                                                              (x, oldValue, newValue) =>
                                                              ((InformationPanel)x).FindByViewPrivate<Label>("PanelCaption").Text =
                                                              newValue);
        
        /// <summary>
        /// This is the backing field for PanelStyle. Colours are applied only in its setter, so the
        /// panel keeps the colours from the markup until PanelStyle is first assigned.
        /// </summary>
        private InformationPanelStyle _panelStyle;

        public InformationPanel()
        {
            InitializeComponent();

            HasShadow = false;
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected string PanelBackgroundColorGeneral
        {
            // The neutral background grey differs by platform: iOS gets DEDEDE, and every other
            // platform gets D1D1D1.
            get { return Device.OS == TargetPlatform.iOS ? "DEDEDE" : "D1D1D1"; }
        }

        public InformationPanelStyle PanelStyle
        {
            get { return _panelStyle; }
            set
            {
                _panelStyle = value;
                // Important gets a reddish background and darker caption text. Any other style
                // value falls back to the platform grey and a lighter caption.
                OuterLayout.BackgroundColor = _panelStyle == InformationPanelStyle.Important
                                                  ? Color.FromHex("FF9C9C")
                                                  : Color.FromHex(PanelBackgroundColorGeneral);

                PanelCaption.TextColor = _panelStyle == InformationPanelStyle.Important
                                             ? Color.FromHex("595959")
                                             : Color.FromHex("828282");
            }
        }

        private void Panel_OnTapped(object sender, EventArgs e)
        {
            // The handler is copied to a local first, so a concurrent unsubscribe between the null
            // check and the call cannot cause a null invocation.
            var handler = PanelTapped;
            if (handler != null)
                handler(this, e);
        }
    }
}
