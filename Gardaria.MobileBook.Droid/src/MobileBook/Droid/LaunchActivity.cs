/*
 * Launcher activity that shows the launch layout and, in OnCreate, sets up Insights, the Flurry
 * client and the storage helper context. OnResume waits on a short background task, starts
 * MainActivity and then finishes itself, so Back does not return to it. Orientation and
 * screen-size changes do not recreate it.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Gardaria.MobileBook.Droid.Flurry;
using Gardaria.MobileBook.Droid;
using Android.Content;
using Gardaria.MobileBook.CommonShared;
using System.Threading.Tasks;
using Xamarin;
using System.Threading;

namespace Gardaria.MobileBook.Droid
{
    [Activity(MainLauncher = true, 
        Label = "Grammar", 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Theme = "@android:style/Theme.NoTitleBar")]
    public class LaunchActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Insights is set up only once per process, even if this activity is created again.
            if (!Insights.IsInitialized) {
                Insights.Initialize("YOUR_INSIGHTS_API_KEY", ApplicationContext, false);
            }
            FlurryClient.Current.Init(this);
            SimpleStorageHelper.SetContext(ApplicationContext);

            SetContentView(Resource.Layout.Launch);
        }

        protected override async void OnResume()
        {
            base.OnResume();


            await Task.Run(() =>
                {
                    //is needed so that the platform could finish its job with the browser
                    Thread.Sleep(10);
                });

            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
