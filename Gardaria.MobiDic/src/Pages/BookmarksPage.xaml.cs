/*
 * Page code that takes its XAML-created view model, hands it this page, and passes selected or
 * deleted bookmarks to it only when the event carries a PageInfo.
 */
using System;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Utils;
using Gardaria.MobiDic.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Pages
{
    public partial class BookmarksPage : ContentPage
    {
        private BookmarksPageViewModel ViewModel { get; set; }

        public BookmarksPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the binding context.
            ViewModel = (BookmarksPageViewModel)BindingContext;
            ViewModel.Page = this;
            ViewModel.CurrentPage = this;
            Utility.RemoveNavigationToolbarForiOS(this);
        }

        private void BookmarksListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e?.SelectedItem is PageInfo)
                ViewModel.OnBookmarkSelected((PageInfo)e.SelectedItem);
        }

        private void DeleteBookmark_OnClicked(object sender, EventArgs e)
        {
            // Arguments of any other type become null and are ignored.
            var te = e as TappedEventArgs;
            if (te?.Parameter is PageInfo)
                ViewModel.OnDeleteBookmarkClicked((PageInfo)te.Parameter);
        }
    }
}
