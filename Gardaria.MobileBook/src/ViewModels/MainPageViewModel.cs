/*
 * Drives the main dictionary page. It holds the current PageInfo and turns it into a
 * WebViewSource: an online URL, offline article HTML, advanced-search HTML or a not-found page. It
 * also reacts to the navigation, load and check events that MainPage forwards from its web view.
 * Callers set CurrentPage and then call OpenPage, which branches on SearchMode and resets
 * _pageProcessed; the load-finished and page-checked handlers then do their once-per-page work.
 * The History, Bookmarks and Recent lists come from ApplicationInstance and are saved to storage
 * or file as they change. IsStayOffline and IsNoInternetConnection together drive
 * Infrastructure.IsWorkingOffline through UpdateIsOfflineMode.
 */
using System;
using Xamarin.Forms;
using System.Windows.Input;
using Gardaria.MobileBook.Pages;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Utils;
using Gardaria.MobileBook.Localization;
using Gardaria.Core;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.DataModels;

namespace Gardaria.MobileBook.ViewModels {
	public class MainPageViewModel : BasePageViewModel {
        /// <summary>
        /// Used without null checks for alerts, JavaScript execution, find-in-page and broken-link
        /// checks, so it must be assigned before any of those paths run.
        /// </summary>
        public MainPage Page { get; set; }
		private bool _pageOpened;
        /// <summary>
        /// OpenPage sets this to false and OnWebViewPageChecked sets it to true. While it is false,
        /// the font, broken-link, homepage-caching, version-injection and logging steps run; once
        /// it is true, repeated web view events for the same page skip them.
        /// </summary>
        private bool _pageProcessed;
		/// <summary>
		/// Used as a back stack: the last element is the page being shown, and earlier elements are
		/// the pages to go back to.
		/// </summary>
		private List<PageInfo> History;
		private PageList Bookmarks;
        private PageList Recent;
		
        /// <summary>
        /// InitProperties must run before InitDb. InitProperties clears IsInitializing, and InitDb
        /// may then set it to true; in the reverse order the spinner would be hidden while the
        /// database is still initializing.
        /// </summary>
        public MainPageViewModel()
		{
            History = ApplicationInstance.History;
			Bookmarks = ApplicationInstance.Bookmarks;
            Recent = ApplicationInstance.Recent;
			InitProperties();
			InitDb();
			InitCommands();
		}
		
		#region Commands region
		public ICommand OpenSearchPageCommand { get; protected set; }
		public ICommand AddToBookmarksCommand { get; protected set; }
		public ICommand ShareCommand { get; protected set; }
		public ICommand BackCommand { get; protected set; }
		public ICommand OpenBookmarksCommand { get; protected set; }
        public ICommand ShareAppCommand { get; protected set; }
		public ICommand SendFeedbackCommand { get; protected set; }
        public ICommand RateUsCommand { get; protected set; }
		public ICommand OpenHomepageCommand { get; protected set; }
        public ICommand SwitchStayOfflineCommand { get; protected set; }
        public ICommand SetFontSizeCommand { get; protected set; }
        public ICommand OpenDatePickerCommand { get; protected set; }
        public ICommand OpenSettingsCommand { get; protected set; }
        public ICommand ShowRecommendedAppsCommand { get; protected set; }
        public ICommand ClearRecentCommand { get; protected set; }
        public ICommand OpenUserProgressWindow { get; protected set; }

		protected void InitCommands()
		{
			// Toggles the bookmark. A page that is not yet bookmarked is added as a separate
			// PageInfo snapshot, so later in-place edits to CurrentPage (such as the title set in
			// OnWebViewPageChecked) do not alter the stored bookmark. A page that is already
			// bookmarked is removed only after the user confirms.
			AddToBookmarksCommand = new Command(async (p) =>
            {
                // Rechecked inside the body because Execute can be invoked regardless of what the
                // can-execute lambda returns.
                if (CurrentPage == null || !CurrentPage.IsBookmarkable())
                {
                    return;
                }
			    var headWord = CurrentPage.GetHeadWord();
				if (CanAddToBookmarks())
				{
					try
					{
                        var newPageInfo = new PageInfo
                        {
                            Word = CurrentPage.Word,
                            Date = DateTime.UtcNow,
                            SearchMode = CurrentPage.SearchMode,
                            WordUrl = CurrentPage.WordUrl,
                            ArticleId = CurrentPage.ArticleId,
                            NextArticleId = CurrentPage.NextArticleId,
                            PrevArticleId = CurrentPage.PrevArticleId,
                            Title = headWord,
                            ArticleNumber = CurrentPage.ArticleNumber
                        };
						Bookmarks.Add(newPageInfo);
                        // Saved after every add or remove, so the bookmark file always matches the
                        // in-memory list.
                        Bookmarks.SaveToFile();
					}
					catch (Exception e)
					{
                        Gardaria.Commons.Log.Logger.Error(e, "Error adding bookmark");
					}
				}
				else
				{
                    bool answer = await Page.DisplayAlert(string.Empty, string.Format(AppResources.BookmarkRemove, headWord), AppResources.Yes, AppResources.No);
					if (answer) 
                    {
						Bookmarks.RemoveItemByPageInfo(CurrentPage);
                        Bookmarks.SaveToFile();
					}
				}

				// Raised on every path, including a declined removal, so the star icon is
				// recomputed from the current bookmark list.
				OnPropertyChanged("BookmarkIcon");
			}, 
			(p) => CurrentPage != null && !CurrentPage.IsHomepage() && !CurrentPage.IsSpecial);
			
			OpenSearchPageCommand = new Command(() => 
			{
				OpenSearchPage();
			});
			
			// Only a found, regular-mode article can be shared as a page; home, special,
			// advanced-search and not-found pages share the app instead.
			ShareCommand = new Command(() => 
			{
                if (CurrentPage == null || CurrentPage.IsHomepage() || CurrentPage.IsSpecial || CurrentPage.SearchMode != SearchMode.Regular || CurrentPage.IsWordNotFound)
                {
                    Utility.ShareApp();
                }
                else
                {
                    SharePage();                    
                }
			});

            ShareAppCommand = new Command(() =>
            {
                Utility.ShareApp();
            });

			// The string parameter is ignored. Going back needs at least two history entries,
			// because the last entry is the page already shown.
			BackCommand = new Command<string>((wordsInHistoryCount) => 
			{
				GoBackInHistory();
                
			}, 
			(wordsInHistoryCount) => CanGoBackInHistory());
			
            OpenBookmarksCommand = new Command<string>((p) => NavigationUtils.OpenBookmarks(),
                                                        (p) => Bookmarks.Count > 0);

            // Recent is cleared only after Utility confirms with the user; the callback then
            // refreshes IsClearRecentAvailable so bound controls update.
            ClearRecentCommand = new Command<string>(
                (p) => Utility.ConfirmAndClearRecent(Page, () => 
            {
                    OnPropertyChanged("IsClearRecentAvailable");
            }), 
                (p) => Recent.Count > 0);
			
			RateUsCommand = new Command(Utility.RateUsNow);
			
			SendFeedbackCommand = new Command(Utility.SendFeedback);
			
			OpenHomepageCommand = new Command<string>((isOpenHomepageAvailable) => OpenHomepage(),
				(isOpenHomepageAvailable) => CurrentPage != null && !CurrentPage.IsHomepage());

            SetFontSizeCommand = new Command(OpenChangeFontSizeWindow);

            // After the mode flips, the current page is reopened so that OpenCurrentPage picks the
            // URL or the offline content path under the new setting.
            SwitchStayOfflineCommand = new Command(() =>
                {
                    SetStayOfflineMode(!Settings.StayOffline);
                    OpenPage();
                });

            OpenDatePickerCommand = new Command(OpenDatePicker);

            // Navigation is pushed on the main thread, and the event is tracked only after the
            // push completes.
            OpenSettingsCommand = new Command(() => Device.BeginInvokeOnMainThread(async () => 
            {
                await NavigationUtils.PushAsync(App.GetSettingsPage());
                Logger.Track(TrackEvent.OpenSettings);
			}));

            ShowRecommendedAppsCommand = new Command(Utility.OpenRecommendedApps);

            OpenUserProgressWindow = new Command(NavigationUtils.OpenUserProgressWindow);
        }
        #endregion
		
