/*
 * Drives the dictionary screen. Commands, web view link taps and values other pages leave in
 * storage set CurrentPage, and OpenPage turns it into a loaded page: a word index lookup, then a
 * url when online or html from the database when offline, then history, recent and the rate
 * reminder. The web view callbacks switch between online and offline on errors and trigger font,
 * broken-link and find-in-page scripts through the MainPage. _pageProcessed gates work done once
 * per load, and the two connection flags feed UpdatePanels. CurrentPage must be set before
 * OpenPage, and Page must be assigned before any script or dialog method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardaria.Commons.Log;
using Gardaria.Core;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Controls;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Pages;
using Gardaria.MobiDic.Utils;
using Xamarin.Forms;
using Environment = Gardaria.Core.Environment;

namespace Gardaria.MobiDic.ViewModels
{
    /// <summary>
    /// The dictionary page: opens the current page online (its url) or offline (from the database),
    /// falls back to offline content when the connection fails, keeps history, recent pages and
    /// bookmarks, and runs find-in-page, broken-link removal and the rate reminder.
    /// </summary>
    public class MainPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Used as a prefix in OnWebViewNavigating, so any url that starts with it, query included,
        /// loads in the web view without being routed.
        /// </summary>
        private const string OnlineHomepageUrl = "http://www.lexicon-portal.example/_/mdict-hp.aspx";

        private readonly List<PageInfo> _history;
        private readonly PageList _bookmarks;
        private readonly PageList _recent;
        private PageInfo _currentPage;
        private WebViewSource _contentHtml;
        private bool _isNoInternetConnection;
        private bool _isTryingToRestoreConnection;
        private bool _isFindInPagePanelVisible;
        private string _findOnPageSearchWord;
        private int _findOnPageMatchesCount;
        /// <summary>
        /// OpenPage resets this to false. It becomes true on the first load-finished of html
        /// content, or on the first successful page check of an online page, so font and
        /// broken-link work run once per opened page.
        /// </summary>
        private bool _pageProcessed;
        /// <summary>
        /// Holds the source for the most recent broken-link check; each new check cancels the
        /// previous one and replaces it.
        /// </summary>
        private CancellationTokenSource _checkLinksCt;

        public MainPageViewModel()
        {
            _history = ApplicationInstance.History;
            _bookmarks = ApplicationInstance.Bookmarks;
            _recent = ApplicationInstance.Recent;
            NoInternetInfoPanel = new InformationPanelViewModel { Style = InformationPanelStyle.Important };
            OfflineModeInfoPanel = new InformationPanelViewModel { Text = AppResources.OfflineModeCaption };
            // While the database is initializing, links tapped in the web view are cancelled but
            // not routed anywhere.
            IsInitializing = !ApplicationInstance.IsDbInitialized;
            ApplicationInstance.DbInitialized += (o, e) => IsInitializing = false;
            // UpdateAds is always run on the main thread, whatever thread raises the event.
            Infrastructure.AdStateUpdated += (o, e) => Device.BeginInvokeOnMainThread(UpdateAds);
            InitCommands();
            // Sets the initial panel visibility and text from the settings before any page is
            // opened.
            UpdatePanels();
        }

        public MainPage Page { get; set; }

        public ICommand OpenDatePickerCommand { get; protected set; }
        public ICommand OpenPageCommand { get; protected set; }
        public ICommand BackInHistoryCommand { get; protected set; }
        public ICommand OpenSettingsPageCommand { get; protected set; }
        public ICommand AddToBookmarksCommand { get; protected set; }
        public ICommand SwitchStayOfflineCommand { get; protected set; }
        public ICommand RemoveAdsCommand { get; protected set; }

        public InformationPanelViewModel NoInternetInfoPanel { get; private set; }
        public InformationPanelViewModel OfflineModeInfoPanel { get; private set; }

        public bool IsInitializing { get; private set; }
        public bool IsDatePickerVisible => Utility.IsHolidayCalendar();
        public bool StayOffline => Settings.StayOffline;
        public bool ShowAd => Utility.NeedShowAdMobBottomAd;
        /// <summary>
        /// False while no page has been set.
        /// </summary>
        public bool CurrentWordInBookmarks => _currentPage != null && _bookmarks.ContainsPage(_currentPage, true);
        public bool ContentLoaded => _contentHtml != null;

        /// <summary>
        /// What the web view shows: the url of an online page or the html of an offline one.
        /// </summary>
        public WebViewSource ContentHtml
        {
            get { return _contentHtml; }
            protected set
            {
                _contentHtml = value;
                // ContentLoaded is derived from the same field, so both are raised together.
                OnPropertyChanged("ContentHtml");
                OnPropertyChanged("ContentLoaded");
            }
        }

        /// <summary>
        /// The dictionary page shown (it hides the base page reference). Setting an equal page does
        /// nothing; a new one ends find-in-page and is stored as "CurrentPage".
        /// </summary>
        public new PageInfo CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Setting an equal page returns early, so find-in-page mode and the stored value
                // stay as they are; setting null while already null still runs the steps below.
                if (_currentPage != null && _currentPage.Equals(value))
                    return;
                _currentPage = value;
                // Cleared so that the following OpenPage loads the new page rather than repeating
                // a search on the old one.
                IsFindInPageMode = false;
                SaveCurrentPage();
                OnPropertyChanged("CurrentPage");
            }
        }

        private bool IsNoInternetConnection
        {
            get { return _isNoInternetConnection; }
            set
            {
                // A lost connection is not recorded while staying offline: with StayOffline on,
                // setting true stores false and the panel stays hidden.
                _isNoInternetConnection = value && !Settings.StayOffline;
                UpdatePanels();
            }
        }

        private void InitCommands()
        {
            OpenDatePickerCommand = new Command(OpenDatePicker);
            // The command parameter is ignored; it always opens the home page.
            OpenPageCommand = new Command<string>(p => OpenHomepage());
            BackInHistoryCommand = new Command(() => GoBackInHistory());
            OpenSettingsPageCommand = new Command(() => Device.BeginInvokeOnMainThread(async () =>
            {
                await NavigationUtils.PushAsync(App.GetSettingsPage());
                Logger.Track(TrackEvent.OpenSettings);
            }));
            AddToBookmarksCommand = new Command(ToggleBookmark);
            SwitchStayOfflineCommand = new Command(() =>
            {
                SetStayOfflineMode(!Settings.StayOffline);
                // Reloads the current page so it appears in the newly chosen mode.
                OpenPage();
            });
            RemoveAdsCommand = new Command(BuyOrRestoreRemoveAds);
        }

        /// <summary>
        /// Another page hands over a page by setting "IsCurrentPageChanged" and "CurrentPage" in
        /// storage (see SetCurrentPageAndReturn) before popping back to this one.
        /// </summary>
        public void OnPageAppearing()
        {
            UpdateAds();
            UpdatePanels();
            if (Infrastructure.Storage.Get("IsCurrentPageChanged", false))
            {
                // A missing or unparsable stored value falls back to the home page.
                var page = PageInfo.FromSettingsString(Infrastructure.Storage.Get("CurrentPage", string.Empty)) ?? PageInfo.HomePage;
                // Cleared first so the handed-over page is handled once per change.
                Infrastructure.Storage.Put("IsCurrentPageChanged", false);
                // An in-page search keeps the current page and only marks the word on it;
                // SaveCurrentPage overwrites the stored in-page entry with the page being shown.
                if (page.SearchMode == SearchMode.InPage && _currentPage != null)
                {
                    SaveCurrentPage();
                    FindInPage(page.Word);
                    return;
                }
                CurrentPage = page;
                OpenPage();
            }
            else if (Infrastructure.Storage.Get("IsFontChanged", false))
            {
                Infrastructure.Storage.Put("IsFontChanged", false);
                ApplyFontSize(Settings.FontSize);
            }
            OnPropertyChanged("CurrentWordInBookmarks");
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for the load; in find-in-page mode it repeats
        /// the search on the shown page instead of reloading.
        /// </summary>
        public async void OpenPage(bool isDeepLink = false)
        {
            if (IsFindInPageMode)
            {
                FindInPage(FindOnPageSearchWord);
                return;
            }

            _pageProcessed = false;
            CloseFindInPage();
            // With no page set, the home page is assigned through the setter, which also stores
            // it.
            var page = CurrentPage ?? (CurrentPage = PageInfo.HomePage);
            try
            {
                // Regular mode opens a word or the home page; any other mode shows the advanced
                // search result as html.
                if (page.SearchMode == SearchMode.Regular)
                    await OpenCurrentPage();
                else
                    ShowHtml(await ContentProvider.GetAdvancedSearchResultAsync(page));
            }
            catch (Exception e)
            {
                // A failure is only logged, so the steps below still run and the page still
                // reaches history.
                Logger.Error(e, "Error opening page");
            }

            Logger.Track(TrackEvent.OpenPage, new Dictionary<string, string> { { "Page", page.GetPageInfo() } });
            Environment.Current.SetLastActivity();
            // Deep links do not advance the page-view counter the rate reminder uses.
            if (!isDeepLink)
                RateUsReminder();
            AddCurrentPageToHistory();
            OnPropertyChanged("CurrentWordInBookmarks");
            Infrastructure.OnPageOpened();
            // Only regular pages are passed on, and only on Android.
            if (Device.OS == TargetPlatform.Android && page.SearchMode == SearchMode.Regular)
                ApplicationInstance.OnPageChanged(page);
        }

        /// <summary>
        /// A word is looked up first (exact, then, for a typed word, a similar form); a word the
        /// dictionary lacks gets the "not found / did you mean" page.
        /// </summary>
        private async Task OpenCurrentPage()
        {
            var page = CurrentPage;
            // The database lookup is skipped for the home page, special pages, or when the
            // database is not used.
            if (!page.IsHomepage() && !page.IsSpecial && Utility.UseDatabase)
            {
                page.IsWordNotFound = false;
                var index = await ContentProvider.GetWordIndexAsync(page);
                // An index of -1 means no exact match; only pages marked NeedsCheck get the
                // similar-form fallback.
                if (index == -1 && page.NeedsCheck)
                {
                    var similar = await ContentProvider.GetSimilarWordIndexAsync(page);
                    if (similar != null)
                    {
                        // The page takes the found form, so for a lookup that finds similar entry
                        // "run" for a typed word, history and storage keep "run" with that entry's
                        // id.
                        page.Word = similar.Word;
                        index = similar.Id;
                    }
                }
                if (index == -1)
                {
                    // The flag is saved with the page and keeps it out of the recent list.
                    page.IsWordNotFound = true;
                    SaveCurrentPage();
                    ShowHtml(await ContentProvider.GetWordNotFound(page));
                    return;
                }
                page.Id = index;
                SaveCurrentPage();
            }

            // Online pages are shown as a url and go into recent at once; offline pages go into
            // recent only after their content is read.
            if (!Settings.StayOffline && IsNetworkAvailable())
            {
                ContentHtml = new UrlWebViewSource { Url = page.GetUrl() };
                AddCurrentPageToRecent();
                return;
            }
            // Without a network, and not staying offline, the no-connection panel is shown before
            // falling back to offline content.
            if (!Settings.StayOffline)
                IsNoInternetConnection = true;
            await OpenOfflinePage();
        }

        private async Task OpenOfflinePage()
        {
            var page = CurrentPage;
            // Special pages have no offline content, so whatever the web view showed stays on
            // screen.
            if (page.IsSpecial)
                return;

            if (page.IsHomepage())
            {
                ShowHtml(ContentProvider.GetLocalHomepageContent());
                Logger.Track(TrackEvent.HomepageOffline);
                return;
            }

            var content = await ContentProvider.GetOfflineContentAsync(page);
            // Title and description come from the offline entry and are saved with the page.
            page.Title = content.HeadWord;
            page.Description = content.Description;
            SaveCurrentPage();
            ShowHtml(content.Html);
            AddCurrentPageToRecent();
            Logger.Track(TrackEvent.ContentPageOffline);
        }

        private void ShowHtml(string html)
        {
            ContentHtml = new HtmlWebViewSource { Html = html };
        }

        /// <summary>
        /// An exception from the check is treated the same as no network.
        /// </summary>
        private static bool IsNetworkAvailable()
        {
            try
            {
                return Utility.IsInternetAvailable();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OpenHomepage()
        {
            CurrentPage = PageInfo.HomePage;
            OpenPage();
        }

        public void OpenSearchPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await NavigationUtils.PushAsync(App.GetSearchPage());
                Logger.Track(TrackEvent.OpenSearch);
            });
        }

        public bool GoBackInHistory()
        {
            // With fewer than two entries there is nothing to go back to and false is returned.
            // Example: history A, B, C drops C and opens B; AddCurrentPageToHistory then sees B as
            // the last entry and adds nothing.
            if (_history.Count < 2)
                return false;

            _history.RemoveAt(_history.Count - 1);
            CurrentPage = _history.Last();
            OpenPage();
            return true;
        }

        private void AddCurrentPageToHistory()
        {
            // Only a repeat of the last entry is skipped, so A, B, A keeps all three.
            if (_history.Count == 0 || !_history.Last().Equals(CurrentPage))
                _history.Add(CurrentPage);
        }

        /// <summary>
        /// Keeps the last 20 pages looked up, newest last.
        /// </summary>
        private void AddCurrentPageToRecent()
        {
            var page = CurrentPage;
            // A page already in the list is left where it is rather than moved to the end.
            if (page.IsHomepage() || page.IsSpecial || page.IsWordNotFound || _recent.ContainsPage(page))
                return;
            _recent.Add(page.CreateCopy());
            // Oldest entries sit at index 0: with 21 entries the first is removed, leaving 20.
            while (_recent.Count > 20)
                _recent.RemoveAt(0);
            _recent.SaveToFile();
        }

        private void SaveCurrentPage()
        {
            // With no page set, the home page is stored.
            Infrastructure.Storage.Put("CurrentPage", (CurrentPage ?? PageInfo.HomePage).ToSettingString());
        }

        private async void ToggleBookmark()
        {
            var page = CurrentPage;
            // Pages that are not bookmarkable are ignored.
            if (page == null || !page.IsBookmarkable())
                return;

            // Adding happens at once; removing asks for confirmation, and declining leaves the
            // bookmark in place.
            if (!CurrentWordInBookmarks)
            {
                var bookmark = page.CreateCopy();
                // The bookmark date is stored in UTC.
                bookmark.Date = DateTime.UtcNow;
                bookmark.Title = page.GetHeadWord();
                _bookmarks.Add(bookmark);
                _bookmarks.SaveToFile();
            }
            else if (await Page.DisplayAlert(string.Empty, string.Format(AppResources.BookmarkRemove, page.GetHeadWord()), AppResources.Yes, AppResources.No))
            {
                _bookmarks.RemoveItemByPageInfo(page);
                _bookmarks.SaveToFile();
            }
            OnPropertyChanged("CurrentWordInBookmarks");
        }

        public void ShareText(string text)
        {
            // Nothing is shared for the home page, special pages, or when no page is set.
            if (CurrentPage == null || CurrentPage.IsHomepage() || CurrentPage.IsSpecial)
                return;
            Infrastructure.Sharer.Share(Utility.GetTextShareMessage(CurrentPage, text), GardariaLocalizer.GetString("SharePage"));
            Logger.Track(TrackEvent.ShareText);
        }

        #region Web view events
        /// <summary>
        /// Every link is routed through OpenPage (so history and recent stay in step); only the
        /// online home page and about:blank load as they are, and external links open outside.
        /// </summary>
        public void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Example: "about:blank" and urls beginning with the online home page url load as they
            // are; every other url is cancelled here and handled below.
            e.Cancel = e.Url != "about:blank" && !e.Url.StartsWith(OnlineHomepageUrl);
            // Cancelled links are dropped while the database is still initializing.
            if (!e.Cancel || IsInitializing)
                return;

            if (Utility.IsExternalLink(e.Url))
            {
                try
                {
                    // An unparsable url or a failure to open it is ignored.
                    Device.OpenUri(new Uri(e.Url));
                }
                catch (Exception)
                {
                }
                return;
            }

            // Leaves find-in-page mode so that OpenPage reloads instead of repeating the search.
            IsFindInPageMode = false;
            // Action urls change the mode or start a retry, then fall through to OpenPage, which
            // reloads the current page; other actions only reload.
            if (ContentProvider.IsAction(e.Url))
            {
                var action = ContentProvider.GetAction(e.Url);
                if (action == ContentProvider.SwitchOnlineAction)
                    SetStayOfflineMode(false);
                else if (action == ContentProvider.TryRestoreConnection)
                    TryToRestoreConnection();
            }
            else
            {
                var page = Utility.GetPageFromUrl(e.Url);
                // A url that yields no page is cancelled with nothing opened.
                if (page == null)
                    return;
                CurrentPage = page;
            }
            OpenPage();
        }

        public void OnWebViewLoadStarted(object sender, EventArgs<PageLoadInfo> e)
        {
        }

        public void OnWebViewLoadFinished(object sender, EventArgs<PageLoadInfo> e)
        {
            // For online pages this flag is set by the page check, so the font may be applied on
            // several load-finished events until the check arrives.
            if (_pageProcessed)
                return;
            ApplyFontSize(Settings.FontSize);
            // Html content counts as processed after its first finished load.
            if (ContentHtml is HtmlWebViewSource)
                _pageProcessed = true;
        }

        /// <summary>
        /// A failed online page is replaced by the offline one; a retry has ended, so the panel
        /// offers it again.
        /// </summary>
        public async void OnWebViewLoadError(object sender, EventArgs<PageLoadInfo> e)
        {
            // Only online content falls back; errors while html is shown, or with no page set, are
            // ignored.
            if (!(ContentHtml is UrlWebViewSource) || CurrentPage == null)
                return;
            // Ends any retry, so the panel shows the plain no-connection text again.
            _isTryingToRestoreConnection = false;
            IsNoInternetConnection = true;
            await OpenOfflinePage();
        }

        /// <summary>
        /// The online page says whether it loaded as a dictionary page, its title and the server's
        /// AdMob flag; a failed one is replaced by the offline page.
        /// </summary>
        public async void OnWebViewPageChecked(object sender, EventArgs<PageLoadInfo> e)
        {
            // Any check result ends a retry, whether or not the page loaded.
            _isTryingToRestoreConnection = false;
            if (e.Value.IsError)
            {
                IsNoInternetConnection = true;
                await OpenOfflinePage();
                return;
            }

            // A successful check hides the no-connection panel.
            IsNoInternetConnection = false;
            // The ad flag is updated on every check, before the once-per-page guard below.
            if (!string.IsNullOrWhiteSpace(e.Value.ShowAdMobBottomAd))
                Utility.UpdateShowAdMobBottomAdParameter(e.Value.ShowAdMobBottomAd);
            if (_pageProcessed)
                return;
            _pageProcessed = true;
            // The home page only gets the version script; it is not saved or checked for broken
            // links.
            if (CurrentPage.IsHomepage())
            {
                Page.ExecuteJavascript(Utility.GetJsWrap(Utility.GetAddVersionJs()));
                Logger.Track(TrackEvent.HomepageOnline);
                return;
            }
            if (!string.IsNullOrWhiteSpace(e.Value.Title))
                CurrentPage.Title = e.Value.Title;
            SaveCurrentPage();
            Logger.Track(TrackEvent.ContentPageOnline);
            // Broken links are checked only for regular, non-special pages.
            if (!CurrentPage.IsSpecial && CurrentPage.SearchMode == SearchMode.Regular)
                Page.PerformBrokenLinksCheck();
        }

        /// <summary>
        /// Links of the page whose words the dictionary lacks are unwrapped; a newer check cancels
        /// an older one.
        /// </summary>
        public async void OnGetLinksForCheck(object sender, string links)
        {
            if (string.IsNullOrWhiteSpace(links))
                return;
            // Cancelling the previous check keeps an older result from arriving after a newer one.
            _checkLinksCt?.Cancel();
            _checkLinksCt = new CancellationTokenSource();
            try
            {
                var result = await ContentProvider.GetCheckedLinksResultAsync(links, _checkLinksCt.Token);
                // An empty result, or one with no '0' character, leads to no script being run.
                if (string.IsNullOrEmpty(result) || !result.Contains("0"))
                    return;
                var js = Utility.GetRemoveBrokenLinksJs(result);
                // The removal script is always run on the main thread.
                Device.BeginInvokeOnMainThread(() => Page.ExecuteJavascript(Utility.GetJsWrap(js)));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Cancellation is silent; any other error is logged with its message only.
                Logger.Error("GetCheckedLinksResultAsync: " + e.Message);
            }
        }
        #endregion

        #region Offline mode and ads
        private void SetStayOfflineMode(bool stayOffline)
        {
            Utility.SetStayOfflineMode(stayOffline);
            // Switching to staying offline clears the no-connection flag directly, without going
            // through the property.
            if (stayOffline)
                _isNoInternetConnection = false;
            OnPropertyChanged("StayOffline");
            UpdatePanels();
        }

        private void TryToRestoreConnection()
        {
            // While this flag stays set, each UpdatePanels call shows the retrying text; a load
            // error or a page check clears it.
            _isTryingToRestoreConnection = true;
            _isNoInternetConnection = false;
            UpdatePanels();
        }

        public void OnOfflineModePanelTapped(object sender, EventArgs e)
        {
            SetStayOfflineMode(false);
            // Tapping the offline panel turns offline mode off and reloads the current page
            // online.
            OpenPage();
        }

        public void OnNoInternetPanelTapped(object sender, EventArgs e)
        {
            TryToRestoreConnection();
            // Tapping the no-connection panel starts a retry and reloads the current page.
            OpenPage();
        }

        /// <summary>
        /// Staying offline (set here or on the settings page) hides the no-connection panel.
        /// </summary>
        private void UpdatePanels()
        {
            // The text follows the retry flag even while the panel is hidden.
            NoInternetInfoPanel.Text = _isTryingToRestoreConnection ? AppResources.NoInternetAvailableRetrying : AppResources.NoInternetAvailable;
            NoInternetInfoPanel.IsVisible = _isNoInternetConnection && !Settings.StayOffline;
            OfflineModeInfoPanel.IsVisible = Settings.StayOffline;
            // Working offline covers both a lost connection and the stay-offline setting.
            Infrastructure.IsWorkingOffline = _isNoInternetConnection || Settings.StayOffline;
        }

        private void UpdateAds()
        {
            OnPropertyChanged("ShowAd");
            // The toolbar item is updated only once the purchase is recorded and a page is
            // attached.
            if (Utility.IsRemoveAdsBought() && Page != null)
                Page.UpdateRemoveAdsToolbarItem();
        }

        private async void BuyOrRestoreRemoveAds()
        {
            var buy = GardariaLocalizer.GetString("RemoveAds");
            var restore = GardariaLocalizer.GetString("RestorePreviousPurchase");
            var choice = await Page.DisplayActionSheet(null, GardariaLocalizer.GetString("Cancel"), null, buy, restore);
            // Cancel or dismissing the sheet returns without contacting the store.
            if (choice != buy && choice != restore)
                return;

            var sku = Environment.Current.RemoveAdsSku;
            Purchasing.GetInAppProduct(sku, product =>
            {
                // The same completion handler serves both buying and restoring.
                Action<bool> done = result =>
                {
                    // A restore answers either way, as on the settings page.
                    if (choice == restore)
                        Device.BeginInvokeOnMainThread(() => Page.DisplayAlert(buy, GardariaLocalizer.GetString(result ? "PurchaseRestored" : "RestoreFailed"), GardariaLocalizer.GetString("Ok")));
                    // Ads are removed only on success and only when the product returned matches
                    // the requested sku.
                    if (!result || product.Sku != sku)
                        return;
                    Utility.RemoveAdsPurchased(true);
                    // Sets the handover flag, so the next OnPageAppearing reopens the stored
                    // current page.
                    Infrastructure.Storage.Put("IsCurrentPageChanged", true);
                    Logger.Track(TrackEvent.BuyRemoveAds);
                };
                if (choice == buy)
                    Purchasing.BuyProduct(product, done, error => Logger.Error("Remove ads: " + error));
                else
                    Purchasing.RestoreProduct(product, done, error => Logger.Error("Remove ads restore: " + error));
            }, error => Logger.Error("Remove ads: Error getting product info: " + error));
        }
        #endregion

        #region Rate reminder, font, date picker
        /// <summary>
        /// The rate page comes on the fifth page opened, and after "later" when the pages opened reach
        /// the next reminder; never after "never" or once rated.
        /// </summary>
        private async void RateUsReminder()
        {
            var status = Settings.RateStatus;
            if (status == RateStatus.RemindNever || status == RateStatus.Rated)
                return;

            // The counter is increased only while a reminder is still possible.
            var pagesCount = Utility.IncreasePageViewedCounter();
            // Example: with status WasNotShown the rate page opens when the count reaches 5 and on
            // every later page until the status changes; with RemindLater it opens only when the
            // count equals the next reminder exactly.
            if ((status == RateStatus.WasNotShown && pagesCount > 4) || (status == RateStatus.RemindLater && pagesCount == Utility.GetNextRateReminder()))
                await NavigationUtils.PushModalAsync(App.GetRatePage());
        }

        private void ApplyFontSize(int fontSize)
        {
            // A size of zero or less is ignored, as is a call before Page is attached.
            if (fontSize <= 0 || Page == null)
                return;
            // The script calls changeTextSize only when the loaded page defines it, so pages
            // without it are left unchanged.
            var js = "if (typeof changeTextSize == 'function') changeTextSize(" + fontSize + ")";
            Device.BeginInvokeOnMainThread(() => Page.ExecuteJavascript(Utility.GetJsWrap(js)));
        }

        private void OpenDatePicker()
        {
            // Without a platform date picker, nothing happens.
            var datePicker = DependencyService.Get<IDatePickerWindow>();
            if (datePicker == null)
                return;
            datePicker.ShowDatePickerWindow(Utility.GetCurrentPageDate(CurrentPage), date =>
            {
                // The picked date becomes a regular word key; NeedsCheck allows the similar-form
                // lookup if there is no exact entry.
                CurrentPage = new PageInfo { Word = Utility.GetDateStringKey(date), SearchMode = SearchMode.Regular, NeedsCheck = true };
                OpenPage();
            });
        }
        #endregion

        #region Find in page
        /// <summary>
        /// The mode outlasts OpenPage calls, so reopening the page while it is set repeats the
        /// search.
        /// </summary>
        protected bool IsFindInPageMode { get; set; }

        public bool IsFindInPagePanelVisible
        {
            get { return _isFindInPagePanelVisible; }
            protected set
            {
                _isFindInPagePanelVisible = value;
                OnPropertyChanged("IsFindInPagePanelVisible");
            }
        }

        public string FindOnPageSearchWord
        {
            get { return _findOnPageSearchWord; }
            protected set
            {
                _findOnPageSearchWord = value;
                OnPropertyChanged("FindOnPageSearchWord");
            }
        }

        public int FindOnPageMatchesCount
        {
            get { return _findOnPageMatchesCount; }
            set
            {
                _findOnPageMatchesCount = value;
                OnPropertyChanged("FindOnPageMatchesCount");
            }
        }

        /// <summary>
        /// Marks the text on the page with the embedded search.js; the count comes back through
        /// OnFindOnPageResult (or the iOS callback), -1 until then.
        /// </summary>
        public void FindInPage(string text)
        {
            // An empty word, or no Page to run the script in, is ignored.
            if (string.IsNullOrEmpty(text) || Page == null)
                return;
            IsFindInPageMode = true;
            // The count stays -1 until the page reports back.
            FindOnPageMatchesCount = -1;
            FindOnPageSearchWord = text;
            IsFindInPagePanelVisible = true;
            // Backslashes are escaped before quotes so the added backslashes are not doubled: it's
            // becomes it\'s inside the script string. The 40px top margin is reset to 0 when the
            // panel is closed.
            var js = Utility.FindInPageScript + string.Format(" ; document.documentElement.style.marginTop = '40px'; mkSearchEngine.endSearch(); mkSearchEngine.startSearch('{0}'); ",
                text.Replace("\\", "\\\\").Replace("'", "\\'"));
            Device.BeginInvokeOnMainThread(() => Page.PerformFindOnPage(js));
        }

        public void OnFindInPageGetMatchesCount(string matchesCount)
        {
            int count;
            // A reply that is not a number counts as 0 matches.
            FindOnPageMatchesCount = int.TryParse(matchesCount, out count) ? count : 0;
        }

        public void OnFindOnPageResult(object sender, string matchesCount)
        {
            OnFindInPageGetMatchesCount(matchesCount);
        }

        public void OnFindInPageCloseTapped(object sender, EventArgs e)
        {
            // Ends the search and resets the top margin set in FindInPage.
            Device.BeginInvokeOnMainThread(() => Page.ExecuteJavascript(" mkSearchEngine.endSearch(); document.documentElement.style.marginTop = 0; "));
            CloseFindInPage();
        }

        /// <summary>
        /// Only resets state; OpenPage calls it directly because new content replaces the page
        /// along with its marks.
        /// </summary>
        private void CloseFindInPage()
        {
            IsFindInPagePanelVisible = false;
            IsFindInPageMode = false;
            FindOnPageSearchWord = string.Empty;
        }

        public void OnFindInPageNextTapped(object sender, EventArgs e)
        {
            // Moves to the next match of the search started in FindInPage.
            Device.BeginInvokeOnMainThread(() => Page.ExecuteJavascript(" mkSearchEngine.gotoNext(); "));
        }

        public void OnFindInPagePreviousTapped(object sender, EventArgs e)
        {
            // Moves to the previous match of the search started in FindInPage.
            Device.BeginInvokeOnMainThread(() => Page.ExecuteJavascript(" mkSearchEngine.gotoPrev(); "));
        }
        #endregion
    }
}
