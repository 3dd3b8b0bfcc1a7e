/*
 * Drives the bookmarks page with a PageList that holds copies of the app's bookmarks, newest
 * first. Clear-all and single delete both ask for confirmation through Page.DisplayAlert, update
 * and save ApplicationInstance.Bookmarks, update the displayed list, then navigate back. Selecting
 * a bookmark stores it as the current page and returns. Page must be assigned before either action
 * runs.
 */
using System;
using static Gardaria.Core.Infrastructure;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Pages;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Gardaria.MobileBook.Localization;

namespace Gardaria.MobileBook.ViewModels
{
	class BookmarksPageViewModel : BasePageViewModel
	{
		public BookmarksPage Page { get; set; }

		PageList _bookmarksList;

		public PageList BookmarksList
		{
			get { return _bookmarksList; }
			protected set
			{
				if (_bookmarksList == value)
				{
					return;
				}
				_bookmarksList = value;
				OnPropertyChanged(nameof(BookmarksList));

			}
		}

		public ICommand ClearBookmarksCommand { get; protected set; }

		public BookmarksPageViewModel()
		{
			// The list must exist before UpdateBookmarkList, which clears it first.
			BookmarksList = new PageList("BookmarksList");
			UpdateBookmarkList();

			// Page is dereferenced only when the command executes, not at construction.
			ClearBookmarksCommand = new Command(async () =>
			    {
				    bool result = await Page.DisplayAlert(AppResources.BookmarkRemoveAll, AppResources.BookmarkRemoveAllPrompt, AppResources.Yes, AppResources.No);
				    if (result)
				    {
					    try
					    {
						    // The app collection is cleared and saved before the displayed list;
						    // if any step throws, the error is logged and GoBack is skipped.
						    ApplicationInstance.Bookmarks.Clear();
						    ApplicationInstance.Bookmarks.SaveToFile();
						    BookmarksList.Clear();

						    GoBack();
					    }
					    catch (Exception e)
					    {
						    Logger.Error(e, "Error clearing bookmarks");
					    }
				    }
			    });
		}

		public void UpdateBookmarkList()
		{
			BookmarksList.Clear();
			var list = ApplicationInstance.Bookmarks.OrderByDescending(b => b.Date);
			foreach (PageInfo pageInfo in list)
			{
				// Each entry is a new PageInfo copied field by field, so displayed items are
				// separate objects from those in ApplicationInstance.Bookmarks.
				BookmarksList.Add(new PageInfo
				{
					Word = pageInfo.Word,
					SearchMode = pageInfo.SearchMode,
					Date = pageInfo.Date,
					NeedsCheck = pageInfo.NeedsCheck,
					Title = pageInfo.Title,
					WordUrl = pageInfo.WordUrl,
					ArticleId = pageInfo.ArticleId,
					PrevArticleId = pageInfo.PrevArticleId,
					NextArticleId = pageInfo.NextArticleId,
					ArticleNumber = pageInfo.ArticleNumber
				});
			}
		}

		public void OnBookmarkSelected(PageInfo selectedItem)
		{
			SetCurrentPageAndReturn(selectedItem);
		}

		public async void OnDeleteBookmarkClicked(PageInfo bookmark)
		{
			bool result = await Page.DisplayAlert("", string.Format(AppResources.BookmarkRemove, bookmark.Title), AppResources.Yes, AppResources.No);
			if (result)
			{
				try
				{
					// The app collection is matched by page info, while the displayed list removes
					// the exact item passed in.
					ApplicationInstance.Bookmarks.RemoveItemByPageInfo(bookmark);
					ApplicationInstance.Bookmarks.SaveToFile();
					BookmarksList.Remove(bookmark);

					// The page closes only when the last bookmark has been removed.
					if (BookmarksList.Count == 0)
					{
						GoBack();
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, "Error clearing bookmarks");
				}
			}
		}
	}
}