        public void OpenSearchPage()
        {
			Device.BeginInvokeOnMainThread(async () => 
			{
				await NavigationUtils.PushAsync(App.GetSearchPage());
                Logger.Track(TrackEvent.OpenSearchPage);
			});
        }
        #region Properties region
        /// <summary>
        /// IsStayOffline starts as a copy of the stored setting; every other UI flag starts
        /// cleared.
        /// </summary>
        private void InitProperties()
        {
            IsInitializing = false;
            IsBusy = false;
            IsAdsVisible = true;
            IsStayOffline = Settings.StayOffline;
            IsNoInternetConnection = false;
            IsTryingToRestoreConnection = false;
            IsFindInPagePanelVisible = false;
        }

        private bool _isInitializing;
        /// <summary>
        /// Unlike the other setters, this one has no equality check, so it raises both
        /// notifications on every assignment.
        /// </summary>
        public bool IsInitializing
        {
            get { return _isInitializing; }
            protected set
            {
                _isInitializing = value;
                OnPropertyChanged("IsInitializing");
                OnPropertyChanged("IsSpinnerRunning");
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            protected set 
            { 
				if (_isBusy == value)
					return;
				
                _isBusy = value;
                OnPropertyChanged("IsBusy");
                OnPropertyChanged("IsSpinnerRunning");
            }
        }

        /// <summary>
        /// Has no backing field; the IsBusy and IsInitializing setters raise its change
        /// notification.
        /// </summary>
        public bool IsSpinnerRunning
        {
            get { return IsBusy || IsInitializing; }
        }

        private bool _isAdsVisible;
        public bool IsAdsVisible
        {
            get { return _isAdsVisible; }
            protected set 
            { 
				if (_isAdsVisible == value)
					return;
				
                _isAdsVisible = value;
                OnPropertyChanged("IsAdsVisible");
            }
        }

        private bool _isStayOffline;
        /// <summary>
        /// Choosing offline also clears the no-connection flag, since a deliberate offline mode
        /// replaces it. UpdateIsOfflineMode then recomputes the global offline flag.
        /// </summary>
        public bool IsStayOffline
        {
            get { return _isStayOffline; }
            protected set
            {
                if (_isStayOffline == value)
                    return;

                _isStayOffline = value;
                if (_isStayOffline)
                {
                    IsNoInternetConnection = false;
                }
                OnPropertyChanged("IsStayOffline");
                OnPropertyChanged("StayOfflineToolbarItemCaption");
                UpdateIsOfflineMode();
            }
        }
		
        private bool _isNoInternetConnection;
        public bool IsNoInternetConnection
        {
            get { return _isNoInternetConnection; }
            protected set
            {
                // Setting the flag to true is ignored when the user chose offline or the app is
                // offline-only; setting it to false always gets through. For example, with
                // IsStayOffline true, OnWebViewLoadError leaves this flag false.
                if ((IsStayOffline || Utility.IsOfflineOnly()) && value)
                {
                    return;
                }

                if (_isNoInternetConnection == value)
                    return;

                _isNoInternetConnection = value;
                OnPropertyChanged("IsNoInternetConnection");
                OnPropertyChanged("NoInternetConnectionCaption");
                UpdateIsOfflineMode();
            }
        }

        private bool _isTryingToRestoreConnection;
        public bool IsTryingToRestoreConnection
        {
            get { return _isTryingToRestoreConnection; }
            protected set
            {
                if (_isTryingToRestoreConnection == value)
                    return;

                _isTryingToRestoreConnection = value;
                OnPropertyChanged("IsTryingToRestoreConnection");
                OnPropertyChanged("NoInternetConnectionCaption");
            }
        }

        public string NoInternetConnectionCaption
        {
            get
            {
                return IsTryingToRestoreConnection ? AppResources.NoInternetAvailableRetrying : AppResources.NoInternetAvailable;
            }
        }

        /// <summary>
        /// Every assignment in this class creates a new source object, so the equality guard only
        /// skips reassigning the same instance.
        /// </summary>
        private WebViewSource _webViewSource;
        public WebViewSource WebViewSource
        {
            get { return _webViewSource; }
            protected set
            {
                if (_webViewSource == value)
                    return;

                _webViewSource = value;
                OnPropertyChanged("WebViewSource");
            }
        }
        
        private PageInfo _previousPage;
		private PageInfo _currentPage;
        /// <summary>
        /// Assigning a page that equals the current one (per PageInfo.Equals) does nothing. Any
        /// other page leaves find-in-page mode, is saved and is announced. Assigning does not load
        /// anything; callers follow with OpenPage. In-place edits such as CurrentPage.Word = x
        /// bypass this setter, which is why the code calls SaveCurrentPage after them.
        /// </summary>
        public PageInfo CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != null && _currentPage.Equals(value))
                {
                    return;
                }

