/*
 * Backs the search page. As SearchWord changes it fills Suggestions, using recent pages when the
 * word is blank and otherwise matches fetched from the local database or the web. The search
 * command or a tapped suggestion builds a PageInfo and hands it to SetCurrentPageAndReturn. The
 * chosen SearchMode decides whether suggestions or wildcard tips show, and every mode except
 * InPage is persisted in Storage so UpdateSearchSettings can restore it. Until the database is
 * initialized, IsBusy is true and database-backed searching is skipped. IsClosing stops suggestion
 * updates once navigation starts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Gardaria.MobileBook;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Pages;
using Gardaria.MobileBook.Utils;

using Xamarin.Forms;
using static Gardaria.Core.Infrastructure;
using Gardaria.MobileBook.DB;
using System.Threading;
using Gardaria.Commons.Log;

namespace Gardaria.MobileBook.ViewModels {
	internal  class SearchPageViewModel : BasePageViewModel {

		#region Properties

        public SearchPage Page { get; set; }

		public ICommand SearchBarSearchCommand {
			get;
			protected set;
		}
		public ICommand OpenSearchSettingsCommand {
			get;
			protected set;
		}
		public ICommand AddSunSignCommand {
			get;
			protected set;
		}
		public ICommand AddQuestionSignCommand {
			get;
			protected set;
		}

		private ObservableList<GlobalIndex> _suggestions;
		public ObservableList<GlobalIndex> Suggestions {
			get { return _suggestions; }
			protected set {
				if (_suggestions == value)
					return;

				_suggestions = value;
                OnPropertyChanged("Suggestions");
			}
		}

		/// <summary>
		/// Suggestions show in every mode except Wildcard and InPage, and wildcard tips show only
		/// in Wildcard; both hide once IsClosing is set.
		/// </summary>
		public bool IsSuggestionsVisible {
			get { return SearchMode != SearchMode.Wildcard && SearchMode != SearchMode.InPage && !IsClosing; }
		}

		public bool IsWildcardTipsVisible {
			get { return SearchMode == SearchMode.Wildcard && !IsClosing; }
		}

        private bool _isBusy;
        public bool IsBusy {
            get { return _isBusy; }
            protected set {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private string _searchWord;
        /// <summary>
        /// Changes that differ only in case or surrounding spaces are ignored, so "Rose " after
        /// "rose" keeps the old value and raises nothing; this check is skipped when either value
        /// is blank. When suggestions are visible, the list is cleared at once and refilled
        /// asynchronously.
        /// </summary>
        public string SearchWord {
			get { return _searchWord; }
			set {
				if (_searchWord == value)
                    return;

				if (!string.IsNullOrWhiteSpace(_searchWord) && !string.IsNullOrWhiteSpace(value) &&
						_searchWord.Trim().ToLower() == value.Trim().ToLower())
					return;

				_searchWord = value;
                OnPropertyChanged("SearchWord");

				if (IsSuggestionsVisible) {
					Suggestions.Clear();
                    FillSuggestions();
                    OnPropertyChanged("Suggestions");
				}
			}
		}

		private SearchMode _searchMode;
        public SearchMode SearchMode {
			get { return _searchMode; }
			// Every mode except InPage is stored as its integer value under "CurrentSearchMode".
			// InPage therefore lasts only until UpdateSearchSettings reloads the stored mode.
			protected set {
				if (_searchMode == value)
					return;

				_searchMode = value;
				if (_searchMode != SearchMode.InPage) {
					Gardaria.Core.Infrastructure.Storage.Put ("CurrentSearchMode", Convert.ToInt32 (SearchMode).ToString ());
				}

                OnPropertyChanged("SearchMode");
                OnPropertyChanged("SearchModeCaption");
                OnPropertyChanged("IsSuggestionsVisible");
                OnPropertyChanged("IsWildcardTipsVisible");
			}
		}

		public string SearchModeCaption {
			get { return GetSearchModeCaption (SearchMode); }
		}

        public string SearchBarPlaceholder {
            get { return Utility.GetSearchBarPlaceholder(); }
        }

		#endregion

		DbContext database;
		CancellationTokenSource cts;
		protected bool IsClosing;

		/// <summary>
		/// When the database isn't ready, IsBusy stays true and database stays null until
		/// DbInitialized fires. The handler then stores App.Database, clears IsBusy and re-raises
		/// the visibility properties. The check and the subscription run under a lock on
		/// ApplicationInstance.
		/// </summary>
		public SearchPageViewModel () {
			IsBusy = false;
			IsClosing = false;
			lock (ApplicationInstance) {
				if (ApplicationInstance.IsDbInitialized) {
					database = App.Database;
				} else {
					IsBusy = true;
					database = null;
					ApplicationInstance.DbInitialized += (object o, EventArgs e) => {
						database = App.Database;
						IsBusy = false;
						OnPropertyChanged("IsSuggestionsVisible");
						OnPropertyChanged("IsWildcardTipsVisible");
					};
				}
			}

			Suggestions = new ObservableList<GlobalIndex> ();
			_recent = new List<GlobalIndex>();
			UpdateRecent ();

			// Does nothing while the database is needed but not loaded, or while the word is
			// blank. Otherwise it searches for the lowercased, trimmed word in the current mode,
			// with NeedsCheck set.
			SearchBarSearchCommand = new Command (() => {
                if (database == null && Utility.UseDatabase)
					return;

				if (String.IsNullOrWhiteSpace (SearchWord))
					return;

				PageInfo page = new PageInfo {
					Word = SearchWord.ToLower ().Trim (),
					SearchMode = this.SearchMode,
					NeedsCheck = true
				};

				SetCurrentPageAndReturn (page);
			});

			// The chosen caption is matched against the resource strings. Cancel, or any other
			// result, leaves the mode unchanged and does not focus the search bar.
			OpenSearchSettingsCommand = new Command (async () => {
				var result = await Page.DisplayActionSheet (AppResources.SearchSettings, AppResources.Cancel, null,
                                                           AppResources.SearchModeRegular,
                                                           AppResources.SearchModeStartWith,
                                                           AppResources.SearchModeEndWith,
                                                           AppResources.SearchModeContain,
                                                           AppResources.SearchModeWildcard,
                                                           AppResources.SearchModeInPage);
				if (result == AppResources.SearchModeRegular) {
					SearchMode = SearchMode.Regular;
                    Page.SetFocusToSearchBar ();
				} else if (result == AppResources.SearchModeStartWith) {
					SearchMode = SearchMode.StartWith;
                    Page.SetFocusToSearchBar ();
				} else if (result == AppResources.SearchModeEndWith) {
					SearchMode = SearchMode.EndWith;
                    Page.SetFocusToSearchBar ();
				} else if (result == AppResources.SearchModeContain) {
					SearchMode = SearchMode.Contain;
                    Page.SetFocusToSearchBar ();
				} else if (result == AppResources.SearchModeWildcard) {
					SearchMode = SearchMode.Wildcard;
                    Page.SetFocusToSearchBar ();
				} else if (result == AppResources.SearchModeInPage) {
					SearchMode = SearchMode.InPage;
                    Page.SetFocusToSearchBar ();
				}
			});
		}

        public void OnDisappearing () {
        }

		/// <summary>
		/// IsClosing is set and the visibility properties are raised before the base call.
		/// Suggestions and tips hide, and any pending FillSuggestions drops its result.
		/// </summary>
		protected override void SetCurrentPageAndReturn (PageInfo page) {
			IsClosing = true;
			OnPropertyChanged ("IsSuggestionsVisible");
			OnPropertyChanged ("IsWildcardTipsVisible");

			base.SetCurrentPageAndReturn (page);
		}

		/// <summary>
		/// A suggestion always opens in Regular mode, and only entries from the recent list are
		/// marked NeedsCheck; the article ids are copied straight from the suggestion.
		/// </summary>
		public void OnSuggestionSelected (GlobalIndex selectedItem) {
			PageInfo page = new PageInfo {
				Id = selectedItem.Id,
				Word = selectedItem.Word,
				SearchMode = SearchMode.Regular,
				NeedsCheck = selectedItem.IsFromRecent,
				WordUrl = selectedItem.Url,
				ArticleId = selectedItem.ArticleId,
				PrevArticleId = selectedItem.PrevArticleId,
				NextArticleId = selectedItem.NextArticleId,
				ArticleNumber = selectedItem.ArticleNumber
			};

			SetCurrentPageAndReturn (page);
		}

		private string GetSearchModeCaption (SearchMode searchMode) {
			switch (searchMode) {
			case SearchMode.Regular:
				return AppResources.SearchModeRegular;
			case SearchMode.StartWith:
				return AppResources.SearchModeStartWith;
			case SearchMode.EndWith:
				return AppResources.SearchModeEndWith;
			case SearchMode.Contain:
				return AppResources.SearchModeContain;
			case SearchMode.Wildcard:
				return AppResources.SearchModeWildcard;
			case SearchMode.InPage:
				return AppResources.SearchModeInPage;
			default:
				return AppResources.SearchModeRegular;
			}
		}

		/// <summary>
		/// Reloads the recent list and the stored mode, using Regular when nothing is stored, and
		/// then refills suggestions for the current word.
		/// </summary>
		public void UpdateSearchSettings () {
			UpdateRecent ();
			string searchMode = Gardaria.Core.Infrastructure.Storage.Get ("CurrentSearchMode", string.Empty);
			if (!string.IsNullOrWhiteSpace (searchMode)) {
				SearchMode = (SearchMode)Enum.ToObject (typeof(SearchMode), int.Parse (searchMode));
			} else {
				SearchMode = SearchMode.Regular;
			}
			FillSuggestions ();
		}

		List<GlobalIndex> _recent;
		/// <summary>
		/// Copies ApplicationInstance.Recent in reverse order, so its last entry becomes the first
		/// suggestion; each copy is flagged IsFromRecent.
		/// </summary>
		private void UpdateRecent () {
			_recent.Clear ();
			for (int i = ApplicationInstance.Recent.Count - 1; i >= 0; --i) {
				var recentPage = ApplicationInstance.Recent [i];

				_recent.Add(new GlobalIndex () {
					Word = recentPage.Word,
					Id = recentPage.Id,
					Url = recentPage.WordUrl,
					IsFromRecent = true,
					ArticleId = recentPage.ArticleId,
					PrevArticleId = recentPage.PrevArticleId,
					NextArticleId = recentPage.NextArticleId,
					ArticleNumber = recentPage.ArticleNumber
				});
			}
		}

		/// <summary>
		/// Debounced lookup: the trimmed, lowercase word is captured, and after 200 ms the call
		/// returns if SearchWord has changed. Typing "ro" then "ros" quickly therefore fetches only
		/// for "ros". Any earlier request's token is cancelled before a new CancellationTokenSource
		/// is made.
		/// </summary>
		protected async void FillSuggestions () {
			if (this.cts != null)
				this.cts.Cancel ();

			if (IsClosing)
				return;

			if (string.IsNullOrWhiteSpace (_searchWord)) {
				Suggestions.Reset (_recent);
				return;
			}

            if (database == null && Utility.UseDatabase)
				return;

			if (this.cts != null)
				this.cts.Cancel ();

			string search = SearchWord.ToLower().Trim();
			await Task.Delay(200);
			if (search != SearchWord.ToLower().Trim() || IsClosing)
				return;

			if (this.cts != null)
				this.cts.Cancel ();

			this.cts = new CancellationTokenSource ();

			List<GlobalIndex> words;
			// Utility.UseDatabase chooses between the database and the web. A cancellation returns
			// quietly, other exceptions are logged at debug level, and a null result leaves the
			// list as it is.
			try {
				if (Utility.UseDatabase) {
					words = await database.GetSuggestionsAsync (
                        search, this.cts.Token);
				} else {
					words = await ContentProvider.GetWebSuggestionsAsync (
						search, this.cts.Token);
				}

				if (words == null)
					return;
			} catch (OperationCanceledException) {
				return;
			} catch (Exception ex) {
				Logger.LogDebugEvent("Error getting suggestions: ", ex.Message);
				return;
			}

			// The result is dropped if the word changed or the page started closing during the
			// fetch.
			if (search != SearchWord.ToLower().Trim() || IsClosing)
				return;

			Suggestions.Reset (words);
		}
	}
}
