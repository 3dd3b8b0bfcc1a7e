/*
 * Backs the settings page. The offline switch and the font size are written through to the app
 * settings as soon as they change, and each change also stores a flag saying whether the value now
 * differs from the one the page opened with. The constructor records those starting values before
 * assigning the properties, so the flags compare against them. The commands forward to Utility,
 * NavigationUtils and App; bookmarks, clearing recent items and opening the homepage are enabled
 * only when they have something to act on.
 */
using System;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Pages;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;

namespace Gardaria.MobileBook.ViewModels
{
    class SettingsPageViewModel : BasePageViewModel
    {
        public SettingsPage Page { get; set; }

        private bool _initialStayOffline;
        private double _initialFontSize;
        /// <summary>
        /// Starts false, so when the saved setting is also false the constructor's assignment hits
        /// the early return, and neither the mode nor the IsCurrentPageChanged flag is written.
        /// </summary>
        private bool _stayOffline = false;

        public bool StayOffline
        {
            get
            {
                return _stayOffline;
            }
            set
            {
                if (_stayOffline == value)
                {
                    return;
                }
                _stayOffline = value;
                Utility.SetStayOfflineMode(_stayOffline);

                // Example: the page opened offline (true) and the user switches offline off, so
                // true is stored; switching it back on stores false.
                var isCurrentPageChanged = !(_stayOffline == _initialStayOffline);
                Gardaria.Core.Infrastructure.Storage.Put<bool>("IsCurrentPageChanged", isCurrentPageChanged);
                OnPropertyChanged("StayOffline");
            }
        }

        /// <summary>
        /// Fixed bounds of the font size range the page exposes alongside FontSizeValue.
        /// </summary>
        public float FontSizeMax
        {
            get
            {
                return 24;
            }
        }

        public float FontSizeMin
        {
            get
            {
                return 12;
            }
        }

        private float _fontSizeValue;

        public float FontSizeValue
        {
            get
            {
                return _fontSizeValue;
            }
            set
            {
                if (_fontSizeValue == value)
                {
                    return;
                }
                _fontSizeValue = value;
                // The float is rounded to a whole size, so 15.6 becomes 16. The setting is
                // rewritten only when that whole size differs from the stored one, so small moves
                // that round to the same size do not rewrite it.
                var newFontSize = (int)Math.Round(_fontSizeValue);
                if (newFontSize != Settings.FontSize)
                {
                    Utility.SetFontSize(newFontSize);
                }
                var isFontChanged = !(newFontSize == _initialFontSize);
                Gardaria.Core.Infrastructure.Storage.Put<bool>("IsFontChanged", isFontChanged);
                OnPropertyChanged("FontSizeValue");
            }
        }

        /// <summary>
        /// Reports availability as the strings "true" and "false" rather than as a bool.
        /// </summary>
        public string IsOpenBookmarksAvailable
        {
            get
            {
                return ApplicationInstance.Bookmarks.Count > 0 ? "true" : "false";
            }
        }

        public string IsClearRecentAvailable
        {
            get
            {
                return ApplicationInstance.Recent.Count > 0 ? "true" : "false";
            }
        }

        public SettingsPageViewModel() : base()
        {
            // Captured before the property is set, so the setter's change flag compares against
            // the value at page open.
            _initialStayOffline = Settings.StayOffline;
            StayOffline = Settings.StayOffline;

            _initialFontSize = Settings.FontSize;
            FontSizeValue = Settings.FontSize;

            InitCommands();
        }

        public System.Windows.Input.ICommand OpenBookmarksCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand ShareAppCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand RateUsCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand SendFeedbackCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand OpenHomepageCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand ShowRecommendedAppsCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand ClearRecentCommand
        {
            get;
            protected set;
        }

        public System.Windows.Input.ICommand OpenUserProgressWindow
        {
            get;
            protected set;
        }

        private void InitCommands()
        {
            // Enabled only while recent items exist; once ConfirmAndClearRecent calls back,
            // IsClearRecentAvailable is raised so the page reads it again.
            ClearRecentCommand = new Command((p) =>
            {
                Utility.ConfirmAndClearRecent(Page, () =>
                {
                    OnPropertyChanged("IsClearRecentAvailable");
                });
            }, (p) => ApplicationInstance.Recent.Count > 0);

            this.OpenBookmarksCommand = new Command<string>((p) =>
            {
                NavigationUtils.OpenBookmarks();
            },
        (p) =>
        {
            return ApplicationInstance.Bookmarks.Count > 0;
        });

            // Opens the homepage and then calls GoBack. It is enabled unless the page stored under
            // CurrentPage is already the homepage, and it is also enabled when nothing is stored.
            this.OpenHomepageCommand = new Command<string>((p) =>
            {
                App.OpenHomepage(false);
                GoBack();
            }, 
            (p) =>
            {
                var res = true;
                var serializedPageInfo = Gardaria.Core.Infrastructure.Storage.Get("CurrentPage", string.Empty);
                if (!string.IsNullOrWhiteSpace(serializedPageInfo))
                {
                    res = !PageInfo.FromSettingsString(serializedPageInfo).IsHomepage();
                }
                return res;
            });

            this.OpenUserProgressWindow = new Command(() =>
            {
                NavigationUtils.OpenUserProgressWindow();
            });

            this.ShareAppCommand = new Command(() =>
            {
                Utility.ShareApp();
            });

            this.RateUsCommand = new Command(() =>
            {
                Utility.RateUsNow();
            });

            this.ShowRecommendedAppsCommand = new Command(() =>
            {
                Utility.OpenRecommendedApps();
            });

            this.SendFeedbackCommand = new Command(() =>
            {
                Utility.SendFeedback();
            });
        }
    }
}