                if (_currentPage != null)
                {
                    _previousPage = _currentPage.CreateCopy();
                }
                _currentPage = value;
                IsFindInPageMode = false;
                SaveCurrentPage();
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Yields -1 when there is no page or when its number is below 1. For example,
        /// ArticleNumber 0 gives -1 and ArticleNumber 7 gives 7.
        /// </summary>
        public int CurrentArticleNumber { 
            get { 
                return CurrentPage == null || CurrentPage.ArticleNumber < 1 ? -1 : CurrentPage.ArticleNumber;
            }
        }

        private void SaveCurrentPage()
        {
            // A null page is saved as the home page, so OnPageAppearing can always read back a
            // valid page string.
            var page = CurrentPage ?? PageInfo.HomePage;
            Gardaria.Core.Infrastructure.Storage.Put("CurrentPage", page.ToSettingString());
            UpdateBottomToolbar();
            OnPropertyChanged("BookmarkIcon");
            OnPropertyChanged("wordsInHistoryCount");
            OnPropertyChanged("IsOpenHomepageAvailable");
        }
        /// <summary>
        /// While the database is not ready, IsInitializing keeps the spinner on until the
        /// DbInitialized event clears it. Navigation and next-article taps are ignored during that
        /// time.
        /// </summary>
        private void InitDb()
        {
            if (ApplicationInstance.IsDbInitialized)
            {
                IsInitializing = false;
            }
            else
            {
                IsInitializing = true;
	            ApplicationInstance.DbInitialized += (o, e) => IsInitializing = false;
            }
        }

        public string StayOfflineToolbarItemCaption
		{
			get
			{
				// Reads Settings directly rather than IsStayOffline, so the caption follows the
				// stored setting.
				return Settings.StayOffline ? AppResources.SwitchOnline : AppResources.SwitchOffline;
			}
		}

        /// <summary>
        /// Home and special pages get the disabled icon. A page already in Bookmarks gets the gold
        /// icon, and any other page gets the plain one. On Windows Phone the path gains an Assets/
        /// prefix; for example, a bookmarked article there yields Assets/bookmarks_gold.png.
        /// </summary>
        public string BookmarkIcon
        {
            get
            {
                string icon = "";
                if (CurrentPage == null || CurrentPage.IsHomepage() || CurrentPage.IsSpecial)
                {
                    icon = "bookmarks_disabled.png";
                }
                else
                {
                    icon = CanAddToBookmarks() ? "bookmarks.png" : "bookmarks_gold.png";
                }

                if (Device.OS == TargetPlatform.WinPhone)
                {
                    icon = "Assets/" + icon;
                }
                return icon;
            }
        }

		/// <summary>
		/// Exposed as a string, like IsOpenHomepageAvailable; the Back and Homepage commands take a
		/// string parameter of matching name but ignore its value.
		/// </summary>
		public string WordsInHistoryCount
		{
			get
			{
				if (History != null)
					return History.Count.ToString();
				
				return "0";
			}
		}

		public string IsOpenHomepageAvailable
		{
			get
			{
                return CurrentPage != null && !CurrentPage.IsHomepage() ? "true" : "false";
			}
		}

        public string IsClearRecentAvailable
        {
            get
            {
                return Recent.Count > 0 ? "true" : "false";
            }
        }

        /// <summary>
        /// True when Bookmarks does not yet contain the current page; the lookup passes true where
        /// the Recent lookup passes false.
        /// </summary>
        private bool CanAddToBookmarks()
		{
            return !Bookmarks.ContainsPage(CurrentPage, true);
		}
        #endregion

        /// <summary>
        /// Other pages communicate through Storage flags that are read here when this page comes
        /// back into view. A pending page change takes priority; if both flags are set, the font
        /// flag stays set until a later appearance with no page change.
        /// </summary>
        public void OnPageAppearing()
        {
            IsStayOffline = Settings.StayOffline;
            IsFindInPageMode = false;
            if (Gardaria.Core.Infrastructure.Storage.Get("IsCurrentPageChanged", false))
			{
                var currentPageString = Gardaria.Core.Infrastructure.Storage.Get("CurrentPage", string.Empty);
                if (!string.IsNullOrWhiteSpace(currentPageString))
                {
                    var page = PageInfo.FromSettingsString(currentPageString);
                    // An InPage entry stands for a find-in-page request, not a new page. The shown
                    // page is kept, find mode is switched on so OpenPage runs FindInPage instead
                    // of reloading, and SaveCurrentPage overwrites the stored InPage entry with
                    // the real current page.
                    if (page.SearchMode == SearchMode.InPage && CurrentPage != null)
                    {
                        IsFindInPageMode = true;
                        FindOnPageSearchWord = page.Word;
                        SaveCurrentPage();
                    }
                    else
                    {
                        CurrentPage = PageInfo.FromSettingsString(currentPageString);
                    }
                }
                else 
                {
                    CurrentPage = PageInfo.HomePage;
                }
				// Cleared before OpenPage so that a later appearance does not reload the same
				// stored page again.
				Gardaria.Core.Infrastructure.Storage.Put("IsCurrentPageChanged", false);
                OpenPage();
			}
            else if (Gardaria.Core.Infrastructure.Storage.Get("IsFontChanged", false))
            {                
                Gardaria.Core.Infrastructure.Storage.Put("IsFontChanged", false);
                ApplyFontSize(Settings.FontSize);
            }

			OnPropertyChanged("BookmarkIcon");
        }
		
