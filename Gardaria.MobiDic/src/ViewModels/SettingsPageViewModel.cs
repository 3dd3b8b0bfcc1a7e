/*
 * Backs the settings page. Its two-way properties for offline mode and font size write each change
 * through Utility, and record in Storage whether the value differs from the one captured at
 * construction. Availability properties and command predicates read the bookmark and recent lists,
 * and the commands delegate to Utility, NavigationUtils and App. Removing ads runs as a chain of
 * callbacks: an action sheet picks buy or restore, Purchasing fetches the product by SKU and then
 * buys or restores it, and success updates Utility, the page and the page-changed flag. Page must
 * be set before the commands that use it run.
 */
using Gardaria.Commons.Log;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Pages;
using Gardaria.MobiDic.Utils;
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using Environment = Gardaria.Core.Environment;

namespace Gardaria.MobiDic.ViewModels
{
    internal class SettingsPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Values read from Settings at construction; the setters compare against them to set the
        /// IsCurrentPageChanged and IsFontChanged flags.
        /// </summary>
        bool _initialStayOffline;
        double _initialFontSize;

        bool _stayOffline;
        float _fontSizeValue;

        public SettingsPage Page { get; set; }

        public bool StayOffline
        {
            get { return _stayOffline; }
            set
            {
                // This guard also means the constructor's first assignment does nothing when
                // Settings.StayOffline is false, which matches the field's default, so no Utility
                // call or Storage write happens then.
                if (_stayOffline == value) return;
                _stayOffline = value;

                Utility.SetStayOfflineMode(_stayOffline);

                // True only while the current choice differs from the starting one; toggling back
                // stores false again.
                var isCurrentPageChanged = _stayOffline != _initialStayOffline;
                Storage.Put("IsCurrentPageChanged", isCurrentPageChanged);

                OnPropertyChanged("StayOffline");
            }
        }

        public float FontSizeMax { get { return 24; } }

        public float FontSizeMin { get { return 12; } }

        public float FontSizeValue
        {
            get { return _fontSizeValue; }
            set
            {
                if (_fontSizeValue == value) return;
                _fontSizeValue = value;
                // Slider values are rounded to whole sizes, e.g. 15.6 becomes 16;
                // Utility.SetFontSize is skipped when 16 is already the saved size.
                var intValue = (int)Math.Round(_fontSizeValue);
                if (intValue != Settings.FontSize)
                {
                    Utility.SetFontSize(intValue);
                }

                // Compared with the rounded value, so moving from 14.0 to 14.3 still stores false
                // when the starting size was 14.
                var isFontChanged = intValue != _initialFontSize;
                Storage.Put("IsFontChanged", isFontChanged);

                OnPropertyChanged("FontSizeValue");
            }
        }

        public string IsOpenBookmarksAvailable
        {
            get
            {
                // Returned as the strings "true" or "false" rather than a bool.
                return (ApplicationInstance.Bookmarks.Count <= 0 ? "false" : "true");
            }
        }

        public string IsClearRecentAvailable
        {
            get
            {
                return (ApplicationInstance.Recent.Count <= 0 ? "false" : "true");
            }
        }

        public SettingsPageViewModel()
        {
            // Initial values are captured before the properties are set so the setters' change
            // flags compare against them.
            _initialStayOffline = Settings.StayOffline;
            StayOffline = Settings.StayOffline;

            _initialFontSize = Settings.FontSize;
            FontSizeValue = Settings.FontSize;

            InitCommands();
        }

        public ICommand OpenBookmarksCommand { get; protected set; }

        public ICommand RemoveAdsCommand { get; protected set; }

        public ICommand ShareAppCommand { get; protected set; }

        public ICommand RateUsCommand { get; protected set; }

        public ICommand SendFeedbackCommand { get; protected set; }

        public ICommand OpenHomepageCommand { get; protected set; }

        public ICommand ShowRecommendedAppsCommand { get; protected set; }

        public ICommand ClearRecentCommand { get; protected set; }

