/*
 * Base for page view models. It captures the App instance and the settings at construction.
 * SetCurrentPageAndReturn records a page and a change flag in Storage, then pops CurrentPage on
 * the main thread.
 */
using Gardaria.Commons.Log;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Utils;
using System;
using Xamarin.Forms;

namespace Gardaria.MobileBook.ViewModels
{
	public class BasePageViewModel : ObservableModel
	{
		protected App ApplicationInstance;
		protected ApplicationSettings Settings;

		public Page CurrentPage { get; set; }

		public BasePageViewModel()
		{
			ApplicationInstance = (App) Application.Current;
			Settings = Core.Environment.Current.ApplicationSettings;
		}

		protected virtual void SetCurrentPageAndReturn(PageInfo page)
		{
			// Both values are stored before GoBack queues the pop.
			Storage.Put("IsCurrentPageChanged", true);
			Storage.Put("CurrentPage", page.ToSettingString());

			GoBack();
		}

		protected void GoBack()
		{
			// Navigation is marshalled to the UI thread, because callers such as async command
			// handlers may run elsewhere.
			Device.BeginInvokeOnMainThread(() =>
			{
				NavigationUtils.PopAsync(CurrentPage);
			});
		}
	}
}
