/*
 * Keeps an observable list of copies of the application's stored bookmarks, newest first, and lets
 * the user open one, delete one, or clear them all after a confirmation dialog. Each deletion
 * changes the stored collection, saves it to file, and only then updates the displayed list. Page
 * must be set before either delete path runs, because the dialogs are shown through it.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Gardaria.MobiDic.Common;
using Gardaria.Commons.Log;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Pages;
using Xamarin.Forms;

namespace Gardaria.MobiDic.ViewModels {
    class BookmarksPageViewModel : BasePageViewModel {

        public BookmarksPage Page { get; set; }

        private PageList _bookmarksList;

        public ICommand ClearBookmarksCommand { get; protected set; }

        public PageList BookmarksList {
            get {
                return _bookmarksList;
            }
            protected set {
                // Assigning the same instance again raises no change notification.
                if (_bookmarksList == value) return;
                _bookmarksList = value;
                OnPropertyChanged("BookmarksList");
            }
        }

        public BookmarksPageViewModel() {
            BookmarksList = new PageList("BookmarksList");
            UpdateBookmarkList();

            ClearBookmarksCommand = new Command(async () => {
                bool removeBookmarks = await Page.DisplayAlert(AppResources.BookmarkRemoveAll, AppResources.BookmarkRemoveAllPrompt,
                    AppResources.Yes, AppResources.No);
                if (removeBookmarks) {
                    // If clearing or saving throws, the error is logged and the displayed list is
                    // left unchanged, since it is cleared only after saving.
                    try {
                        ApplicationInstance.Bookmarks.Clear();
                        ApplicationInstance.Bookmarks.SaveToFile();
                        BookmarksList.Clear();
                        GoBack();
                    } catch (Exception e) {
                        Logger.Error(e, "Error clearing bookmarks");
                    }
                }
            });
        }

        public void UpdateBookmarkList() {
            BookmarksList.Clear();
            // Sorting descending by Date puts the most recent bookmark first. Each entry is a new
            // PageInfo copy, so displayed items are not the stored objects.
            foreach (PageInfo page in ApplicationInstance.Bookmarks.OrderByDescending(b => b.Date)) {
                BookmarksList.Add(new PageInfo() {
                    Word = page.Word,
                    SearchMode = page.SearchMode,
                    Date = page.Date,
                    NeedsCheck = page.NeedsCheck,
                    Title = page.Title
                });
            }
        }

        public void OnBookmarkSelected(PageInfo selectedItem) {
            SetCurrentPageAndReturn(selectedItem);
        }

        public async void OnDeleteBookmarkClicked(PageInfo bookmark) {
            bool removeBookmark = await Page.DisplayAlert(string.Empty, string.Format(AppResources.BookmarkRemove, bookmark.Title),
                AppResources.Yes, AppResources.No);
            if (removeBookmark) {
                try {
                    // The displayed item is a copy, so the stored entry is found through its
                    // PageInfo rather than by reference.
                    ApplicationInstance.Bookmarks.RemoveItemByPageInfo(bookmark);
                    ApplicationInstance.Bookmarks.SaveToFile();
                    BookmarksList.Remove(bookmark);
                    // Leaves the page once the last bookmark is removed.
                    if (BookmarksList.Count == 0) GoBack();
                } catch (Exception e) {
                    Logger.Error(e, "Error clearing bookmarks");
                }
            }
        }
    }
}