        /// <summary>
        /// Expects CurrentPage to be set. In find mode it only reruns the search. For the regular
        /// mode, OpenCurrentPage is not awaited, so tracking, the rate reminder and history run as
        /// soon as that method reaches its first await. The advanced modes are awaited, so those
        /// steps wait until the result HTML is assigned.
        /// </summary>
        public async void OpenPage(bool isDeepLink = false)
        {
            if (IsFindInPageMode)
            {
                FindInPage(FindOnPageSearchWord);
                return;
            }

			IsBusy = true;
            // Lets the load-finished and page-checked handlers do their once-per-page work again
            // for this navigation.
            _pageProcessed = false;

            FindOnPageSearchWord = string.Empty;
            IsFindInPagePanelVisible = false;
            switch (CurrentPage.SearchMode)
            {
                case SearchMode.Regular:
                    OpenCurrentPage();
                    break;
                case SearchMode.StartWith:
                case SearchMode.EndWith:
                case SearchMode.Contain:
                case SearchMode.Wildcard:
                    var html = await ContentProvider.GetAdvancedSearchResultAsync(CurrentPage);
                    WebViewSource = new HtmlWebViewSource
                    {
                        Html = html
                    };
                    break;
                default:
                    break;
            }
            
            Logger.Track(TrackEvent.OpenWord, new Dictionary<string, string> { { "Page", CurrentPage.GetPageInfo() } });
            Gardaria.Core.Environment.Current.SetLastActivity();

            // Deep-link opens neither count toward nor trigger the rate prompt.
            if (!isDeepLink)
            {
                RateUsReminder();
            }

            AddCurrentWordToHistory();

            OnPropertyChanged("WordsInHistoryCount");
            OnPropertyChanged("BookmarkIcon");
            OnPropertyChanged("IsOpenHomepageAvailable");

            Gardaria.Core.Infrastructure.OnPageOpened();

            // Android is notified here, when the page is opened; iOS is notified from the web view
            // handlers once the content has loaded.
            if (Device.OS == TargetPlatform.Android && CurrentPage.SearchMode == SearchMode.Regular)
            {
                ApplicationInstance.OnPageChanged(CurrentPage);
            }

            _pageOpened = true;
        }

        /// <summary>
        /// For a non-home, non-special page in database mode, the word is first resolved against
        /// the local index. With NeedsCheck set, an exact or else a similar match rewrites the page
        /// fields. Without it, only an exact match is required and the fields are left unchanged.
        /// Finally the page is loaded from its online URL or from offline content.
        /// </summary>
        protected async void OpenCurrentPage()
        {
            if (!CurrentPage.IsHomepage() && !CurrentPage.IsSpecial && Utility.UseDatabase)
            {
                var exactWordIndex = await ContentProvider.GetWordIndexAsync(CurrentPage);

                // An exact match whose Id is 1 is replaced by PageInfo.HomePage, and the rest of
                // the method then works on the home page.
                if (exactWordIndex != null && exactWordIndex.Id == 1)
                {
                    CurrentPage = PageInfo.HomePage;
                }

                if (CurrentPage.NeedsCheck)
                {
                    if (exactWordIndex == null)
                    {
                        //если слово не найдено в точном совпадении - ищем похожее слово
                        var globalIndex = await ContentProvider.GetSimilarWordIndexAsync(CurrentPage);
                        if (globalIndex != null)//если схожее слово найдено, присваиваем в CurrentPage значение похожего
                        {
                            // The page is edited in place, which bypasses the CurrentPage setter,
                            // so SaveCurrentPage is called to persist it and refresh the toolbar.
                            CurrentPage.Word = globalIndex.Word;
                            CurrentPage.Id = globalIndex.Id;
                            CurrentPage.WordUrl = globalIndex.Url;
                            CurrentPage.ArticleId = globalIndex.ArticleId;
                            CurrentPage.PrevArticleId = globalIndex.PrevArticleId;
                            CurrentPage.NextArticleId = globalIndex.NextArticleId;
                            CurrentPage.ArticleNumber = globalIndex.ArticleNumber;
                            SaveCurrentPage();
                        }
                        else//не нашли даже схожего - вывод Не найдено
                        {
                            ShowWordNotFoundOrDidYouMean();
                            return;
                        }
                    }
                    else
                    {
                        //если слово слово найденное в точном присваеваем в CurrentPage значения данного слова
                        CurrentPage.Id = exactWordIndex.Id;
                        CurrentPage.WordUrl = exactWordIndex.Url;
                        CurrentPage.ArticleId = exactWordIndex.ArticleId;
                        CurrentPage.PrevArticleId = exactWordIndex.PrevArticleId;
                        CurrentPage.NextArticleId = exactWordIndex.NextArticleId;
                        CurrentPage.ArticleNumber = exactWordIndex.ArticleNumber;
                        SaveCurrentPage();
                    }
                }
                else
                {
                    if (exactWordIndex == null)//если найденного слова нету выводим Не найдено else уходим дальше и выводим результат
                    {
                        ShowWordNotFoundOrDidYouMean();
                        return;
                    }
                }
            }

            // Online loading adds the word to Recent right away; the offline path adds it only
            // after offline content has been found.
            if (!Settings.StayOffline && !Utility.IsOfflineOnly())
            {
                var url = CurrentPage.GetUrl();
                WebViewSource = new UrlWebViewSource() { Url = url };

                AddCurrentWordToRecent();
            }
            else//если нету то уходим в оффлайн открыть
            {
                OpenOfflinePage();
            }
        }

        /// <summary>
        /// Books and acronym builds use local homepage content. Otherwise the cached online
        /// homepage saved by SaveOfflineHomepageContent is used.
        /// </summary>
        private void OpenOfflineHomepage()
        {
            string html;
            if (Utility.IsBook())
            {
                html = ContentProvider.GetOfflineBookHomepage();
            } 
            else if (Utility.IsAcronyms())
            {
                html = ContentProvider.GetLocalHomepageContent();
            }
            else 
            {
                // A CSS rule hiding class online is inserted before the first closing style tag,
                // so links needing a connection are hidden. For example, <style>a{}</style>
                // becomes <style>a{}.online {visibility: hidden; display: none;} </style>. Empty
                // or style-less HTML is left as is.
                html = Gardaria.Core.Infrastructure.Storage.Get("HomepageHtml", string.Empty);
                //show only offline links
                html = html.Replace("</style>", ".online {" + "visibility: hidden; display: none;" + "} </style>");
            }

            WebViewSource = new HtmlWebViewSource
            {
                Html = html
            };

            Logger.Track(TrackEvent.OpenOfflineHomapage);
        }

