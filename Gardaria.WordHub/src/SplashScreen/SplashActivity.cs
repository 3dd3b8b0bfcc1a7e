/*
 * Serves as the launcher and deep-link entry point: it forwards its launch intent's data and
 * extras to MainActivity, then finishes at once. The wordhub filters also let a browser login's
 * redirect reach the app through here. Analytics sessions are started and stopped with the
 * activity's visibility.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Gardaria.WordHub.Android.Activities;
using Gardaria.WordHub.Android.Ads;
using Android.Net;
using System;
using Android.OS;
using Gardaria;

namespace SplashScreen
{
    /// <summary>
    /// SingleInstance and ExcludeFromRecents keep this forwarding screen out of the normal task
    /// history.
    /// </summary>
    [Activity(Theme = "@style/WordHubTheme.Splash", MainLauncher = true, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, ExcludeFromRecents = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryLauncher })]
    [IntentFilter(
         new[] { Intent.ActionView },
         Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
         DataScheme = "wordhub")]
    [IntentFilter(
         new[] { Intent.ActionView },
         Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
         DataScheme = "wordhub",
         DataHost = "auth")] //для твиттера
    [IntentFilter(
         new[] { Intent.ActionView },
         Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
         DataScheme = "fbYOUR_FACEBOOK_APP_ID")]
    public class SplashActivity : Activity
    {
        public SplashActivity()
        {
        }

        protected SplashActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            using (Intent mainIntent = new Intent(this, typeof(MainActivity)))
            {
                // The link is passed both as a "Data" string extra and as the intent data, so
                // MainActivity can read it either way.
                if (Intent.Data != null)
                {
                    mainIntent.PutExtra("Data", Intent.Data.ToString());
                    mainIntent.SetData(Intent.Data);
                }
                if (Intent.Extras != null)
                {
                    mainIntent.PutExtras(Intent.Extras);
                }
                // ClearTop closes any activities above an existing MainActivity, so the link lands
                // on it.
                mainIntent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(mainIntent);

                // Must be called right after StartActivity to replace the default transition with
                // the fade.
                OverridePendingTransition(Android.Resource.Animation.FadeIn, Resource.Animation.anim_splash_exit);
            }

            Finish(); // Finish SplashActivity so it can't be returned to.
        }

        // Paired with OnStart so each analytics session opened for this activity is closed.
        protected override void OnStop()
        {
            base.OnStop();
            FlurryClient.Current.OnStopActivity(this);
        }



        protected override void OnStart()
        {
            base.OnStart();
            FlurryClient.Current.OnStartActivity(this);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            base.Dispose();
            GC.Collect(0);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        ~SplashActivity()
        {
        }
    }
}
