using System.ComponentModel;

namespace Gardaria.MobileBook.Common
{
    /// <summary>
    /// Base of the view models and quiz models: raises PropertyChanged for the named property.
    /// </summary>
    public class ObservableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