        /// <summary>
        /// Special pages are skipped and IsBusy is left untouched for them. Otherwise the page
        /// fields are filled from offline content, or a no-internet page is shown when offline use
        /// is not possible. The finally block clears IsBusy whether or not the lookup throws.
        /// </summary>
        private async void OpenOfflinePage()
        {
            if (CurrentPage.IsSpecial)
            {
                return;
            }

            IsBusy = true;

            try
            {
                if (CurrentPage.IsHomepage())
                {
                    OpenOfflineHomepage();
                }
                else if (Utility.CanUseOffline())
                {
                    // The offline record supplies word, head word, description, quiz and article
                    // number. These are copied into the page in place and then saved, which
                    // enables the quiz and article navigation buttons.
                    var content = await ContentProvider.GetOfflineContentAsync(CurrentPage);
                    CurrentPage.Word = content.Word;
                    CurrentPage.Title = content.HeadWord;
                    CurrentPage.Description = content.Description;
                    CurrentPage.Quiz = content.Quiz;
                    CurrentPage.ArticleNumber = content.ArticleNumber;
                    SaveCurrentPage();
                    OnPropertyChanged("BookmarkIcon");

                    WebViewSource = new HtmlWebViewSource { Html = content.Html };
                    AddCurrentWordToRecent();

                    Logger.Track(TrackEvent.OpenOfflinePage);
                }
                else
                {
                    var noInternetHtml = ContentProvider.GeNoInternetAvailable(CurrentPage);
                    WebViewSource = new HtmlWebViewSource
                        {
                            Html = noInternetHtml
                        };
                }
            }
            finally
            {
                IsBusy = false;
            }
            
            //set and show offline mode panel
            if (!Settings.StayOffline && !Utility.IsOfflineOnly())
            {
                // Reaching the offline path while online mode is selected is treated as a lost
                // connection: the no-internet panel is raised and any retry indicator is stopped.
                IsNoInternetConnection = true;
                IsTryingToRestoreConnection = false;
            }

            UpdateIsOfflineMode();
		}

		public void OpenHomepage()
		{
			CurrentPage = PageInfo.HomePage;
			OpenPage();
		}

        /// <summary>
        /// The not-found flag is set and saved before the HTML is fetched; ShareCommand reads this
        /// flag to fall back to sharing the app.
        /// </summary>
        private async void ShowWordNotFoundOrDidYouMean()
        {
            CurrentPage.IsWordNotFound = true;
            SaveCurrentPage();
            var html = await ContentProvider.GetWordNotFound(CurrentPage);
            WebViewSource = new HtmlWebViewSource { Html = html };
        }

        private void AddCurrentWordToRecent()
        {
            // Home, special and already-listed pages are not added, so Recent holds no duplicates
            // by the ContainsPage test.
            if (CurrentPage.IsHomepage() || CurrentPage.IsSpecial || Recent.ContainsPage(CurrentPage, false))
            {
                return;
            }
            Recent.Add(CurrentPage);
            // Add appends, so index 0 is the oldest entry. With 20 entries, adding a 21st removes
            // the first and leaves 20.
            while (Recent.Count > 20)
            {
                Recent.RemoveAt(0);
            }
            Recent.SaveToFile();
            OnPropertyChanged("IsClearRecentAvailable");
        }
		
		public bool CanGoBackInHistory()
		{
			return History != null && History.Count > 1;
		}
		
        /// <summary>
        /// Pops the current page and reopens the one before it. With history [A, B, C], C is
        /// removed, B becomes current, and OpenPage does not add B again because it already equals
        /// the last entry, so history stays [A, B].
        /// </summary>
        public bool GoBackInHistory()
        {
			if (!CanGoBackInHistory())
				return false;
			
			History.RemoveAt(History.Count - 1);
			CurrentPage = History.Last();
            OpenPage();
			
            return true;
        }

		private void AddCurrentWordToHistory()
		{
            // Consecutive duplicates are collapsed: the page is appended only when it differs from
            // the last entry.
            if (History.Count == 0 || (History.Count > 0 && !History.Last().Equals(CurrentPage)))
            {
				History.Add(CurrentPage);
                OnPropertyChanged("WordsInHistoryCount");
                OnPropertyChanged("IsOpenHomepageAvailable");
			}
		}

		private void SharePage()
		{
            var message = Utility.GetPageShareMessage(CurrentPage);
            Gardaria.Core.Infrastructure.Sharer.Share(message, GardariaLocalizer.GetString("SharePage"));
            Logger.Track(TrackEvent.SharePage);
		}

        /// <summary>
        /// Shares a text selection together with the page it came from; it does nothing on home and
        /// special pages.
        /// </summary>
        public void ShareText(string text)
        {
            if (CurrentPage == null || CurrentPage.IsHomepage() || CurrentPage.IsSpecial)
            {
                return;
            }
            var message = Utility.GetTextShareMessage(CurrentPage, text);
            Gardaria.Core.Infrastructure.Sharer.Share(message, GardariaLocalizer.GetString("SharePage"));
            Logger.Track(TrackEvent.ShareText);
        }

        public void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Every navigation is cancelled first. The web view never follows links by itself;
            // this method decides what to load and does it through CurrentPage, OpenPage and
            // WebViewSource.
            e.Cancel = true;

            if (IsInitializing)
            {
                return;
            }

            // The homepage address prefix and blank pages are left cancelled with no further
            // action.
            if (e.Url.StartsWith("http://www.reference-site.example/_/mdict-hp.aspx") || e.Url == "about:blank")
            {
                return;
            }

            // External links go to the system browser; exceptions from OpenUri are swallowed, and
            // the current page stays as it is.
            if (Utility.IsExternalLink(e.Url))
            {
                try
                {
                    Device.OpenUri(new Uri(e.Url));
                } 
                catch (Exception)
                {}
                return;
            }

            // Find mode is cleared so that the OpenPage call below loads content instead of
            // rerunning a search.
            IsFindInPageMode = false;
            // Action URLs change connection state and then reopen the current page; other URLs are
            // parsed into a new page, and unparseable ones are ignored.
            if (ContentProvider.IsAction(e.Url))
            {
                var action = ContentProvider.GetAction(e.Url);
                if (action == ContentProvider.SwitchOnlineAction)
                {
                    SetStayOfflineMode(false);
                } 
                else if (action == ContentProvider.TryRestoreConnection)
                {
                    TryToRestoreConnection();
                }
            }
            else
            {
                var page = Utility.GetPageFromUrl(e.Url);
                if (page == null)
                    return;
                CurrentPage = page;
            }
            OpenPage();
        }

        public void OnWebViewLoadStarted(object sender, EventArgs<Common.PageLoadInfo> e)
        {
            IsBusy = true;
        }
        