        void InitCommands()
        {
            ClearRecentCommand = new Command((p) =>
            {
                // After the confirmed clear, raising IsClearRecentAvailable makes bindings re-read
                // the recent count.
                Utility.ConfirmAndClearRecent(Page, () =>
                {
                    OnPropertyChanged("IsClearRecentAvailable");
                });
            }, (p) =>
            {
                return ApplicationInstance.Recent.Count > 0;
            });

            OpenBookmarksCommand = new Command<string>(p =>
            {
                NavigationUtils.OpenBookmarks();
            }, p =>
            {
                return ApplicationInstance.Bookmarks.Count > 0;
            });

            OpenHomepageCommand = new Command<string>(p =>
            {
                App.OpenHomepage(isDeepLink: false);
                GoBack();
            }, p =>
            {
                // Enabled by default, including when no current page is stored; disabled only when
                // the stored page parses as the homepage.
                var value = true;

                var currentPage = Storage.Get("CurrentPage", string.Empty);
                if (!string.IsNullOrWhiteSpace(currentPage))
                {
                    value = !PageInfo.FromSettingsString(currentPage).IsHomepage();
                }

                return value;
            });

            RemoveAdsCommand = new Command(() =>
            {
                BuyOrRestoreRemoveAdsProduct();
            });

            ShareAppCommand = new Command(() =>
            {
                Utility.ShareApp();
            });

            RateUsCommand = new Command(() =>
            {
                Utility.RateUsNow();
            });

            ShowRecommendedAppsCommand = new Command(() =>
            {
                Utility.OpenRecommendedApps();
            });

            SendFeedbackCommand = new Command(() =>
            {
                Utility.SendFeedback();
            });
        }

        async void BuyOrRestoreRemoveAdsProduct()
        {
            var buyOption = GardariaLocalizer.GetString("RemoveAds");
            var restoreOption = GardariaLocalizer.GetString("RestorePreviousPurchase");
            var result = await Page.DisplayActionSheet(null,
                GardariaLocalizer.GetString("Cancel"), null,
                buyOption,
                restoreOption);

            // Cancel or dismissing the sheet matches neither localized option, so nothing happens.
            if (result == buyOption)
            {
                BuyRemoveAdsProduct();
            } 
            else if (result == restoreOption)
            {
                RestoreRemoveAdsProduct();
            }
        }

        void BuyRemoveAdsProduct()
        {
            // Fetches the product by the configured SKU first; buying only starts from its success
            // callback, and either failure is only logged.
            Purchasing.GetInAppProduct(Environment.Current.RemoveAdsSku, product =>
            {
                Purchasing.BuyProduct(product, (result) =>
                {
                    if (result)
                    {
                        // Re-checks that the bought product carries the remove-ads SKU before the
                        // flag and tracking below.
                        var isRemoveAdsPurchased = product.Sku == Environment.Current.RemoveAdsSku;
                        Utility.RemoveAdsPurchased(isRemoveAdsPurchased);
                        Page.AdjustIfRemoveAdsBought();
                        if (isRemoveAdsPurchased)
                        {
                            // Marks the current page as changed after ads are removed.
                            Storage.Put<bool>("IsCurrentPageChanged", true);
                            Logger.Track(TrackEvent.BuyRemoveAds);
                        }
                    }
                }, error => {
                    Logger.Error("Remove ads: Error buying product");
                });
            }, error => {
                Logger.Error("Remove ads: Error getting product info");
            });
        }

        /// <summary>
        /// Same fetch-then-act chain as buying, but a false result shows a RestoreFailed alert
        /// while callback errors are only logged without an alert.
        /// </summary>
        void RestoreRemoveAdsProduct()
        {
            Purchasing.GetInAppProduct(Environment.Current.RemoveAdsSku, product =>
            {
                Purchasing.RestoreProduct(product, (result) =>
                {
                    if (result)
                    {
                        var isRemoveAdsPurchased = product.Sku == Environment.Current.RemoveAdsSku;
                        Utility.RemoveAdsPurchased(isRemoveAdsPurchased);
                        Page.AdjustIfRemoveAdsBought();
                        if (isRemoveAdsPurchased)
                        {
                            Storage.Put<bool>("IsCurrentPageChanged", true);
                        }
                        // Shown on success whether or not the SKU matched.
                        Page.DisplayAlert(GardariaLocalizer.GetString("RemoveAds"),
                            GardariaLocalizer.GetString("PurchaseRestored"),
                            GardariaLocalizer.GetString("Ok"));
                    }
                    else
                    {
                        Page.DisplayAlert(GardariaLocalizer.GetString("RemoveAds"),
                            GardariaLocalizer.GetString("RestoreFailed"),
                            GardariaLocalizer.GetString("Ok"));
                    }
                }, error => {
                    Logger.Error("Remove ads: Error restoring purchase");
                });
            }, error =>
            {
                Logger.Error("Remove ads restore: Error getting product info");
            });
        }
    }
}
