/*
 * A bookmarks list page that hands selection and delete taps to its view model. The view model
 * comes from the XAML BindingContext and gets references back to the page.
 */
using System;
using Xamarin.Forms;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Utils;
using Gardaria.MobileBook.ViewModels;

namespace Gardaria.MobileBook.Pages
{
    public partial class BookmarksPage : ContentPage
    {
        private BookmarksPageViewModel ViewModel { get; set; }
        
        public BookmarksPage()
        {
            InitializeComponent();
            // The cast depends on InitializeComponent having set BindingContext from the XAML, so
            // it has to come after that call.
            ViewModel = (BookmarksPageViewModel) BindingContext;
            ViewModel.Page = this;
            ViewModel.CurrentPage = this;
            Utility.RemoveNavigationToolbarForiOS(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void UpdateListViewBeginRefresh()
        {
            // These two methods let the view model start and stop the list's refresh indicator.
            BookmarksListView.IsRefreshing = true;
        }

        public void UpdateListViewEndRefresh()
        {
            BookmarksListView.IsRefreshing = false;
        }

        private void BookmarksListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Selections that are not a PageInfo, and cleared selections, are ignored.
            if (e?.SelectedItem is PageInfo)
            {
                ViewModel.OnBookmarkSelected((PageInfo) e.SelectedItem);
            }
        }

        private void DeleteBookmark_OnClicked(object sender, EventArgs e)
        {
            // The bookmark to delete comes from the tap gesture's CommandParameter, not from the
            // sender.
            var te = e as TappedEventArgs;
            if (te?.Parameter is PageInfo)
            {
                ViewModel.OnDeleteBookmarkClicked((PageInfo) te.Parameter);
            }
        }
    }
}
