/*
 * Setting SearchWord triggers FillSuggestions, which fills Suggestions with recent entries or with
 * debounced database matches. The _cts field is shared between calls so that a newer call can
 * cancel an older, still-running request. SearchMode is picked from an action sheet, written to
 * Storage (except InPage) and read back by UpdateSearchSettings. Pressing search or picking a
 * suggestion builds a PageInfo and hands it to SetCurrentPageAndReturn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardaria.Commons.Log;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.DataModels;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Pages;
using Gardaria.MobiDic.Utils;
using Xamarin.Forms;
using static Gardaria.Core.Infrastructure;

namespace Gardaria.MobiDic.ViewModels
{
    /// <summary>
    /// The search page: recent pages while the box is empty, dictionary suggestions as the user
    /// types, and a search mode (word, starts/ends with, contains, wildcard, in page) kept in
    /// Storage. A search or a chosen suggestion becomes the stored current page of the main page.
    /// </summary>
    internal class SearchPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Order matters: the settings command maps the index of the chosen caption in this array
        /// back to a mode.
        /// </summary>
        private static readonly SearchMode[] Modes = { SearchMode.Regular, SearchMode.StartWith, SearchMode.EndWith, SearchMode.Contain, SearchMode.Wildcard, SearchMode.InPage };

        private string _searchWord;
        private SearchMode _searchMode;
        /// <summary>
        /// Holds the source of the newest suggestion request; every FillSuggestions call cancels it
        /// before doing anything else.
        /// </summary>
        private CancellationTokenSource _cts;

        public SearchPageViewModel()
        {
            Suggestions = new ObservableList<GlobalIndex>();
            SearchBarSearchCommand = new Command(() =>
            {
                // Whitespace-only text does nothing. Typed words are trimmed and flagged
                // NeedsCheck, as are suggestions taken from recent pages.
                if (!string.IsNullOrWhiteSpace(SearchWord))
                    SetCurrentPageAndReturn(new PageInfo { Word = SearchWord.Trim(), SearchMode = SearchMode, NeedsCheck = true });
            });
            OpenSearchSettingsCommand = new Command(async () =>
            {
                var captions = Modes.Select(GetSearchModeCaption).ToArray();
                var result = await Page.DisplayActionSheet(GardariaLocalizer.GetString("Search"), AppResources.Cancel, null, captions);
                // Cancel returns a string that is not among the captions, so IndexOf gives -1 and
                // the mode is left as it was.
                var index = Array.IndexOf(captions, result);
                if (index < 0)
                    return;
                SearchMode = Modes[index];
                Page.SetFocusToSearchBar();
            });
        }

        public SearchPage Page { get; set; }

        public ICommand SearchBarSearchCommand { get; protected set; }

        public ICommand OpenSearchSettingsCommand { get; protected set; }

        public ObservableList<GlobalIndex> Suggestions { get; private set; }

        /// <summary>
        /// FillSuggestions also returns early for these two modes when there is text, so the list
        /// is not refreshed while it is hidden.
        /// </summary>
        public bool IsSuggestionsVisible => SearchMode != SearchMode.Wildcard && SearchMode != SearchMode.InPage;

        public string SearchBarPlaceholder => Utility.GetSearchBarPlaceholder();

        public string SearchModeCaption => GetSearchModeCaption(SearchMode);

        public string SearchWord
        {
            get { return _searchWord; }
            set
            {
                // An unchanged value returns here, so no notification or suggestion refresh fires.
                if (_searchWord == value)
                    return;
                _searchWord = value;
                OnPropertyChanged("SearchWord");
                FillSuggestions();
            }
        }

        public SearchMode SearchMode
        {
            get { return _searchMode; }
            protected set
            {
                _searchMode = value;
                // InPage is never written, so a later UpdateSearchSettings falls back to the last
                // mode that was stored.
                if (_searchMode != SearchMode.InPage)
                    Storage.Put("CurrentSearchMode", Convert.ToInt32(_searchMode).ToString());
                // The caption and the suggestion visibility both depend on the mode, so they are
                // raised together with it.
                OnPropertyChanged("SearchMode");
                OnPropertyChanged("SearchModeCaption");
                OnPropertyChanged("IsSuggestionsVisible");
            }
        }

        public void UpdateSearchSettings()
        {
            // The stored text is the mode's integer; 0 is the fallback passed to StrToIntDef.
            // Suggestions are refilled because their visibility may have changed.
            SearchMode = (SearchMode)Utility.StrToIntDef(Storage.Get("CurrentSearchMode", string.Empty), 0);
            FillSuggestions();
        }

        public void OnSuggestionSelected(GlobalIndex selectedItem)
        {
            // A picked suggestion always opens in Regular mode, whatever the current mode is. Only
            // entries from recent pages are flagged NeedsCheck.
            SetCurrentPageAndReturn(new PageInfo { Id = selectedItem.Id, Word = selectedItem.Word, SearchMode = SearchMode.Regular, NeedsCheck = selectedItem.IsFromRecent });
        }

        private static string GetSearchModeCaption(SearchMode searchMode)
        {
            // The key is "SearchMode" plus the enum name, so StartWith looks up
            // SearchModeStartWith.
            return GardariaLocalizer.GetString("SearchMode" + (searchMode == SearchMode.Regular ? "Regular" : searchMode.ToString()));
        }

        /// <summary>
        /// Recent pages (newest first) for an empty box; otherwise the words starting with the text,
        /// asked 200 ms after the last key, a newer request cancelling an older one.
        /// </summary>
        private async void FillSuggestions()
        {
            // Cancelled even when the text is empty, so a pending database request cannot
            // overwrite the recent list.
            _cts?.Cancel();
            var search = (SearchWord ?? string.Empty).Trim();
            if (search.Length == 0)
            {
                // IsFromRecent marks these items, so choosing one sets NeedsCheck in
                // OnSuggestionSelected.
                Suggestions.Reset(ApplicationInstance.Recent.Reverse().Select(p => new GlobalIndex { Word = p.Word, Id = p.Id, IsFromRecent = true }).ToList());
                return;
            }
            if (!IsSuggestionsVisible || !ApplicationInstance.IsDbInitialized || App.Database == null)
                return;

            // A local copy is kept because _cts may be replaced by a newer call during the awaits;
            // the checks below must use this request's own source.
            var cts = _cts = new CancellationTokenSource();
            try
            {
                await Task.Delay(200, cts.Token);
                List<GlobalIndex> words = await App.Database.GetSuggestionsAsync(search, cts.Token);
                // A cancel that arrives after the query has finished is still caught here, so
                // stale results are dropped.
                if (!cts.IsCancellationRequested && words != null)
                    Suggestions.Reset(words);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other error is only logged, and the list keeps its previous contents.
                Logger.LogDebugEvent("Error getting suggestions: ", ex.Message);
            }
        }
    }
}