        /// <summary>
        /// The first finished load of each opened page applies the stored font size and starts the
        /// broken-link check; on iOS a regular, non-home page is also reported to
        /// ApplicationInstance.
        /// </summary>
        public void OnWebViewLoadFinished(object sender, EventArgs<Common.PageLoadInfo> e)
        {
            IsBusy = false;

            if (!_pageProcessed)
            {
                ApplyFontSize(Settings.FontSize);
                CheckBrokenLinks();

                if (Device.OS == TargetPlatform.iOS && CurrentPage != null && !CurrentPage.IsHomepage() && CurrentPage.SearchMode == SearchMode.Regular)
                {
                    ApplicationInstance.OnPageChanged(CurrentPage);
                }
            }

            UpdateInfoToolbarForiOS();
        }

        /// <summary>
        /// A load error marks the connection as lost and falls back to offline content for the same
        /// CurrentPage. If the user chose offline, the no-connection flag stays false because of
        /// its setter guard.
        /// </summary>
        public void OnWebViewLoadError(object sender, EventArgs<Common.PageLoadInfo> e)
        {
            IsBusy = true;
            IsNoInternetConnection = true;
            UpdateIsOfflineMode();
            OpenOfflinePage();

            UpdateInfoToolbarForiOS();
        }

        /// <summary>
        /// On error, this falls back to offline content. On success, it copies the page's title,
        /// and on the home page it adds the version, caches the HTML and logs; other pages are
        /// logged and, on iOS, reported with their description. Each of those helpers checks
        /// _pageProcessed, so it must stay false until they have run.
        /// </summary>
        public void OnWebViewPageChecked(object sender, EventArgs<Common.PageLoadInfo> e)
        {
            if (e.Value.IsError)
            {
                IsBusy = true;
                IsNoInternetConnection = true;
                OpenOfflinePage();
            }
            else
            {
                IsNoInternetConnection = false;
                CurrentPage.Title = e.Value.Title;
                SaveCurrentPage();
                OnPropertyChanged("BookmarkIcon");
                IsBusy = false;
                if (CurrentPage.IsHomepage())
                {
                    AddVersionToPage();
                    SaveOfflineHomepage();
                    LogOpenOnlineHomepage();
                }
                else
                {
                    LogOpenOnlineContentPage();
					if (!_pageProcessed && Device.OS == TargetPlatform.iOS && CurrentPage != null && !CurrentPage.IsHomepage() && !CurrentPage.IsSpecial && CurrentPage.SearchMode == SearchMode.Regular)
					{
                        CurrentPage.Description = e.Value.SpotlightDescription;
                        ApplicationInstance.OnPageChanged(CurrentPage);	
					}
                }
            }

            IsTryingToRestoreConnection = false;
            // From here on, repeated check events for the same page skip the once-only steps.
            _pageProcessed = true;
            UpdateInfoToolbarForiOS();
        }
		
		//for iOS there is no changes updates to toolbar otherwise
        private void UpdateInfoToolbarForiOS()
        {
            // The property setters suppress unchanged values, so these notifications are re-raised
            // here unconditionally.
            if (Device.OS != TargetPlatform.iOS)
            {
                return;
            }
			
            OnPropertyChanged("IsStayOffline");
            OnPropertyChanged("StayOfflineToolbarItemCaption");
            OnPropertyChanged("IsNoInternetConnection");
            OnPropertyChanged("NoInternetConnectionCaption");
        }
		
        private void CheckBrokenLinks()
        {
            // Only regular online articles are checked; home, special, advanced-search and offline
            // pages return at once.
            if (CurrentPage.IsHomepage() || CurrentPage.IsSpecial || CurrentPage.SearchMode != SearchMode.Regular || Gardaria.Core.Infrastructure.IsWorkingOffline || Utility.IsOfflineOnly())
            {
                return;
            }
            
            Page.PerformBrokenLinksCheck();
        }
        
		/// <summary>
		/// Holds the token for the one outstanding link check. A new request cancels the previous
		/// one, so a late result for an older page is dropped through OperationCanceledException.
		/// </summary>
		private CancellationTokenSource _checkLinksCT;
		public async void OnGetLinksForCheck(object sender, string links)
        {
            if (string.IsNullOrWhiteSpace(links))
            {
                return;
            }

			if (_checkLinksCT != null)
			{
				_checkLinksCT.Cancel();
			}
			_checkLinksCT = new CancellationTokenSource();
			
			try {
                var result = await ContentProvider.GetCheckedLinksResultAsync(links, _checkLinksCT.Token);
	            // Nothing is done when the result is empty or contains no '0' character; otherwise
	            // the result is turned into a removal script.
	            if (string.IsNullOrEmpty(result) || result.IndexOf("0") == -1)
	            {
	                return;
	            }

                var js = Utility.GetRemoveBrokenLinksJs(result);

				// The await may resume off the UI thread, so the script is run on the main thread.
				Device.BeginInvokeOnMainThread(() => {
					Page.ExecuteJavascript(Utility.GetJsWrap(js));
				});

			} catch (OperationCanceledException){
				//canceled
			} catch (Exception e) {
				Logger.Error("GetCheckedLinksResultAsync: " + e.Message);
			}


        }
		
		private void UpdateIsOfflineMode()
        {
            // The global flag is the OR of both inputs. A lost connection with online mode gives
            // true, a working connection with stay-offline gives true, and only a working
            // connection with online mode gives false.
            Gardaria.Core.Infrastructure.IsWorkingOffline = IsNoInternetConnection || Settings.StayOffline;
        }
		
		//when page loaded from offline file it doesn't get proper event from webview, so we track it from onlde JS
        private void LogOpenOnlineContentPage()
        {
            if (_pageProcessed)
            {
                return;
            }
            Logger.Track(TrackEvent.OpenOnlineContentPage);
        }

        /// <summary>
        /// Runs once per opened page, and only on the home page, from OnWebViewPageChecked.
        /// </summary>
        private void AddVersionToPage()
        {
            if (_pageProcessed)
            {
                return;
            }
			
            Device.BeginInvokeOnMainThread(() => {
                Page.ExecuteJavascript(Utility.GetJsWrap(Utility.GetAddVersionJs()));
            });
        }

        /// <summary>
        /// Reads the rendered homepage HTML back from the web view on the main thread and passes it
        /// to SaveOfflineHomepageContent.
        /// </summary>
        private void SaveOfflineHomepage()
        {
            if (_pageProcessed)
            {
                return;
            }
            
            Device.BeginInvokeOnMainThread(() => {
                Page.GetWebViewHtmlText((html) =>
	            {
					SaveOfflineHomepageContent(html);
	            });
            });
        }

		//when page loaded from offline file it doesn't get proper event from webview, so we track it from onlde JS
        private void LogOpenOnlineHomepage()
        {
            if (_pageProcessed)
            {
                return;
            }
			
			Logger.Track(TrackEvent.OpenOnlineHomepage);
        }

