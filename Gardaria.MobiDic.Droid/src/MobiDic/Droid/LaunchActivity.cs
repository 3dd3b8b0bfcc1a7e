/*
 * Launcher activity that starts the app. On create it initializes analytics, gives the storage
 * helper the application context and shows the launch layout; on resume it waits briefly on a
 * background task, then opens MainActivity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Gardaria.MobiDic.CommonShared;

namespace Gardaria.MobiDic.Droid
{
    using Xamarin;
    using Gardaria.MobileBook.Droid.Flurry;

    [Activity(Label = "Arabic", MainLauncher = true, Theme = "@android:style/Theme.NoTitleBar",
              ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class LaunchActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (!Insights.IsInitialized)
            {
                Insights.Initialize("YOUR_XAMARIN_INSIGHTS_API_KEY", ApplicationContext, false);
            }
            FlurryClient.Current.Init(this);
            SimpleStorageHelper.SetContext(this.ApplicationContext);
            SetContentView(Resource.Layout.Launch);
        }

        protected override async void OnResume ()
		{
			base.OnResume ();
			await Task.Run (() => {
				System.Threading.Thread.Sleep(10);
			});
			// Finishing after starting MainActivity removes this screen from the back stack, so
			// Back does not return to it.
			StartActivity (typeof(MainActivity));
			Finish ();
		}
    }

}
