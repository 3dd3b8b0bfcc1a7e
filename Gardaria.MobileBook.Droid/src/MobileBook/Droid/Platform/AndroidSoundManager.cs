/*
 * Plays sounds from a URL with one reused Android MediaPlayer. When the same URL comes again and
 * its source is prepared, Play only restarts it. Otherwise it resets the player, loads the new
 * source and prepares it asynchronously. The listener then starts playback once preparation
 * finishes and records whether the source is ready, which is what the replay shortcut checks.
 */
using Android.App;
using Android.Media;
using Gardaria.Commons.Log;
using Gardaria.Core;

namespace Gardaria.MobileBook.Droid.Platform
{
	public class AndroidSoundManager: SoundManager
	{
		private Activity _activity;
		private string _prevPlayedSound;
		private MediaPlayer _mediaPlayer;
		private MediaPlayerListener _listener;

		protected MediaPlayer MediaPlayer
		{
			get
			{
				if (_mediaPlayer == null)
				{
					_mediaPlayer = new MediaPlayer();
					_mediaPlayer.SetAudioStreamType(Stream.Music);
				}
				return _mediaPlayer;
			}
		}

		public AndroidSoundManager(Activity activity)
		{
			_activity = activity;
		}

		public override void Play(string url)
		{
			// Same URL as last time and the player is already prepared with this source, so it only
			// restarts.
			if (url == _prevPlayedSound && _listener != null && _listener.Prepared)
			{
				MediaPlayer.Start();
				return;
			}
			// Reset returns the player to idle so a new data source can be set; the old listener
			// is dropped so Prepared cannot describe the previous source.
			MediaPlayer.Reset();
			_listener = null;
			_prevPlayedSound = url;
			try
			{
				MediaPlayer.SetAudioStreamType(Stream.Music);
				MediaPlayer.SetDataSource(url);

				var listener = new MediaPlayerListener();
				_listener = listener;
				MediaPlayer.SetOnErrorListener(listener);
				MediaPlayer.SetOnPreparedListener(listener);
				MediaPlayer.PrepareAsync();
			}
			catch (System.Exception ex)
			{
				Logger.Error("AndroidSoundManager sound play error: " + ex);
			}
		}

		private class MediaPlayerListener : Java.Lang.Object, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnErrorListener
		{
			public bool Prepared;

			public MediaPlayerListener()
			{
			}

			public MediaPlayerListener(System.IntPtr a, Android.Runtime.JniHandleOwnership b) : base(a, b) { }

			public bool OnError(MediaPlayer mp, MediaError what, int extra)
			{
				Prepared = false;
				Logger.Error("AndroidSoundManager sound play error: " + what + " / " + extra);
				// Returning false marks the error as not handled by this listener.
				return false;
			}

			public void OnPrepared(MediaPlayer mp)
			{
				Prepared = true;
				mp.Start();
			}
		}
	}
}