        /// <summary>
        /// Builds the offline homepage copy. The block between the banner markers is replaced by
        /// the offline ad, or removed when ads were bought, and the ads script is added before the
        /// closing body tag. The result is stored as HomepageHtml, which OpenOfflineHomepage reads.
        /// </summary>
        private void SaveOfflineHomepageContent(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
                return;

            string offlineHtml = html;

            //WP bottom ad position fix
            var wpAdStartIndex = offlineHtml.IndexOf("<!--AdBannerStart-->"); 
            var wpAdEndIndex = offlineHtml.IndexOf("<!--AdBannerEnd-->");
            string wpAd = Settings.IsRemoveAdsBought ? "" : Utility.GetOfflieBottomAd();
            if (wpAdStartIndex > -1 && wpAdEndIndex > -1)
            {
                // For example, with ads bought, x<!--AdBannerStart-->AD<!--AdBannerEnd-->y becomes
                // xy. If either marker is missing, the banner is left as it is.
                offlineHtml = offlineHtml.Substring(0, wpAdStartIndex) + wpAd + offlineHtml.Substring(wpAdEndIndex + "<!--AdBannerEnd-->".Length);
            }

            if (!Settings.IsRemoveAdsBought)
            {
                offlineHtml = offlineHtml.Replace("</body>", Utility.GetOfflieAdsScriptTag("") + "</body>");
            }
			
			Gardaria.Core.Infrastructure.Storage.Put("HomepageHtml", offlineHtml);
        }

		#region rate us reminder
        /// <summary>
        /// Pages are counted only while the user has neither declined nor rated. With status None,
        /// any returned count above 4 pushes the rate page; with status Later, the page is pushed
        /// only when the count equals the next reminder value.
        /// </summary>
        private async void RateUsReminder()
        {
            if (CurrentPage == null || Settings.RateStatus == Gardaria.Core.RateStatus.Never || Settings.RateStatus == Gardaria.Core.RateStatus.Rated)
            {
                return;
            }

            var pagesCount = Utility.IncreasePageViewedCounter();
            var reminderPageCount = Utility.GetNextRateReminder();

            if ((Settings.RateStatus == Gardaria.Core.RateStatus.None && pagesCount > 4) || 
                (Settings.RateStatus == Gardaria.Core.RateStatus.Later && pagesCount == reminderPageCount))
            {
                await NavigationUtils.PushModalAsync(App.GetRatePage());
            }
        }
        #endregion

		/// <summary>
		/// The setting is written through Utility and then read back, so IsStayOffline mirrors the
		/// stored value.
		/// </summary>
		private void SetStayOfflineMode(bool stayOffline)
		{
			Utility.SetStayOfflineMode(stayOffline);
			IsStayOffline = Settings.StayOffline;
			OnPropertyChanged("StayOfflineToolbarItemCaption");
		}

        public void OnOfflineModePanelTapped(object sender, EventArgs e)
		{
			SetStayOfflineMode(false);
			OpenPage();
		}

        /// <summary>
        /// The retry flag is raised first so the no-internet caption shows the retrying text while
        /// OpenPage reloads.
        /// </summary>
        public void OnNoInternetPanelTapped(object sender, EventArgs e)
        {
            TryToRestoreConnection();
			OpenPage();
        }
		
		/// <summary>
		/// Only sets the flag; callers reopen the page. The flag is cleared at the end of
		/// OnWebViewPageChecked or when OpenOfflinePage finds the connection lost.
		/// </summary>
		private void TryToRestoreConnection()
		{
			IsTryingToRestoreConnection = true;
		}

        private void ApplyFontSize(int fontSize)
        {
            // The call runs only if the page defines changeTextSize, so pages without it are
            // unaffected; a size of 3 gives changeTextSize(3).
            var js = "if (typeof changeTextSize == 'function') changeTextSize("+fontSize+")";
			
			Device.BeginInvokeOnMainThread(() => {
                Page.ExecuteJavascript(Utility.GetJsWrap(js));
            });
        }

        private void OpenChangeFontSizeWindow()
        { 
	        // The first callback saves the chosen size and applies it; the second only previews a
	        // size on the page without saving it.
	        DependencyService.Get<IFontChangeWindow>().ShowFontChangeWindow((newFontSize) => 
	        {
				Utility.SetFontSize(newFontSize);
				ApplyFontSize(newFontSize);
	        }, (testFontSize) => 
	        {
				ApplyFontSize(testFontSize);
	        });
        }

        private void OpenDatePicker()
        {
            var datePicker = DependencyService.Get<IDatePickerWindow>();
            var searchDate = Utility.GetCurrentPageDate(CurrentPage);			
        	datePicker.ShowDatePickerWindow(searchDate, (newDate) => 
			{
				var word = Utility.GetDateStringKey(newDate);
				// The date key becomes a regular page with NeedsCheck set, so OpenCurrentPage
				// resolves it by exact or similar lookup before loading.
				CurrentPage = new PageInfo{ Word = word, SearchMode = SearchMode.Regular, NeedsCheck = true };
                OpenPage();
			});
        }
		
		#region find on page functions
		private bool _isFindInPagePanelVisible;
		public bool IsFindInPagePanelVisible 
		{
			get { return _isFindInPagePanelVisible; }
			protected set
            {
                if (_isFindInPagePanelVisible == value)
                    return;

                _isFindInPagePanelVisible = value;
                OnPropertyChanged("IsFindInPagePanelVisible");
            }
		}

		private string _findOnPageSearchWord;
		public string FindOnPageSearchWord
        {
            get { return _findOnPageSearchWord; }
            protected set
            {
                if (_findOnPageSearchWord == value)
                    return;

                _findOnPageSearchWord = value;
                OnPropertyChanged("FindOnPageSearchWord");
            }
        }

        /// <summary>
        /// Raises no change notification. OnPageAppearing sets it, and it makes OpenPage search
        /// instead of loading. The CurrentPage setter, a navigation, OnPageAppearing and the close
        /// button clear it.
        /// </summary>
        protected bool IsFindInPageMode { get; set; }

		private int _findOnPageMatchesCount;
		public int FindOnPageMatchesCount
		{
			get { return _findOnPageMatchesCount; }
			set
			{
                if (_findOnPageMatchesCount == value)
                    return;

                _findOnPageMatchesCount = value;
                OnPropertyChanged("FindOnPageMatchesCount");
            }
		}
		
