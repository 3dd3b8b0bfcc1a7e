/*
 * Code-behind for the main page. The constructor takes the view model from the BindingContext that
 * InitializeComponent sets up and gives the view model a reference back to the page. It then wires
 * the web view, info panel and find-in-page events to view model handlers and trims toolbar items
 * by platform and holiday-calendar mode. After that, the page forwards lifecycle and back-button
 * events to the view model, and the view model calls back in to run JavaScript, read HTML, check
 * links or search the page. On iOS, scripts run through InjectJavaScriptWithResult with a
 * callback. On other platforms, the script is wrapped by Utility.GetJsWrap and injected on the
 * main thread with no callback.
 */
using System;
using System.Collections.Generic;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Utils;
using Gardaria.MobiDic.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Pages
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor from BindingContext. If BindingContext is null or of another
        /// type, construction fails at the cast or at the Page assignment.
        /// </summary>
        public MainPageViewModel ViewModel { get; set; }

        public MainPage()
        {
            // Must run first, because it creates the named elements and the BindingContext that
            // the following lines read.
            InitializeComponent();
            ViewModel = (MainPageViewModel)BindingContext;
            ViewModel.Page = this;
            InitWebView();
            InitInfoPanels();
            InitFindInPagePanel();
            UpdateStayOfflineMenuItem();
            // The holiday-calendar changes run before the iOS trim, which afterwards removes every
            // item still marked secondary.
            UpdateToolbarForHolidayCalendar();
            AdjustMenuItemsForiOS();
        }

        private void InitFindInPagePanel()
        {
            FindInPageResultPanel.CloseTapped += ViewModel.OnFindInPageCloseTapped;
            FindInPageResultPanel.NextTapped += ViewModel.OnFindInPageNextTapped;
            FindInPageResultPanel.PreviousTapped += ViewModel.OnFindInPagePreviousTapped;
        }

        /// <summary>
        /// On non-iOS only back and home are dropped (the back key and the action bar's home do
        /// their work); settings stays, as Android has no other way to it. On iOS every secondary
        /// item is removed, leaving primary items only.
        /// </summary>
        private void AdjustMenuItemsForiOS()
        {
            if (Device.OS != TargetPlatform.iOS)
            {
                if (ToolbarItems.Contains(BackiOsToolbarItem))
                    ToolbarItems.Remove(BackiOsToolbarItem);
                if (ToolbarItems.Contains(HomepageiOsToolbarItem))
                    ToolbarItems.Remove(HomepageiOsToolbarItem);
                return;
            }

            // Secondary items are collected into a separate list first, because removing from
            // ToolbarItems while a foreach enumerates it would throw.
            var secondaryItems = new List<ToolbarItem>();
            foreach (var item in ToolbarItems)
            {
                if (item.Order == ToolbarItemOrder.Secondary)
                    secondaryItems.Add(item);
            }

            foreach (var item in secondaryItems)
            {
                if (ToolbarItems.Contains(item))
                    ToolbarItems.Remove(item);
            }
        }

        private void UpdateStayOfflineMenuItem()
        {
        }

        private void UpdateToolbarForHolidayCalendar()
        {
            // In holiday-calendar mode on iOS, the home item is removed and Back and the date
            // picker get priorities 0 and 1. On other platforms, this mode changes nothing here.
            // Outside the mode, the date picker item is removed wherever it exists.
            if (Utility.IsHolidayCalendar())
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    if (ToolbarItems.Contains(HomepageiOsToolbarItem))
                        ToolbarItems.Remove(HomepageiOsToolbarItem);
                    BackiOsToolbarItem.Priority = 0;
                    DatePickerToolbarItem.Priority = 1;
                }
            }
            else if (ToolbarItems.Contains(DatePickerToolbarItem))
            {
                ToolbarItems.Remove(DatePickerToolbarItem);
            }
        }

        private void InitInfoPanels()
        {
            OfflineModeInfoPanel.PanelTapped += ViewModel.OnOfflineModePanelTapped;
            NoInternetInfoPanel.PanelTapped += ViewModel.OnNoInternetPanelTapped;
        }

        private void InitWebView()
        {
            ContentWebView.Navigating += ViewModel.OnWebViewNavigating;
            ContentWebView.LoadStarted += ViewModel.OnWebViewLoadStarted;
            ContentWebView.LoadFinished += ViewModel.OnWebViewLoadFinished;
            ContentWebView.LoadError += ViewModel.OnWebViewLoadError;
            ContentWebView.PageChecked += ViewModel.OnWebViewPageChecked;
            ContentWebView.GetLinksForCheck += ViewModel.OnGetLinksForCheck;
            ContentWebView.FindOnPageResult += ViewModel.OnFindOnPageResult;
        }

        public void OpenHomepage()
        {
            ViewModel.OpenHomepage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.OnPageAppearing();
        }

        /// <summary>
        /// Returns the view model's answer: true marks the back press as handled, and false lets
        /// the platform do its default back action.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return ViewModel.GoBackInHistory();
        }

        /// <summary>
        /// The Contains check makes repeat calls do nothing once the item is gone.
        /// </summary>
        public void UpdateRemoveAdsToolbarItem()
        {
            if (ToolbarItems.Contains(RemoveAdsToolbarItem))
                ToolbarItems.Remove(RemoveAdsToolbarItem);
        }

        public void ExecuteJavascript(string js)
        {
            ContentWebView.InjectJavaScript(js);
        }

        /// <summary>
        /// The web view delivers the HTML to action instead of returning it here.
        /// </summary>
        public void GetWebViewHtmlText(Action<string> action)
        {
            ContentWebView.GetHtmlContent(action);
        }

        public void PerformBrokenLinksCheck()
        {
            string js = Utility.GetCheckBrokenLinksJs();
            if (Device.OS == TargetPlatform.iOS)
            {
                // On iOS, the returned links go straight to OnGetLinksForCheck with the web view
                // as sender, the same handler that the GetLinksForCheck event uses.
                ContentWebView.InjectJavaScriptWithResult(new JsExecuteArgs
                {
                    Js = js,
                    Callback = links => ViewModel.OnGetLinksForCheck(ContentWebView, links)
                });
                return;
            }

            // On other platforms, the wrapped script is posted to the main thread, so callers on
            // other threads can use this method, and no callback is passed.
            Device.BeginInvokeOnMainThread(() => ExecuteJavascript(Utility.GetJsWrap(js)));
        }

        public void PerformFindOnPage(string js)
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                // On iOS, the script's result goes directly to OnFindInPageGetMatchesCount.
                ContentWebView.InjectJavaScriptWithResult(new JsExecuteArgs
                {
                    Js = js,
                    Callback = ViewModel.OnFindInPageGetMatchesCount
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() => ExecuteJavascript(Utility.GetJsWrap(js)));
        }
    }
}
