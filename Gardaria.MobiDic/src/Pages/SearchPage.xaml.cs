/*
 * Code-behind for the dictionary's search page. It takes its view model from the binding context,
 * gives it this page, and on every appearance refreshes the search settings and puts the cursor in
 * the search bar. A picked suggestion reaches the view model only when it is a GlobalIndex.
 */
using Gardaria.MobiDic.DataModels;
using Gardaria.MobiDic.Utils;
using Gardaria.MobiDic.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Pages
{
    public partial class SearchPage : ContentPage
    {
        private SearchPageViewModel ViewModel { get; set; }

        public SearchPage()
        {
            InitializeComponent();
            // The view model comes from the binding context, so it can only be read after
            // InitializeComponent. A context of another type makes the cast throw; a null context
            // makes the next line throw.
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

        public void SetFocusToSearchBar()
        {
            SearchBar.Focus();
            SearchBar.RequestFocus();
        }

        private void SuggestionsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The null-conditional guards against null event args. The type test is false for a
            // null item, as on deselection, and for any item that is not a GlobalIndex, so those
            // are ignored.
            if (e?.SelectedItem is GlobalIndex)
                ViewModel.OnSuggestionSelected((GlobalIndex)e.SelectedItem);
        }
    }
}