        /// <summary>
        /// A count of -1 marks the search as pending until OnFindOnPageResult reports the real
        /// count. The 40px top margin leaves room for the search panel above the page.
        /// </summary>
        public void FindInPage(string text)
        {
            FindOnPageMatchesCount = -1;
            FindOnPageSearchWord = text;

            IsFindInPagePanelVisible = true;
			
			var js = Utility.FindInPageScript;
			const int findPanelTopMargin = 40;
			// Backslashes are escaped before quotes, so the backslashes added for quotes are not
			// doubled. For example, it's becomes it\'s and a\b becomes a\\b inside the
			// single-quoted script string.
			js += string.Format(" ; document.documentElement.style.marginTop = '{0}px'; mkSearchEngine.endSearch(); mkSearchEngine.startSearch('{1}'); ", findPanelTopMargin, text.Replace("\\", "\\\\").Replace("'", "\\'"));

            Device.BeginInvokeOnMainThread(() => Page.PerformFindOnPage(js));
        }
		
		public void OnFindInPageGetMatchesCount(string matchesCount)
		{
			if (string.IsNullOrEmpty(matchesCount))
			{
				FindOnPageMatchesCount = 0;
				return;
			}
			
			int count;
			// A missing or non-numeric count is shown as 0 matches.
			FindOnPageMatchesCount = int.TryParse(matchesCount, out count) ? count : 0;
		}
		
		public void OnFindOnPageResult(object sender, string matchesCount)
        {
			OnFindInPageGetMatchesCount(matchesCount);
        }

		public void OnFindInPageCloseTapped(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => {
				// Ends the script search and restores the top margin that FindInPage shifted.
				Page.ExecuteJavascript(@" mkSearchEngine.endSearch(); document.documentElement.style.marginTop = 0; ");
			});
            IsFindInPagePanelVisible = false;
            IsFindInPageMode = false;
            FindOnPageSearchWord = "";
		}
		
		public void OnFindInPageNextTapped(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => {
                Page.ExecuteJavascript(@" mkSearchEngine.gotoNext(); ");
            });
		}
		
		public void OnFindInPagePreviousTapped(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => {
                Page.ExecuteJavascript(@" mkSearchEngine.gotoPrev(); ");
            });
		}
		#endregion

        #region wordweb functions
        public bool IsQuizAvailable 
        {
            get
            {
                return CurrentPage?.Quiz != null && !CurrentPage.IsHomepage() && !CurrentPage.IsSpecial;
            }
        }

        public bool IsPreviousAvailable
        {
            get
            {
                return CurrentPage != null && CurrentPage.HasPreviousArticle();
            }
        }

        public bool IsNextAvailable
        {
            get
            {
                return CurrentPage != null && CurrentPage.HasNextArticle();
            }
        }

        /// <summary>
        /// Called from SaveCurrentPage, so every saved page change refreshes the quiz and article
        /// navigation buttons.
        /// </summary>
        protected void UpdateBottomToolbar()
        {
            OnPropertyChanged("IsQuizAvailable");
            OnPropertyChanged("IsPreviousAvailable");
            OnPropertyChanged("IsNextAvailable");
            OnPropertyChanged("CurrentArticleNumber");
        }

        //quiz button tapped event handler
        public void OnQuizTapped(object sender, EventArgs e)
        {
            if (!IsQuizAvailable) 
            {
                return;
            }
            OpenQuizPage();
        }

        /// <summary>
        /// Saved results for the head word are applied to the page's quiz object; otherwise the
        /// quiz is reset, so answers from an earlier opening of the same object do not carry over.
        /// </summary>
        public void OpenQuizPage()
        {
            var headWord = CurrentPage.GetHeadWord();
            var quiz = CurrentPage.Quiz;

            var savedResults = ApplicationInstance.QuizResults;
            if (savedResults.ContainsKey(headWord)) 
            {
                quiz.ApplyResult(savedResults[headWord]);
            }
            else
            {
                quiz.Reset();
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await NavigationUtils.PushModalAsync(App.GetQuizPage(CurrentPage.Quiz));
                Logger.Track(TrackEvent.OpenQuizPage);
            });
        }

        //prev button tapped event handler
        public void OnPrevArticleTapped(object sender, EventArgs e)
        {
            if (!IsPreviousAvailable)
            {
                return;
            }

            // A missing previous id becomes 0, which OpenPageByArticleId ignores.
            OpenPageByArticleId(CurrentPage.PrevArticleId ?? 0);
        }

        //next button tapped event handler
        public async void OnNextArticleTapped(object sender, EventArgs e)
        {
            // Ignored while the database is initializing, since the home page case needs a
            // database lookup.
            if (!IsNextAvailable || IsInitializing)
            {
                return;
            }
            
            int id;
            if (CurrentPage.IsHomepage())
            {
                // The home page's next article comes from a global index that is fetched on first
                // use and cached in HomepageGlobalIndex.
                if (HomepageGlobalIndex == null)
                {
                    HomepageGlobalIndex = await ContentProvider.GetGlobalForHomepageAsync();
                }
                id = HomepageGlobalIndex.NextArticleId ?? 0;
            }
            else
            {
                id = CurrentPage.NextArticleId ?? 0;
            }

            OpenPageByArticleId(id);
        }

        /// <summary>
        /// Non-positive ids and ids missing from the index are ignored. A found index becomes a
        /// regular page with NeedsCheck false, so OpenCurrentPage only confirms an exact match and
        /// leaves these fields unchanged.
        /// </summary>
        protected async void OpenPageByArticleId(int articleId)
        {
            if (articleId <= 0)
            {
                return;
            }

            var index = await ContentProvider.GetGlobalIndexByArticleIdAsync(articleId);
            if (index == null)
            {
                return;
            }

            CurrentPage = new PageInfo
                {
                    Id = index.Id,
                    Word = index.Word,
                    SearchMode = SearchMode.Regular,
                    NeedsCheck = false,
                    WordUrl = index.Url,
                    ArticleId = index.ArticleId,
                    PrevArticleId = index.PrevArticleId,
                    NextArticleId = index.NextArticleId,
                    ArticleNumber = index.ArticleNumber
                };
            OpenPage();
        }

        /// <summary>
        /// Filled lazily by OnNextArticleTapped and never cleared here, so later home page taps
        /// reuse the first result.
        /// </summary>
        protected GlobalIndex HomepageGlobalIndex;
        #endregion
    }
}
