/*
 * Base for page view models: the constructor captures the running App and core settings,
 * SetCurrentPageAndReturn stores a chosen page then pops the current page on the main thread, and
 * OnPropertyChanged notifies bound views.
 */
#region

using System;
using System.ComponentModel;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Utils;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using ModernHttpClient;
using Xamarin.Forms;

#endregion

namespace Gardaria.MobiDic.ViewModels
{
    public class BasePageViewModel : INotifyPropertyChanged
    {
        protected App ApplicationInstance;
        public Page CurrentPage { get; set; }
        protected ApplicationSettings Settings;

        public BasePageViewModel()
        {
            ApplicationInstance = (App)Application.Current;
            Settings = Gardaria.Core.Environment.Current.ApplicationSettings;
        }

        /// <summary>
        /// Sets the change flag and stores the page's setting string before popping; CurrentPage
        /// must be assigned first, since GoBack pops it.
        /// </summary>
        protected virtual void SetCurrentPageAndReturn(PageInfo page)
        {
            Storage.Put("IsCurrentPageChanged", true);
            Storage.Put("CurrentPage", page.ToSettingString());

            GoBack();
        }

        protected void GoBack()
        {
            // Queues the pop on the main thread so GoBack can be called from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                NavigationUtils.PopAsync(CurrentPage);
            });

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
