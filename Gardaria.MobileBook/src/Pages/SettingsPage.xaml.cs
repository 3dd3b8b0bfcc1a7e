using Gardaria.MobileBook.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    /// <summary>
    /// Font size, the book's lists (bookmarks, progress, recent), home, and the app's links.
    /// </summary>
    public partial class SettingsPage : ContentPage
    {
        private SettingsPageViewModel ViewModel { get; set; }

        public SettingsPage()
        {
            InitializeComponent();
            ViewModel = (SettingsPageViewModel)BindingContext;
            ViewModel.Page = this;
            ViewModel.CurrentPage = this;
        }
    }
}
