/*
 * Code-behind for the book's search page. It takes its view model from the binding context and
 * gives it this page. On every appearance it refreshes the search settings and focuses the search
 * bar, and it tells the view model when the page goes away. A picked suggestion reaches the view
 * model only when it is a GlobalIndex.
 */
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Utils;
using Gardaria.MobileBook.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    /// <summary>
    /// Search box with suggestions (recent pages while it is empty) and the search mode.
    /// </summary>
    public partial class SearchPage : ContentPage
    {
        private SearchPageViewModel ViewModel { get; set; }

        public SearchPage()
        {
            InitializeComponent();
            // The view model is read from the binding context, so this must follow
            // InitializeComponent; a context of another type makes the cast throw.
            ViewModel = (SearchPageViewModel)BindingContext;
            ViewModel.Page = this;
            ViewModel.CurrentPage = this;
            Utility.RemoveNavigationToolbarForiOS(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.UpdateSearchSettings();
            SetFocusToSearchBar();
        }

        protected override void OnDisappearing()
        {
            // The view model is told before the base class handles the page disappearing.
            ViewModel.OnDisappearing();
            base.OnDisappearing();
        }

        public void SetFocusToSearchBar()
        {
            SearchBar.Focus();
            SearchBar.RequestFocus();
        }

        private void SuggestionsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The test is false for a null item, as on deselection, and for anything that is not a
            // GlobalIndex, so those never reach the view model.
            if (e?.SelectedItem is GlobalIndex)
            {
                ViewModel.OnSuggestionSelected((GlobalIndex)e.SelectedItem);
            }
        }
    }
}
