/*
 * Runs the game in one single-top portrait activity. It registers itself in the container as the
 * Activity and IViewer, then hands control to the resolved WordHubGameFlow, which drives screens
 * back through View, ShowMessage and the other IViewer members. Screens are fragments added to one
 * container; they are hidden or shown again rather than removed. OnStart and OnResume set up the
 * notification receiver and banners, and OnPause and OnStop undo them. Launch intents, at creation
 * or through OnNewIntent, are routed by CheckFallback to notification handling or external
 * sign-in.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Gardaria.App;
using Gardaria.Connect;
using Gardaria.Core;
using Gardaria.Core.Messages;
using Gardaria.Core.Purchases;
using Gardaria.Games;
using Gardaria.Games.Shared;
using Gardaria.Games.ViewModel;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.Droid;
using Gardaria.Games.WordHub.Droid.App;
using Gardaria.Games.WordHub.Droid.Views;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Android.Ads;
using Gardaria.WordHub.Android.Fragments;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.PushNotifications;
using Gardaria.WordHub.Common;
using Gardaria.Games.Google;
using TinyIoC;
using AlertDialog = Android.App.AlertDialog;
using Exception = System.Exception;

namespace Gardaria.WordHub.Android.Activities
{
   [Activity(Theme = "@style/WordHubTheme",
      LaunchMode = LaunchMode.SingleTop,
      HardwareAccelerated = true,
      ScreenOrientation = ScreenOrientation.Portrait)]
   [IntentFilter(new[] {Intent.ActionMain})]
   public class MainActivity : FragmentActivity, IViewer
   {
      // Every dialog currently shown by ShowMessage. An entry is removed when one of its buttons
      // is clicked or the dialog is cancelled, and DismissAll closes whatever remains.
      private readonly List<Dialog> _dialogStack = new List<Dialog>();

      private ActivityBroadcastReceiver _activityBroadcastReceiver;

      // Pro status last applied to the banners. It is null until OnStart reads it, and
      // UpdateLayout only compares against it once it has a value.
      private bool? _isPro;
      private AdBannerListener _bannerListener;

      // Fragment currently shown by ShowFragment; it is hidden when the next one is shown.
      private BaseFragment _lastFragment;
      private View _loadingIndicator;
      private NavbarView _navbar;

      // Lazily created players for short effects, freed by ReleaseMediaPlayer in OnDestroy. The
      // looping ticking sound uses _backgroundMediaPlayer, which StopSounds frees instead.
      private MediaPlayer _mediaPlayerButtonPressed;
      private MediaPlayer _mediaPlayerNewGame;
      private MediaPlayer _mediaPlayerWin;
      private MediaPlayer _mediaPlayerWrong;
      private MediaPlayer _backgroundMediaPlayer;

      public MainActivity()
      {
      }

      protected MainActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
      {
      }

      public WordHubGameFlow GameFlow { get; set; }

      // Hooks up unhandled-exception logging and puts this instance in the container. It then
      // inflates the main layout with the loading indicator hidden, and resolves and starts the
      // game flow. Any exception during setup is written to the exception log and not rethrown, so
      // GameFlow can stay null.
      protected override void OnCreate(Bundle bundle)
      {
         AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
         TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

         try
         {
            var container = TinyIoCContainer.Current;
            // Both registrations happen before WordHubGameFlow is resolved, so anything the
            // container builds while resolving it can receive this instance.
            container.Register<Activity>(this, true);
            container.Register<IViewer>(this, true);

            GardariaApplication.RegisterViews();

            SetContentView(Resource.Layout.Activity_Main);
            _loadingIndicator = FindViewById(Resource.Id.Main_Loading);
            _loadingIndicator.Visibility = ViewStates.Gone;

            _navbar = new NavbarView(this);
            VolumeControlStream = Stream.Music;

            base.OnCreate(bundle);
            GameFlow = container.Resolve<WordHubGameFlow>();
            GameFlow.StartFlow();
         }
         catch (Exception e)
         {
            ExceptionFileWriter.ToLogUnhandledException(e);
         }
      }

      public override void OnLowMemory()
      {
         GC.Collect();
         base.OnLowMemory();
      }

      protected override void OnNewIntent(Intent intent)
      {
         base.OnNewIntent(intent);
         // Replaces the activity's intent so that CheckFallback reads the data of this new launch,
         // not the intent that first created the single-top activity.
         Intent = intent;
         CheckFallback();
      }

      protected override void OnStart()
      {
         base.OnStart();

         Window.SetBackgroundDrawableResource(Resource.Drawable.bg_main);
         StartNotificationReceiver();

         FlurryClient.Current.OnStartActivity(this);
         FlurryClient.Current.setLogEnabled(true);
         // Banners are shown only to non-pro players. The status is kept in _isPro so UpdateLayout
         // can detect a later change.
         _isPro = Core.AppEnvironment.PlayerData.IsPro;
         SetBanners(!Core.AppEnvironment.PlayerData.IsPro);

         _navbar?.OnStart();
         _bannerListener?.Start();

         TinyIoCContainer.Messenger.Publish(new ApplicationLifecycleMessage(this, ApplicationLifecycleMessage.Lifecycle.Start));
      }

      private static void TaskSchedulerOnUnobservedTaskException(object sender,
         UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
      {
         ExceptionFileWriter.ToLogUnhandledException(
            new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception));
      }

      static MainActivity()
      {
         AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
      }

      private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
      {
      }

      private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
      {
         ExceptionFileWriter.ToLogUnhandledException(
            new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception));
      }

      // Mirrors OnStart: stops the notification receiver and the banner listener, then publishes
      // the Stop lifecycle message before the base call.
      protected override void OnStop()
      {
         StopNotificationReceiver();

         if (_bannerListener != null)
         {
            _bannerListener.Stop();
         }
         
         FlurryClient.Current.OnStopActivity(this);
         _navbar?.OnStop();
         TinyIoCContainer.Messenger.Publish(new ApplicationLifecycleMessage(this, ApplicationLifecycleMessage.Lifecycle.Stop));
         base.OnStop();
      }

      protected override void OnResume()
      {
         base.OnResume();
         // OnStart also calls this. The null check in StartNotificationReceiver keeps a single
         // receiver registered.
         StartNotificationReceiver();
         Xamarin.Facebook.AppEvents.AppEventsLogger.ActivateApp(this);

         GameFlow.OnResume();
      }

      // Forwards the result to the sharer, the in-app purchase handler and the authorization
      // manager. Each one is called only when the resolved instance is the Android implementation,
      // because the as casts give null otherwise.
      protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
      {
         base.OnActivityResult(requestCode, resultCode, data);

         var sharer = TinyIoCContainer.Current.Resolve<Core.Sharer>() as AndroidSharer;
         sharer?.OnActivityResult(requestCode, resultCode, data);

         var google = TinyIoCContainer.Current.Resolve<IInAppPurchases>() as GooglePlayInAppPurchases;
         google?.OnActivityResult(requestCode, resultCode, data);

         var authorizationManager = Infrastructure.AuthorizationManager as AndroidAuthorizationManager;
         authorizationManager?.OnActivityResult(requestCode, resultCode, data);
      }

      protected override void OnPause()
      {
         StopNotificationReceiver();
         GameFlow?.OnPause();
         
         Xamarin.Facebook.AppEvents.AppEventsLogger.DeactivateApp(this);
         
         base.OnPause();
      }

      // The base call runs first. The rest releases the sound players, removes the container
      // registrations and every fragment, notifies the view manager and disposes this activity.
      // Any exception in these steps is caught and ignored, so a failure ends the cleanup at that
      // step.
      protected override void OnDestroy()
      {
         base.OnDestroy();

         try
         {
            _navbar?.OnDestroy();

            // Release Sounds
            StopSounds();
            ReleaseMediaPlayer(_mediaPlayerButtonPressed);
            _mediaPlayerButtonPressed = null;
            ReleaseMediaPlayer(_mediaPlayerNewGame);
            _mediaPlayerNewGame = null;
            ReleaseMediaPlayer(_mediaPlayerWin);
            _mediaPlayerWin = null;
            ReleaseMediaPlayer(_mediaPlayerWrong);
            _mediaPlayerWrong = null;

            // unregister the activity
            TinyIoCContainer.Current?.Unregister<IViewer>();
            TinyIoCContainer.Current?.Unregister<Activity>();

            if (SupportFragmentManager != null)
            {
               using (var transaction = SupportFragmentManager.BeginTransaction())
               {
                  foreach (var fragment in SupportFragmentManager.Fragments)
                  {
                     transaction.Remove(fragment);
                  }
                  // State loss is allowed because the activity state may already be saved at this
                  // point, and a normal commit would then throw.
                  transaction.CommitAllowingStateLoss();
               }
            }

            GameFlow.ViewManager?.OnDestroy();
            Dispose();
         }
         catch
         {
         }
      }

      // Detaches the SeekComplete handler added in OnSound before disposing the player. Null
      // players are ignored.
      private void ReleaseMediaPlayer(MediaPlayer mediaPlayer)
      {
         if (mediaPlayer != null)
         {
            mediaPlayer.SeekComplete -= MediaPlayer_SeekComplete;
            mediaPlayer.Dispose();
         }
      }

      protected override void OnSaveInstanceState(Bundle outState)
      {
         base.OnSaveInstanceState(outState);
      }

      protected override void OnRestoreInstanceState(Bundle savedInstanceState)
      {
         base.OnRestoreInstanceState(savedInstanceState);
         // Hides the loading indicator after a restore; the setter posts the change to the UI
         // thread.
         IsLoading = false;
      }

      public override void OnBackPressed()
      {
         // The default back handling, which can finish the activity, runs only when the game flow
         // returns true.
         if (GameFlow.OnBackPressed())
         {
            base.OnBackPressed();
         }
      }

      // Drops the references to views, the fragment and the banner listener, and forgets tracked
      // dialogs without dismissing them.
      protected override void Dispose(bool disposing)
      {
         _navbar?.Dispose();
         _navbar = null;
         _loadingIndicator?.Dispose();
         _loadingIndicator = null;
         _lastFragment = null;
         _bannerListener?.Dispose();
         _bannerListener = null;
         _dialogStack.Clear();

         base.Dispose(disposing);
      }

      #region Implementation of IViewer

      // Fragment views are shown through ShowFragment; other view types only take part in the ad
      // step. A requested full-screen ad is shown once and the flag is reset, but only when a
      // banner listener exists, so for pro players the flag stays set.
      public void View(IView view, bool isBack)
      {
         // No fragment transactions allowed here. Use ShowFragment.
         if (view is BaseFragment)
         {
            ShowFragment(view as BaseFragment, isBack);
         }

         if (_bannerListener != null)
         {
            if (view.ShowFullScreenAd)
            {
               _bannerListener.ShowFullscreenBanner();
            }

            view.ShowFullScreenAd = false;
         }
      }

      // Ticking loops on a player created with the application context until StopSounds is called.
      // Every other sound has its own lazily created player, which is rewound to 0;
      // MediaPlayer_SeekComplete starts it when the seek finishes, so a repeated sound restarts
      // from the beginning. Unknown values are ignored.
      public void OnSound(Sounds sound)
      {
         switch (sound)
         {
            case Sounds.Ticking:
               if (_backgroundMediaPlayer == null)
               {
                  _backgroundMediaPlayer = MediaPlayer.Create(ApplicationContext, Resource.Raw.ticking);
               }
               _backgroundMediaPlayer.Looping = true;
               _backgroundMediaPlayer.Start();
               break;
            case Sounds.ButtonPressed:
               if (_mediaPlayerButtonPressed == null)
               {
                  _mediaPlayerButtonPressed = MediaPlayer.Create(this, Resource.Raw.buttonsound);
                  _mediaPlayerButtonPressed.SeekComplete += MediaPlayer_SeekComplete;
               }
               _mediaPlayerButtonPressed.SeekTo(0);
               break;
            case Sounds.Wrong:
               if (_mediaPlayerWrong == null)
               {
                  _mediaPlayerWrong = MediaPlayer.Create(this, Resource.Raw.wrongsound);
                  _mediaPlayerWrong.SeekComplete += MediaPlayer_SeekComplete;
               }
               _mediaPlayerWrong.SeekTo(0);
               break;
            case Sounds.Win:
               if (_mediaPlayerWin == null)
               {
                  _mediaPlayerWin = MediaPlayer.Create(this, Resource.Raw.winsound);
                  _mediaPlayerWin.SeekComplete += MediaPlayer_SeekComplete;
               }
               _mediaPlayerWin.SeekTo(0);
               break;
            case Sounds.NewGame:
               if (_mediaPlayerNewGame == null)
               {
                  _mediaPlayerNewGame = MediaPlayer.Create(this, Resource.Raw.startsound);
                  _mediaPlayerNewGame.SeekComplete += MediaPlayer_SeekComplete;
               }
               _mediaPlayerNewGame.SeekTo(0);
               break;
            default:
               return;
         }
      }

      private void MediaPlayer_SeekComplete(object sender, EventArgs e)
      {
         (sender as MediaPlayer).Start();
      }

      // Only the ticking player is stopped and released. It is set to null so the next Ticking
      // request creates a new one; effect players are left as they are.
      public void StopSounds()
      {
         if (_backgroundMediaPlayer != null)
         {
            _backgroundMediaPlayer.Stop();
            _backgroundMediaPlayer.Release();
            _backgroundMediaPlayer = null;
         }
      }

      public void ShowMessage(string message)
      {
         RunOnUiThread(() =>
         {
            // Messages longer than 40 characters use the long duration: a 41-character message
            // gets ToastLength.Long and a 40-character one gets Short. The color -1 is ARGB
            // 0xFFFFFFFF, opaque white.
            var toast = Toast.MakeText(this, message, message.Length > 40 ? ToastLength.Long : ToastLength.Short);
            var view = toast.View.FindViewById<TextView>(global::Android.Resource.Id.Message);
            view.SetTextColor(new Color(-1));
            toast.Show();
         });
      }

      // Maps the yes/no/cancel dialog onto the four-slot overload: yes gets tag 0, no gets tag 1
      // and cancel gets tag 2. There is no fourth button, so the two-line message layout is used.
      public void ShowMessage(string title, string message, string yesButton, string noButton, string cancelButton,
         Action<bool?> onDialogResult)
      {
         ShowMessage(title, message, yesButton, noButton, cancelButton, null, res =>
         {
            // Result mapping: 0 gives true and 1 gives false. Both 2 (the cancel button) and null
            // (the dialog was cancelled) give null.
            onDialogResult?.Invoke(res.HasValue && res.Value != 2 ? (bool?) (res == 0) : null);
         });
      }

      // Builds a dialog on the UI thread with up to four buttons, whose Tag values 0 to 3 are
      // returned through onDialogResult. A blank label hides its button. The tertiary layout is
      // used only when thirdButton has text, and cancelling the dialog returns null.
      public void ShowMessage(string title, string message, string cancelButton, string firstButton, string secondButton, string thirdButton, Action<int?> onDialogResult)
      {
         RunOnUiThread(() =>
         {
            try
            {
               var dialog = new Dialog(this);
               dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
               if (string.IsNullOrWhiteSpace(thirdButton))
               {
                  dialog.SetContentView(LayoutInflater.Inflate(Resource.Layout.DialogMessage, null));
               }
               else
               {
                  dialog.SetContentView(LayoutInflater.Inflate(Resource.Layout.DialogMessageTertiary, null));
               }
               dialog.Window.SetBackgroundDrawableResource(Resource.Color.DialogBackground);
               // Tracked so DismissAll can close it; it is removed again on click or cancel.
               _dialogStack.Add(dialog);

               dialog.FindViewById<TextView>(Resource.Id.Dialog_Message).Text = message;
               var titleText = dialog.FindViewById<TextView>(Resource.Id.Dialog_Title);
               titleText.Visibility = string.IsNullOrWhiteSpace(title) ? ViewStates.Gone : ViewStates.Visible;
               titleText.Text = title;

               // Shared by every button; the Tag of the clicked button carries its result index.
               EventHandler onClick = (sender, args) =>
               {
                  dialog.Dismiss();
                  _dialogStack.Remove(dialog);
                  onDialogResult?.Invoke((int)(sender as global::Android.Views.View).Tag);
               };

               var button = dialog.FindViewById<Button>(Resource.Id.Dialog_ButtonOne);
               SetButton(button, cancelButton, 0, onClick);
               button = dialog.FindViewById<Button>(Resource.Id.Dialog_ButtonTwo);
               SetButton(button, firstButton, 1, onClick);
               button = dialog.FindViewById<Button>(Resource.Id.Dialog_ButtonThree);
               SetButton(button, secondButton, 2, onClick);
               button = dialog.FindViewById<Button>(Resource.Id.Dialog_ButtonFour);
               SetButton(button, thirdButton, 3, onClick);
               dialog.CancelEvent += (sender, args) =>
               {
                  onDialogResult?.Invoke(null);
                  _dialogStack.Remove(dialog);
               };
               dialog.Show();
            }
            catch
            {
            }
         });
      }

      // True when at least one activity matching the default category can handle the intent.
      private bool CheckIntent(Intent intent)
      {
         var info = ApplicationContext.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
         return info != null && info.Count > 0;
      }

      // A button missing from the inflated layout, where FindViewById returned null, is skipped,
      // and one with blank text is hidden. Otherwise the button gets the minor action-button
      // style, the result index as its Tag and the shared click handler.
      private void SetButton(Button button, string text, int result, EventHandler onClick)
      {
         if (button == null)
         {
            return;
         }
         if (string.IsNullOrWhiteSpace(text))
         {
            button.Visibility = ViewStates.Gone;
            return;
         }
         button.Visibility = ViewStates.Visible;
         button.Text = text;
         button.SetButtonStyle(ActionButtonViewModel.ActionButtonType.Minor);
         button.Tag = result;
         button.Click += onClick;
      }

      // The resource holds semicolon-separated URL format strings that take the word as argument
      // {0}. The first formatted URL that some activity can open is started and the rest are
      // skipped. If none can be handled, nothing happens.
      public void WordLookup(string word)
      {
         foreach (var urlFormat in GardariaResources.Current.GetString("tfd_word_lookup_urls").Split(';'))
         {
            var url = string.Format(urlFormat, word);
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url));
            if (CheckIntent(intent))
            {
               StartActivity(intent);
               break;
            }
         }
      }

      // The getter reads the current visibility directly, but the setter posts the change to the
      // UI thread, so a read right after a write can still return the old value.
      public bool IsLoading
      {
         get { return _loadingIndicator.Visibility == ViewStates.Visible; }
         set { RunOnUiThread(() => { _loadingIndicator.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }); }
      }

      // Uses the same URL list as WordLookup, but parses each format string without formatting it.
      // Returns true as soon as any of them has a handler.
      public bool CanOpenApp
      {
         get
         {
            foreach (var urlFormat in GardariaResources.Current.GetString("tfd_word_lookup_urls").Split(';'))
            {
               using (var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(urlFormat)))
               {
                  if (CheckIntent(intent)) 
                     return true;
               }
            }
            return false;
         }
      }

      // Runs on the UI thread. The new-game menu always hides banners and records the player as
      // pro, whatever ispro says. For other views, banners change only when the stored status is
      // known and differs: with _isPro false and ispro true, banners are removed and no bottom ad
      // is shown. When a banner listener remains, the bottom banner is requested.
      public void UpdateLayout(IView view, bool ispro)
      {
         RunOnUiThread(() =>
         {
            if (view is IView<NewGameMenuViewModel>)
            {
               _isPro = true;
               SetBanners(false);
               return;
            }

            if (_isPro.HasValue && _isPro != ispro)
            {
               _isPro = ispro;
               SetBanners(!ispro);
            }

            if (_bannerListener != null)
            {
               _bannerListener.ShowBottomBannerAd();
            }
         });
      }

      // Dismissing does not raise CancelEvent, so the onDialogResult callbacks of these dialogs
      // are not called.
      public void DismissAll()
      {
         foreach (var dialog in _dialogStack)
         {
            dialog?.Dismiss();
         }
         _dialogStack.Clear();
      }

      #endregion

      // Showing creates a new AdBannerListener and hands it to the view manager as its ad viewer.
      // Hiding stops the current listener and clears that link. In both cases the container's
      // visibility follows show.
      private void SetBanners(bool show)
      {
         using (var container = FindViewById<ViewGroup>(Resource.Id.Main_AdsContainer))
         {
            if (show)
            {
               _bannerListener = new AdBannerListener(this, container);
               if (GameFlow.ViewManager != null)
               {
                  GameFlow.ViewManager.AdViewer = _bannerListener;
               }
               container.Visibility = ViewStates.Visible;
            }
            else
            {
               if (_bannerListener != null)
               {
                  _bannerListener.Stop();
                  _bannerListener = null;
                  if (GameFlow.ViewManager != null)
                  {
                     GameFlow.ViewManager.AdViewer = null;
                  }
               }
               container.Visibility = ViewStates.Gone;
            }
         }
      }

      // Handles the extras of a launch intent. Relaunches from history and intents without extras
      // are ignored, and without a Data string the extras are treated as a notification. With a
      // Data string, the intent is handled only as the return of an external sign-in: the stored
      // externalAuth flag must be set and the URI host must be auth.
      private async void CheckFallback()
      {
         if (Intent.Flags.HasFlag(ActivityFlags.LaunchedFromHistory) || Intent.Extras == null)
         {
            return;
         }

         var uri = Intent.GetStringExtra("Data");
         if (string.IsNullOrWhiteSpace(uri))
         {
            var notification = AndroidNotificationManager.CreateNotification(Intent.Extras);
            if (notification != null)
            {
               GameFlow.OnNotificationReceived(notification, true);
            }
            return;
         }

         var data = global::Android.Net.Uri.Parse(uri);

         //Receive token from authorization
         if (!Infrastructure.Storage.GetBool("externalAuth", false) || data.Host != "auth")
            return;

         // The flag is cleared before the remaining checks, so a callback with a bad network name
         // or no query still ends the pending sign-in.
         Infrastructure.Storage.Delete("externalAuth");
         // The last path segment names a SocialNetworks member, matched case-insensitively, and
         // the query supplies the token and error values. Nothing happens if the segment is empty,
         // there is no query or the name does not parse.
         var action = data.LastPathSegment;
         NameValueCollection parameters = null;
         if (!string.IsNullOrWhiteSpace(data.Query))
         {
            parameters = HttpUtility.ParseQueryString(data.Query);
         }

         SocialNetworks network;
         if (string.IsNullOrWhiteSpace(action) || parameters == null ||
             !Enum.TryParse(action, true, out network)) return;

         await Infrastructure.AuthorizationManager.SignInByToken(network, parameters["token"], parameters["error"]);
      }

      // Idempotent: it registers a single receiver at priority 100, which forwards received
      // notifications to the game flow. OnStart and OnResume both call it.
      protected void StartNotificationReceiver()
      {
         if (_activityBroadcastReceiver == null)
         {
            _activityBroadcastReceiver = new ActivityBroadcastReceiver(GameFlow.OnNotificationReceived);
            var intentFilter = new IntentFilter(ActivityBroadcastReceiver.IntentFilterAction) { Priority = 100 };
            RegisterReceiver(_activityBroadcastReceiver, intentFilter);
         }
      }

      // Unregisters and disposes the receiver and clears the field, so the next
      // StartNotificationReceiver call registers a fresh one.
      protected void StopNotificationReceiver()
      {
         if (_activityBroadcastReceiver != null)
         {
            UnregisterReceiver(_activityBroadcastReceiver);
            _activityBroadcastReceiver?.Dispose();
            _activityBroadcastReceiver = null;
         }
      }

      // The previous fragment is hidden, not removed, so fragments stay added and are shown again
      // when revisited instead of being added twice. Back navigation slides in from the left and
      // forward navigation from the right, but only when IsIceCreamSandwich is true. The commit
      // allows state loss, so it does not fail after the state has been saved.
      public void ShowFragment(BaseFragment fragment, bool isBack, bool destroyLastView = false)
      {
         using (var transaction = SupportFragmentManager.BeginTransaction())
         {
            if (GardariaAndroidEnvironment.IsIceCreamSandwich)
            {
               if (isBack)
               {
                  transaction.SetCustomAnimations(Resource.Animation.push_in_left, Resource.Animation.push_out_right);
               }
               else
               {
                  transaction.SetCustomAnimations(Resource.Animation.push_in_right, Resource.Animation.push_out_left);
               }
            }
            if (_lastFragment != null)
            {
               transaction.Hide(_lastFragment);
               _lastFragment.Hide();
            }
            _lastFragment = fragment;
            if (fragment.IsAdded)
            {
               transaction.Show(fragment);
            }
            else
            {
               transaction.Add(Resource.Id.Main_Home, fragment);
            }
            fragment.Show();
            transaction.CommitAllowingStateLoss();
         }
      }

      // Every activity started from here, including word lookups, uses the slide-in-left and
      // slide-out-right transition.
      public override void StartActivity(Intent intent)
      {
         base.StartActivity(intent);
         OverridePendingTransition(global::Android.Resource.Animation.SlideInLeft, global::Android.Resource.Animation.SlideOutRight);
      }
   }
}
