/*
 * Links a panel's caption, visibility and style to a view model that raises PropertyChanged on
 * every set, even when the value is the same. The panel subscribes to the model it is given and
 * drops the old one. On any change, and once on attach, it copies all three values from its
 * current model.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    /// <summary>
    /// What an InformationPanel shows: its caption, whether it is shown, and its colours.
    /// </summary>
    public class InformationPanelViewModel : INotifyPropertyChanged
    {
        private string _text;
        private bool _isVisible;
        private InformationPanelStyle _style;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return _text; }
            // There is no equality check, so setting the same value still notifies and refreshes
            // the panel.
            set { _text = value; OnPropertyChanged(nameof(Text)); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }

        public InformationPanelStyle Style
        {
            get { return _style; }
            set { _style = value; OnPropertyChanged(nameof(Style)); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public partial class InformationPanel
    {
        /// <summary>
        /// The property-changed callback passes both models, so Attach can drop the old
        /// subscription.
        /// </summary>
        public static readonly BindableProperty ViewModelProperty =
            BindableProperty.Create(nameof(ViewModel), typeof(InformationPanelViewModel), typeof(InformationPanel), null,
                propertyChanged: (b, o, n) => ((InformationPanel)b).Attach((InformationPanelViewModel)o, (InformationPanelViewModel)n));

        public InformationPanelViewModel ViewModel
        {
            get { return (InformationPanelViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Unsubscribing first keeps a replaced model from still driving this panel. The refresh
        /// runs right away. With a null model, the text becomes null, the panel hides and the style
        /// falls back to General.
        /// </summary>
        private void Attach(InformationPanelViewModel oldModel, InformationPanelViewModel newModel)
        {
            if (oldModel != null)
                oldModel.PropertyChanged -= OnViewModelChanged;
            if (newModel != null)
                newModel.PropertyChanged += OnViewModelChanged;
            OnViewModelChanged(newModel, null);
        }

        private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads ViewModel, not sender, and copies all three values whatever property changed.
            var model = ViewModel;
            Text = model?.Text;
            IsVisible = model != null && model.IsVisible;
            PanelStyle = model?.Style ?? InformationPanelStyle.General;
        }
    }
}
