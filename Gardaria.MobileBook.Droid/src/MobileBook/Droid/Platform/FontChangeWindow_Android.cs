/*
 * Shows an Android dialog with a seek bar that previews font sizes live, with progress 0 to 100
 * mapping to sizes 12 to 24. ShowFontChangeWindow stores the callbacks and the inflated view on
 * the instance, and the show listener sets the bar from the saved setting. The seek-bar listener
 * turns each user drag into a size, stores it in FontSize and passes it to the test callback. Ok
 * reports FontSize to the close callback, while Cancel, back or a tap outside report the saved
 * setting unchanged.
 */
using Android.App;
using Android.OS;
using Android.Content;
using System;
using Android.Widget;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Utils;
using Gardaria.Core;
using Android.Views;
using Java.Lang;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobileBook.Droid.Platform.FontChangeWindow_Android))]

namespace Gardaria.MobileBook.Droid.Platform
{
	public class FontChangeWindow_Android: IFontChangeWindow
	{
		public class DialogListener : Java.Lang.Object, IDialogInterfaceOnCancelListener, IDialogInterfaceOnShowListener
		{
			FontChangeWindow_Android _window;
			public DialogListener(IntPtr a, Android.Runtime.JniHandleOwnership b) : base(a, b) { }
			public DialogListener(FontChangeWindow_Android window)
			{
				_window = window;
			}

			public void OnCancel(IDialogInterface dialog)
			{
				_window.CloseCallback.Invoke(Core.Environment.Current.ApplicationSettings.FontSize);
				if (dialog != null) dialog.Dismiss();
			}

			public void OnShow(IDialogInterface dialog)
			{
				// Inverse of the seek-bar mapping, clamped to 0..100: a saved size of 18 gives (18
				// - 12) * 100 / 12 = 50.
				int progress = (Core.Environment.Current.ApplicationSettings.FontSize - 12) * 100 / 12;
				if (progress < 0)
					progress = 0;
				if (progress > 100)
					progress = 100;
				_window.DialogView.FindViewById<SeekBar>(Resource.Id.seekBar).Progress = progress;

			}
		}

		public class SeekBarListener : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
		{
			FontChangeWindow_Android _window;
			public SeekBarListener(IntPtr a, Android.Runtime.JniHandleOwnership b) : base(a, b) { }
			public SeekBarListener(FontChangeWindow_Android window)
			{
				_window = window;
			}

			public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
			{
				// Programmatic changes such as the OnShow setup arrive with fromUser false and are
				// ignored, so opening the dialog does not start a preview.
				if (!fromUser)
					return;
				// Integer mapping from progress to size: progress 50 gives 12 * 50 / 100 + 12 =
				// 18, and progress 100 gives 24.
				_window.FontSize = (12 * progress) / 100 + 12;
				_window.TestCallback.Invoke(_window.FontSize);
			}

			public void OnStartTrackingTouch(SeekBar seekBar)
			{
			}

			public void OnStopTrackingTouch(SeekBar seekBar)
			{
			}
		}

		public int FontSize { get; set; }
		public Action<int> CloseCallback { get; set; }
		public Action<int> TestCallback { get; set; }
		public View DialogView { get; set; }

		public void ShowFontChangeWindow(Action<int> closeCallback, Action<int> testCallback)
		{
			FontSize = Core.Environment.Current.ApplicationSettings.FontSize;
			CloseCallback = closeCallback;
			TestCallback = testCallback;
			LayoutInflater inflater = MainActivity.Current.LayoutInflater;
			AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Current);
			DialogView = inflater.Inflate(Resource.Layout.fragment_horizontal, null);
			builder.SetMessage(GardariaLocalizer.GetString("FontSize")).SetView(DialogView);
			builder.SetPositiveButton(GardariaLocalizer.GetString("Ok"), (o, e) =>
			{
				CloseCallback.Invoke(FontSize);
				Dialog dialog = o as Dialog;
				if (dialog != null)
				{
					dialog.Dismiss();
				}
			});

			builder.SetNegativeButton(GardariaLocalizer.GetString("Cancel"), (o, e) =>
			{
				CloseCallback.Invoke(Core.Environment.Current.ApplicationSettings.FontSize);
				Dialog dialog = o as Dialog;
				if (dialog != null)
				{
					dialog.Dismiss();
				}
			});
			// One listener object handles both the cancel and show events, and it reaches back to
			// this window for the callbacks and DialogView.
			DialogListener listener = new DialogListener(this);
			builder.SetOnCancelListener(listener);
			builder.SetCancelable(true);
			AlertDialog dlg = builder.Create();
			dlg.SetCanceledOnTouchOutside(true);
			dlg.SetOnShowListener(listener);
			SeekBarListener seekListener = new SeekBarListener(this);
			DialogView.FindViewById<SeekBar>(Resource.Id.seekBar).SetOnSeekBarChangeListener(seekListener);
			dlg.Show();
		}

	}
}
